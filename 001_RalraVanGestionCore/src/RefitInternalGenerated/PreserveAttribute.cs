/*
 * Declares a marker attribute with two public flags and no logic of its own. It can mark types,
 * members, interfaces and delegates, and is left out of code coverage.
 */
using System.Diagnostics.CodeAnalysis;

namespace RalraVan.Gestion.Core.RefitInternalGenerated {
    /// <summary>
    /// AllowMultiple isn't set, so it defaults to false and a target takes at most one instance.
    /// </summary>
    [ExcludeFromCodeCoverage]
    [global::System.AttributeUsage (
         global::System.AttributeTargets.Class | 
         global::System.AttributeTargets.Struct | 
         global::System.AttributeTargets.Enum | 
         global::System.AttributeTargets.Constructor | 
         global::System.AttributeTargets.Method | 
         global::System.AttributeTargets.Property | 
         global::System.AttributeTargets.Field | 
         global::System.AttributeTargets.Event | 
         global::System.AttributeTargets.Interface |
         global::System.AttributeTargets.Delegate)]
    sealed class PreserveAttribute : global::System.Attribute {
        public bool AllMembers;

        public bool Conditional;
    }
}
