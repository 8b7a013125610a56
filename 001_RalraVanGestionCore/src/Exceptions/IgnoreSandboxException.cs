/*
 * Adds no members; its type alone marks an exception, and CustomIgnoreSandboxException derives
 * from it.
 */
using System;

namespace RalraVan.Gestion.Core.Exceptions
{
    public class IgnoreSandboxException : Exception
    {
    }
}
