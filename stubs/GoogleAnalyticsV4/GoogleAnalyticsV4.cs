// Stand-in for the Google Analytics v4 Unity plugin: GoogleAnalyticsV4 logs each hit to the console instead of
// sending it; AppViewHitBuilder collects a screen hit's fields.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Debug.Log("GA event: " + eventCategory + " / " + eventAction + " / " + eventLabel + " / " + value);
    }

    public void LogScreen(AppViewHitBuilder builder)
    {
        Debug.Log("GA screen: " + builder.screenName + string.Concat(builder.customMetrics.Select(kv => " metric" + kv.Key + "=" + kv.Value)));
    }
}

public class AppViewHitBuilder
{
    internal string screenName = "";
    internal readonly SortedDictionary<int, string> customMetrics = new SortedDictionary<int, string>();

    public AppViewHitBuilder SetScreenName(string screenName) { this.screenName = screenName; return this; }
    public AppViewHitBuilder SetCustomMetric(int metricIndex, string metricValue) { customMetrics[metricIndex] = metricValue; return this; }
}
