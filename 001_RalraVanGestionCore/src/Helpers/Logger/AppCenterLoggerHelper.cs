/*
 * Sends errors to App Center Crashes along with a trail of breadcrumbs that Track collected
 * earlier. Track stores messages and key/value lines in a shared dictionary keyed by timestamp.
 * Each Report first records the current user id, then sends an AggregateException whose inner
 * exceptions are the error followed by one entry per breadcrumb, together with a UserId property.
 * The overloads that take extra data add those lines to a copy, so they do not stay in the trail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AppCenter.Crashes;
using RalraVan.Gestion.Core.Exceptions;
using RalraVan.Gestion.Core.Repositories;
using MvvmCross;

namespace RalraVan.Gestion.Core.Helpers.Logger
{
    public class AppCenterLoggerHelper : ILoggerHelper
    {

        public const string USER_ID_KEY = "UserId";

        private IUserSettings userSettings;
        /// <summary>
        /// Resolved lazily from the IoC container; while nothing is registered, or the resolver
        /// throws, it returns null and tries again on the next access.
        /// </summary>
        public IUserSettings UserSettings
        {
            get
            {
                try
                {
                    if (userSettings == null)
                        if (!Mvx.IoCProvider.TryResolve(out userSettings))
                            return null;
                    return userSettings;
                }
                catch
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Keyed by UTC time-of-day timestamp. Two entries added within the same microsecond, or at
        /// the same time on different days, collide, and the later one replaces the earlier.
        /// </summary>
        private readonly Dictionary<string, string> breadcrumbs = new Dictionary<string, string>();
        /// <summary>
        /// Cleared while a failure to read the user id is being reported, so that nested Report
        /// call skips both user-id steps and cannot recurse back into the failing code.
        /// </summary>
        private bool canAddUserIdToBreadcrumbs = true;

        public AppCenterLoggerHelper()
        {
        }

        public void Report (System.Exception ex)
        {
            AddUserIdToBreadcrumbs();
            // AddUserIdToBreadcrumbs normally leaves at least the UserId entry, so the plain
            // branch runs only when that step is skipped or fails and nothing has been tracked
            // yet.
            if (breadcrumbs.Any())
                Crashes.TrackError(GenerateAggregateExceptionForAppCenter(ex, breadcrumbs), GetProperties());
            else
                Crashes.TrackError(ex);
        }

        public void Report(System.Exception ex, IDictionary<string, string> extraData)
        {
            AddUserIdToBreadcrumbs();
            // The extra data goes into a copy, so it appears in this report only and not in later
            // ones.
            Dictionary<string, string> crashBreadcrumbs = new Dictionary<string, string>(breadcrumbs);
            foreach(KeyValuePair<string, string> kpv in extraData)
                crashBreadcrumbs[GetTimeStamp()] = FormatKeyValue(kpv.Key, kpv.Value);
            Crashes.TrackError(GenerateAggregateExceptionForAppCenter(ex, crashBreadcrumbs), GetProperties());
        }

        public void Report(System.Exception ex, string key, string value)
        {
            AddUserIdToBreadcrumbs();
            Dictionary<string, string> customData = new Dictionary<string, string>(breadcrumbs)
            {
                [GetTimeStamp()] = FormatKeyValue(key, value)
            };
            Crashes.TrackError(GenerateAggregateExceptionForAppCenter(ex, customData), GetProperties());
        }

        public void Track(string message, IDictionary<string, string> data = null)
        {
            breadcrumbs[GetTimeStamp()] = message;
            if (data is null) return;

            foreach (KeyValuePair<string, string> kpv in data)
                breadcrumbs[GetTimeStamp()] = FormatKeyValue(kpv.Key, kpv.Value);
        }

        public void Track(string message, string key, string value)
        {
            breadcrumbs[GetTimeStamp()] = message;
            breadcrumbs[GetTimeStamp()] = FormatKeyValue(key, value);
        }

        private IDictionary<string, string> GetProperties()
        {
            // Returning null properties while the flag is cleared stops the nested failure report
            // from trying to read the user id again.
            if (canAddUserIdToBreadcrumbs is false)
                return null;
            try {
                return new Dictionary<string, string>
                {
                    { USER_ID_KEY, UserSettings?.CurrentUserId.ToString() ?? "unespecified" }
                };
            }
            catch(Exception e)
            {
                canAddUserIdToBreadcrumbs = false;
                     Report(e, USER_ID_KEY, "Failed to add user ID");
                canAddUserIdToBreadcrumbs = true;
                return null;
            }
        }

        private void AddUserIdToBreadcrumbs()
        {
            if (canAddUserIdToBreadcrumbs is false)
                return;

            try {
                breadcrumbs[USER_ID_KEY] =
                    UserSettings?.CurrentUserId.ToString() ?? "unespecified";
            }catch(Exception e)
            {
                canAddUserIdToBreadcrumbs = false;
                Report(e, USER_ID_KEY, "Failed to add user ID");
                canAddUserIdToBreadcrumbs = true;
            }
        }

        private AggregateException GenerateAggregateExceptionForAppCenter(Exception sourceEx, IDictionary<string, string> data)
        {
            try
            {
                // For example, breadcrumbs holding UserId 42 and one tracked "Opened" give three
                // inner exceptions: the source, "UserId: 42" and "<timestamp>: Opened".
                var exceptions = new List<Exception> { sourceEx };
                exceptions.AddRange(data.Select(kpv => new AppCenterCrashBreadcrumbException(kpv.Key, kpv.Value)).ToList());
                return new AggregateException($"{sourceEx.GetType().FullName}: {sourceEx.Message} \nStackTrace: {sourceEx.StackTrace}", exceptions);
            }
            catch (Exception ex)
            {
                // If building the aggregate fails, that failure is sent on its own and paired with
                // the source, so the caller still has an exception to send.
                Crashes.TrackError(ex);
                return new AggregateException(sourceEx, ex);
            }
        }

        private string GetTimeStamp()
        {
            // At 14:05:09.1234567 UTC the hh pattern gives "02.05.09.123456".
            return DateTime.UtcNow.ToString("hh.mm.ss.ffffff");
        }
        private string FormatKeyValue(string key, string value)
        {
            return $"[{key}] = {value}";
        }
    }
}
