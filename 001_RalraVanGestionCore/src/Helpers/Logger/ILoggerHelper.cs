/*
 * Reports exceptions and tracks messages, each optionally with extra data. The overloads that take
 * one key and value cover the single-entry case.
 */
using System;
using System.Collections.Generic;

namespace RalraVan.Gestion.Core.Helpers.Logger
{
    public interface ILoggerHelper
    {
        void Report( Exception ex );

        void Report(Exception ex, IDictionary<string, string> extraData);

        void Report(Exception ex, string key, string value);

        void Track( string message, IDictionary<string,string> data = null );

        void Track(string message, string key, string value);
    }
}
