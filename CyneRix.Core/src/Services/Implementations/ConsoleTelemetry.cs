/*
 * Implements the telemetry interface as a no-op: every method ignores its arguments and returns a
 * completed task, so callers can await it without anything being sent.
 */
using CyneRix.Core.Services.Interfaces;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace CyneRix.Core.Services.Implementations
{
    public class ConsoleTelemetry : ITelemetry
    {
        public Task SendAsync(string eventName, string value)
        {
            return Task.CompletedTask;
        }

        public Task SendAsync(string eventName, Dictionary<string, string> properties)
        {
            return Task.CompletedTask;
        }

        public Task TrackExceptionAsync(Exception exception)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Nothing is held, so disposing does nothing.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
