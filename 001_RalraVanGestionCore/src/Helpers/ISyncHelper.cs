/*
 * Runs one synchronization pass as a single awaitable task.
 */
using System.Threading.Tasks;

namespace RalraVan.Gestion.Core.Helpers
{
    public interface ISyncHelper
    {
        Task Sync();
    }
}
