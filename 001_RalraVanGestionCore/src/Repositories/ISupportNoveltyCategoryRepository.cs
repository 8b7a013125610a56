/*
 * SQLite storage for novelty categories: reading all of them, saving a batch and getting it back,
 * or deleting every category.
 */
using RalraVan.Gestion.Core.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RalraVan.Gestion.Core.Repositories
{
    public interface ISupportNoveltyCategoryRepository : ISQLiteRepository<SupportNoveltyCategory>
    {
        Task<List<SupportNoveltyCategory>> GetAllSupportNoveltyCategories();
        Task<List<SupportNoveltyCategory>> PersistSupportNoveltyCategoriesAsync(IEnumerable<SupportNoveltyCategory> supportNoveltyCategories);
        Task DeleteAllNoveltyCategoriesAsync();
    }
}
