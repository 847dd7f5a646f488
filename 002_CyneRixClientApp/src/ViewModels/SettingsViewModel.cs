/*
 * Two records pair display text with a weekday or repeat option, and print only the text.
 */
using CyneRix.Core.Models;
using System;

namespace CyneRix.ClientApp.ViewModels;

public record DayWrapper(string DisplayName, DayOfWeek DayOfWeek)
{
    /// <summary>
    /// This replaces the record's default ToString, which would list every property.
    /// </summary>
    public override string ToString() => DisplayName;
}

public record RepeatOptionWrapper(string DisplayName, TaskRepeatOption RepeatOption)
{
    public override string ToString() => DisplayName;
}
