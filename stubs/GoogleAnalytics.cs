// Stand-in for Google Analytics: an event is printed, not sent.
using System;

public class GoogleAnalytics
{
    public static readonly GoogleAnalytics Instance = new GoogleAnalytics();

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Console.WriteLine("analytics: " + eventCategory + " | " + eventAction + " | " + eventLabel + " | " + value);
    }
}
