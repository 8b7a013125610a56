/*
 * Exposes one shared logger named after this assembly, created on first use.
 */
using MvvmCross.Logging;
using MvvmCross;

namespace RalraVan.Gestion.Core
{
    public static class MvxLog
    {
        /// <summary>
        /// Needs the IoC provider and a registered IMvxLogProvider before the first access.
        /// </summary>
        public static IMvxLog Instance { get; } = Mvx.IoCProvider.Resolve<IMvxLogProvider>().GetLogFor(typeof(MvxLog).Assembly.FullName);
    }
}
