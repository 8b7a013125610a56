using SQLite;

namespace RalraVan.Gestion.Core.Models
{
    /// <summary>
    /// Base of the SQLite entities: the auto-increment primary key the tables are created with.
    /// </summary>
    public class BaseEntityModel
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
    }
}
