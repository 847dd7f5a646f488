namespace CyneRix.ClientApp.Events
{
    using System;
    using Prism.Events;

    /// <summary>
    /// Asks the main window to select the navigation item of the given view type.
    /// </summary>
    public class RequestNavigate : PubSubEvent<RequestNavigate>
    {
        public Type NavigationView { get; set; }
    }
}
