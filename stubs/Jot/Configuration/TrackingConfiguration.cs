/*
 * Stand-in for Jot's Jot.Configuration.TrackingConfiguration<T> (the Jot package is not served
 * here). Says how objects of type T are tracked: the id that names their stored record, the
 * properties that are stored, and the events after which they are saved. Properties takes a
 * projection such as `w => new { w.Height, w.Width }` or a single `w => w.Height`.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Jot.Configuration
{
    public class TrackingConfiguration<T> : ITrackingConfiguration
    {
        private Func<T, string> idFunc = _ => string.Empty;
        private readonly string idPrefix = typeof(T).Name;
        private readonly List<PropertyInfo> properties = new List<PropertyInfo>();
        private readonly List<string> persistEvents = new List<string>();

        public IReadOnlyList<PropertyInfo> TrackedProperties => properties;

        public IReadOnlyList<string> PersistEvents => persistEvents;

        public TrackingConfiguration<T> Id(Func<T, string> idFunc)
        {
            this.idFunc = idFunc;
            return this;
        }

        public TrackingConfiguration<T> Properties(Expression<Func<T, object>> projection)
        {
            var body = projection.Body is UnaryExpression { NodeType: ExpressionType.Convert } convert ? convert.Operand : projection.Body;
            IEnumerable<Expression> members = body is NewExpression newExpression ? newExpression.Arguments : new[] { body };

            foreach (var member in members.Cast<MemberExpression>())
            {
                properties.Add((PropertyInfo)member.Member);
            }

            return this;
        }

        public TrackingConfiguration<T> PersistOn(params string[] eventNames)
        {
            persistEvents.AddRange(eventNames);
            return this;
        }

        public string GetStoreId(object target)
        {
            return $"{idPrefix}_{idFunc((T)target)}";
        }
    }
}
