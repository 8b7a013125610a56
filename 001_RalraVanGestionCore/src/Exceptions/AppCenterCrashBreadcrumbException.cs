/*
 * Carries one breadcrumb line as an exception message: key "UserId" with value "42" gives "UserId:
 * 42".
 */
using System;

namespace RalraVan.Gestion.Core.Exceptions
{
    public class AppCenterCrashBreadcrumbException : Exception
    {
        public AppCenterCrashBreadcrumbException(string key, string value) : base($"{key}: {value}") {}

        public AppCenterCrashBreadcrumbException(string message) : base(message) { }
    }
}
