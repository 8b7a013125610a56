/*
 * Adds local storage of support lookups and novelties to the support provider.
 */
using RalraVan.Gestion.Core.Models;
using RalraVan.Gestion.Core.Models.Support;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RalraVan.Gestion.Core.Providers
{
    public interface ISupportLocalProvider : ISupportProvider
    {
        /// <summary>
        /// Categories, states and novelties are persisted by separate calls; each takes a sequence
        /// and returns the resulting list.
        /// </summary>
        Task<List<SupportNoveltyCategory>> PersistSupportNoveltyCategoriesAsync(IEnumerable<SupportNoveltyCategory> supportNoveltyCategories);
        Task<List<SupportNoveltyState>> PersistSupportNoveltyStatesAsync(IEnumerable<SupportNoveltyState> supportNoveltyStates);
        Task<List<SupportNovelty>> PersistSupportNoveltiesAsync(IEnumerable<SupportNovelty> supportNovelties);
    }
}
