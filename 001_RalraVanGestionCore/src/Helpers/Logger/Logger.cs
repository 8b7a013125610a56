/*
 * Static entry point that forwards every Report and Track call to one lazily created
 * AppCenterLoggerHelper, so breadcrumbs tracked anywhere appear in later reports.
 */
using System;
using System.Collections.Generic;

namespace RalraVan.Gestion.Core.Helpers.Logger
{
    public static class Logger
    {
        /// <summary>
        /// Created on first use; in Lazy's default mode only one thread runs the factory.
        /// </summary>
        private static readonly Lazy<ILoggerHelper> instance = new Lazy<ILoggerHelper>(() => new AppCenterLoggerHelper());
        public static ILoggerHelper Instance => instance.Value;

        public static void Report(Exception ex) =>
            Instance.Report(ex);
        public static void Report(Exception ex, IDictionary<string, string> extraData) =>
            Instance.Report(ex, extraData);
        public static void Report(Exception ex, string key, string value) =>
            Instance.Report(ex, key, value);

        public static void Track(string message, IDictionary<string, string> data = null) =>
            Instance.Track(message, data);
        public static void Track(string message, string key, string value) =>
            Instance.Track(message, key, value);
    }
}
