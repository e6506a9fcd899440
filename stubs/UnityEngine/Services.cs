// Stand-in for the Unity engine's services: ads (every ad is watched to the end) and analytics
// (events are printed and kept). Social platforms: the game only names the namespace.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public sealed class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        static bool initialized;

        // The placements shown, in order ("default" for none).
        public static readonly List<string> Shown = new List<string>();

        public static bool isSupported => true;

        public static void Initialize(string gameId) => initialized = true;
        public static bool IsReady() => initialized;

        public static void Show(string placementId, ShowOptions showOptions)
        {
            if (!initialized)
            {
                showOptions?.resultCallback?.Invoke(ShowResult.Failed);
                return;
            }
            string placement = placementId ?? "default";
            Console.WriteLine("[ad] " + placement);
            Shown.Add(placement);
            showOptions?.resultCallback?.Invoke(ShowResult.Finished);
        }

        internal static void Clear()
        {
            initialized = false;
            Shown.Clear();
        }
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        // Each event as printed after "[analytics] ": "<name> key=value, ..." or
        // "Transaction <product> <amount> <currency>".
        public static readonly List<string> Events = new List<string>();

        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string data = eventData == null ? "" : string.Join(", ", eventData.Select(e => e.Key + "=" + Convert.ToString(e.Value, CultureInfo.InvariantCulture)));
            Record(data.Length == 0 ? customEventName : customEventName + " " + data);
        }

        public static void Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature) =>
            Record("Transaction " + productId + " " + amount.ToString(CultureInfo.InvariantCulture) + " " + currency);

        static void Record(string text)
        {
            Console.WriteLine("[analytics] " + text);
            Events.Add(text);
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    internal static class Namespace { }
}
