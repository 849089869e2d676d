// Stand-in for Unity's UnityEngine.Analytics (analytics service not available here): CustomEvent records the event.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static readonly List<(string name, IDictionary<string, object> parameters)> events = new List<(string name, IDictionary<string, object> parameters)>();

        /// <summary>
        /// Returns nothing here, while Unity's CustomEvent returns an AnalyticsResult.
        /// </summary>
        public static void CustomEvent(string pName, IDictionary<string, object> pParameters = null)
        {
            events.Add((pName, pParameters));
        }
    }
}
