/*
 * Stand-in for Jot's Jot.Tracker (the Jot package is not served here). Configure<T> returns the
 * tracking configuration of type T. Track(target) restores the configured properties of the target
 * from a JSON file in the user's profile (%AppData%\<program>\Jot\<id>.json) and saves them again
 * to that file each time one of the configured events of the target fires.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Jot.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Jot
{
    public class Tracker
    {
        private readonly Dictionary<Type, ITrackingConfiguration> configurations = new Dictionary<Type, ITrackingConfiguration>();

        private readonly string storeFolder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            Assembly.GetEntryAssembly()?.GetName().Name ?? "Jot",
            "Jot");

        public TrackingConfiguration<T> Configure<T>()
        {
            if (!configurations.TryGetValue(typeof(T), out var configuration))
            {
                configuration = new TrackingConfiguration<T>();
                configurations[typeof(T)] = configuration;
            }

            return (TrackingConfiguration<T>)configuration;
        }

        /// <summary>
        /// Uses the configuration of the target's own type, or else of its nearest base type.
        /// </summary>
        public void Track(object target)
        {
            var type = target.GetType();
            while (type != null && !configurations.ContainsKey(type))
            {
                type = type.BaseType;
            }

            if (type == null)
            {
                throw new InvalidOperationException($"No tracking configuration for {target.GetType().FullName}.");
            }

            var configuration = configurations[type];
            var filePath = Path.Combine(storeFolder, configuration.GetStoreId(target) + ".json");

            Restore(target, configuration, filePath);

            foreach (var eventName in configuration.PersistEvents)
            {
                var eventInfo = target.GetType().GetEvent(eventName)
                    ?? throw new InvalidOperationException($"{target.GetType().FullName} has no event {eventName}.");
                eventInfo.AddEventHandler(target, CreateHandler(eventInfo.EventHandlerType, () => Persist(target, configuration, filePath)));
            }
        }

        private static void Restore(object target, ITrackingConfiguration configuration, string filePath)
        {
            if (!File.Exists(filePath))
            {
                return;
            }

            var stored = JObject.Parse(File.ReadAllText(filePath));
            foreach (var property in configuration.TrackedProperties)
            {
                if (stored.TryGetValue(property.Name, out var value))
                {
                    property.SetValue(target, value.ToObject(property.PropertyType));
                }
            }
        }

        private static void Persist(object target, ITrackingConfiguration configuration, string filePath)
        {
            var values = configuration.TrackedProperties.ToDictionary(p => p.Name, p => p.GetValue(target));
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            File.WriteAllText(filePath, JsonConvert.SerializeObject(values, Formatting.Indented));
        }

        /// <summary>
        /// Builds a delegate of the event's own handler type whose body ignores the event arguments
        /// and runs the given action.
        /// </summary>
        private static Delegate CreateHandler(Type handlerType, Action action)
        {
            var parameters = handlerType.GetMethod(nameof(Action.Invoke)).GetParameters()
                .Select(p => Expression.Parameter(p.ParameterType, p.Name))
                .ToArray();
            var body = Expression.Invoke(Expression.Constant(action));
            return Expression.Lambda(handlerType, body, parameters).Compile();
        }
    }
}
