/*
 * Forwards analytics events, optionally with string dimensions, to Parse Analytics without
 * awaiting them, so callers never wait on or see send failures.
 */
using System.Collections.Generic;
using Parse;

namespace Bodyweight.Droid
{
    public class AnalyticsStorage : IAnalyticsStorage
    {
        public void Track(string eventName)
        {
            ParseAnalytics.TrackEventAsync(eventName);
        }

        public void Track(string eventName, IDictionary<string, string> dimensions)
        {
            ParseAnalytics.TrackEventAsync(eventName, dimensions);
        }
    }
}
