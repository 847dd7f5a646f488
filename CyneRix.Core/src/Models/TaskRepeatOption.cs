using System.ComponentModel;

namespace CyneRix.Core.Models;

/// <summary>
/// How often the apps-update task runs; the scheduler screen lists the descriptions through
/// GetEnumDescription.
/// </summary>
public enum TaskRepeatOption
{
    [Description("Daily")]
    Daily,

    [Description("Weekly")]
    Weekly
}
