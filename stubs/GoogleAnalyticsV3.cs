// Stand-in for the GoogleAnalyticsV3 analytics plug-in: it sends nothing anywhere. It keeps what
// it was sent, in order, and writes each hit to Debug.Log.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV3
{
    public static GoogleAnalyticsV3 instance = new GoogleAnalyticsV3();

    /// <summary>
    /// Every hit sent so far, as text.
    /// </summary>
    public readonly List<string> Hits = new List<string>();

    public void StartSession()
    {
        Send("Session start");
    }

    public void LogScreen(string title)
    {
        Send("Screen " + title);
    }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Send(string.Format("Event {0}/{1}/{2}/{3}", eventCategory, eventAction, eventLabel, value));
    }

    private void Send(string hit)
    {
        Hits.Add(hit);
        Debug.Log("Analytics: " + hit);
    }
}
