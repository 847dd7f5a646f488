/*
 * Part of the Jot stand-in (the Jot package is not served here): the untyped view of a
 * TrackingConfiguration<T> that Tracker.Track uses for any target object.
 */
using System.Collections.Generic;
using System.Reflection;

namespace Jot.Configuration
{
    public interface ITrackingConfiguration
    {
        IReadOnlyList<PropertyInfo> TrackedProperties { get; }

        IReadOnlyList<string> PersistEvents { get; }

        string GetStoreId(object target);
    }
}
