// Stand-in for the phone under Xamarin.Essentials: where its stores live, the network it reports, the version it
// answers, and what it was asked to do (clipboard, dialer, e-mail, browser), for the start and the tests to set and read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Xamarin.Essentials
{
    public static class DeviceStandIn
    {
        // Preferences and SecureStorage files live here (env RALRAVAN_DEVICE, else a folder under the temp dir).
        public static string Folder { get; set; } = Environment.GetEnvironmentVariable("RALRAVAN_DEVICE") ?? Path.Combine(Path.GetTempPath(), "ralravan-device");

        public static NetworkAccess NetworkAccess { get; set; } = Enum.TryParse(Environment.GetEnvironmentVariable("RALRAVAN_NETWORK"), true, out NetworkAccess n) ? n : NetworkAccess.Internet;

        public static string AppVersion { get; set; } = Assembly.GetEntryAssembly()?.GetName().Version?.ToString(2) ?? "1.0";

        public static string ClipboardText { get; set; }

        public static readonly List<string> DialedNumbers = new List<string>();

        public static readonly List<(string Subject, string Body, string[] To)> Emails = new List<(string, string, string[])>();

        public static readonly List<string> OpenedUrls = new List<string>();
    }
}
