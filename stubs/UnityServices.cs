// Stand-ins for the Unity Ads and Unity Analytics services: they print what was asked of them.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static void Show(string placementId) => Debug.Log("Ad shown: " + placementId);
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string eventName, IDictionary<string, object> eventData) =>
            Debug.Log("Analytics: " + eventName + " " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)));
    }
}
