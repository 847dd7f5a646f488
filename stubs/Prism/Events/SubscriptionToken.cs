/*
 * Stand-in for Prism's Prism.Events.SubscriptionToken (the Prism package is not served here).
 * Identifies one subscription; Subscribe returns it.
 */
namespace Prism.Events
{
    public sealed class SubscriptionToken
    {
    }
}
