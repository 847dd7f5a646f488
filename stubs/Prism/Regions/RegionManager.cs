/*
 * Stand-in for Prism's Prism.Regions.RegionManager (the Prism package is not served here).
 * The RegionName attached property marks a ContentControl as the host of a named region.
 * RequestNavigate resolves the view registered under the given name (RegisterForNavigation),
 * keeps one instance per host and name, and makes it the host's content, so navigating back shows
 * the same view again. A navigation requested before its host exists runs when the host is named.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Prism.Ioc;

namespace Prism.Regions
{
    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
            "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, OnRegionNameChanged));

        private static readonly Dictionary<string, ContentControl> Hosts = new Dictionary<string, ContentControl>();

        private static readonly Dictionary<string, Action<ContentControl>> PendingNavigations = new Dictionary<string, Action<ContentControl>>();

        private readonly ConditionalWeakTable<ContentControl, Dictionary<string, object>> views = new ConditionalWeakTable<ContentControl, Dictionary<string, object>>();

        private readonly IContainerProvider containerProvider;

        public RegionManager(IContainerProvider containerProvider)
        {
            this.containerProvider = containerProvider;
        }

        public static string GetRegionName(DependencyObject regionTarget)
        {
            return (string)regionTarget.GetValue(RegionNameProperty);
        }

        public static void SetRegionName(DependencyObject regionTarget, string regionName)
        {
            regionTarget.SetValue(RegionNameProperty, regionName);
        }

        public IRegionManager RequestNavigate(string regionName, string source)
        {
            if (Hosts.TryGetValue(regionName, out var host))
            {
                Navigate(host, source);
            }
            else
            {
                PendingNavigations[regionName] = h => Navigate(h, source);
            }

            return this;
        }

        private void Navigate(ContentControl host, string source)
        {
            var hostViews = views.GetOrCreateValue(host);
            if (!hostViews.TryGetValue(source, out var view))
            {
                view = containerProvider.Resolve(typeof(object), source);
                hostViews[source] = view;
            }

            host.Content = view;
        }

        private static void OnRegionNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not ContentControl host || e.NewValue is not string regionName)
            {
                return;
            }

            Hosts[regionName] = host;
            if (PendingNavigations.Remove(regionName, out var navigate))
            {
                navigate(host);
            }
        }
    }
}
