// Stand-in for the Adjust SDK (com.adjust.sdk): start and tracked events are kept in memory; no attribution ever arrives.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.adjust.sdk
{
    public enum AdjustEnvironment { Production }
    public enum AdjustLogLevel { Info }

    public class Adjust : MonoBehaviour
    {
        /// <summary>The config of the last start, or null.</summary>
        public static AdjustConfig StartedConfig { get; private set; }
        /// <summary>Every tracked event, oldest first.</summary>
        public static readonly List<AdjustEvent> TrackedEvents = new List<AdjustEvent>();

        /// <summary>
        /// This only records the config; unlike the Adjust SDK, it starts no session and sends
        /// nothing.
        /// </summary>
        public static void start(AdjustConfig adjustConfig) => StartedConfig = adjustConfig;

        public static void trackEvent(AdjustEvent adjustEvent) => TrackedEvents.Add(adjustEvent);
    }

    public class AdjustConfig
    {
        public readonly string appToken;
        public readonly AdjustEnvironment environment;
        public AdjustLogLevel? logLevel;
        public Action<AdjustAttribution> attributionChangedDelegate;

        public AdjustConfig(string appToken, AdjustEnvironment environment)
        {
            this.appToken = appToken;
            this.environment = environment;
        }

        public void setLogLevel(AdjustLogLevel logLevel) => this.logLevel = logLevel;

        /// <summary>
        /// The scene name is ignored here.
        /// </summary>
        public void setAttributionChangedDelegate(Action<AdjustAttribution> attributionChangedDelegate, string sceneName)
            => this.attributionChangedDelegate = attributionChangedDelegate;
    }

    public class AdjustEvent
    {
        public readonly string eventToken;
        public double? revenue;
        public string currency;

        public AdjustEvent(string eventToken) => this.eventToken = eventToken;

        public void setRevenue(double amount, string currency)
        {
            revenue = amount;
            this.currency = currency;
        }
    }

    public class AdjustAttribution
    {
        public string adid, network, campaign, adgroup, creative, clickLabel, trackerName, trackerToken;
    }
}
