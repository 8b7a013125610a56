using System.Windows.Input;

namespace RalraVan.Gestion.Core.Models
{
    /// <summary>
    /// Tile of the home screen; tiles are told apart by Title.
    /// </summary>
    public class HomeMenuItem
    {
        public string Icon { get; set; }
        public string Title { get; set; }
        public ICommand Command { get; set; }
    }
}
