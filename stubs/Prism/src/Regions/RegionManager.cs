// Stands in for Prism's RegionManager (Prism is not served here): the RegionName attached property and navigation by region name.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using Prism.Ioc;

namespace Prism.Regions
{
    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
            "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, OnRegionNameChanged));

        /// <summary>
        /// The ContentControl that last took each region name.
        /// </summary>
        private static readonly Dictionary<string, ContentControl> _hosts = new Dictionary<string, ContentControl>();

        private readonly Dictionary<string, Region> _regions = new Dictionary<string, Region>();
        private readonly IContainerProvider _container;

        public RegionManager(IContainerProvider container)
        {
            _container = container;
        }

        public static string GetRegionName(DependencyObject regionTarget)
        {
            return (string)regionTarget.GetValue(RegionNameProperty);
        }

        public static void SetRegionName(DependencyObject regionTarget, string regionName)
        {
            regionTarget.SetValue(RegionNameProperty, regionName);
        }

        private static void OnRegionNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ContentControl host && e.NewValue is string name && name.Length > 0)
            {
                lock (_hosts)
                {
                    _hosts[name] = host;
                }
            }
        }

        public void RequestNavigate(string regionName, string source, NavigationParameters navigationParameters)
        {
            ContentControl host;
            lock (_hosts)
            {
                _hosts.TryGetValue(regionName, out host);
            }
            if (host == null)
            {
                Trace.TraceWarning($"RequestNavigate: no region named {regionName}, {source} not shown");
                return;
            }
            // A region whose host was replaced (its view made again) starts afresh.
            if (!_regions.TryGetValue(regionName, out Region region) || region.Host != host)
            {
                region = new Region(regionName, host);
                region.NavigationService = new RegionNavigationService(_container, region);
                _regions[regionName] = region;
            }
            region.NavigationService.Navigate(new Uri(source, UriKind.RelativeOrAbsolute), navigationParameters, true);
        }
    }
}
