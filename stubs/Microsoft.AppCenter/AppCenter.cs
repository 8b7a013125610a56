// Stands in for Microsoft.AppCenter Crashes: what the app reports is written as one line to Console.Error; nothing is sent.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
            => Console.Error.WriteLine($"[AppCenter] TrackError {exception?.GetType().Name}: {exception?.Message}"
                + (properties == null ? string.Empty : " {" + string.Join(", ", properties.Select(p => $"{p.Key}={p.Value}")) + "}"));
    }
}
