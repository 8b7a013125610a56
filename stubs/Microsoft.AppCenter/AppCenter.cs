// Stands in for Microsoft.AppCenter Crashes and Analytics: what the app reports is recorded on a list and written as one
// line to Console.Error; nothing is sent.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static readonly List<(Exception Exception, IDictionary<string, string> Properties)> Tracked = new List<(Exception, IDictionary<string, string>)>();

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            lock (Tracked)
                Tracked.Add((exception, properties));
            Console.Error.WriteLine($"[AppCenter] TrackError {exception?.GetType().Name}: {exception?.Message}{Analytics.Analytics.Format(properties)}");
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static readonly List<(string Name, IDictionary<string, string> Properties)> Events = new List<(string, IDictionary<string, string>)>();

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            lock (Events)
                Events.Add((name, properties));
            Console.Error.WriteLine($"[AppCenter] TrackEvent {name}{Format(properties)}");
        }

        internal static string Format(IDictionary<string, string> properties)
            => properties == null ? string.Empty : " {" + string.Join(", ", properties.Select(p => $"{p.Key}={p.Value}")) + "}";
    }
}
