/*
 * Adds a string indexer that returns the text stored under the given key in the Strings resources.
 */
using System.Text;
using MvvmCross.ViewModels;
using RalraVan.Gestion.Core.Resources;

namespace RalraVan.Gestion.Core.ViewModels
{
    public class BaseNotifyPropertyChanged : MvxNotifyPropertyChanged
    {
        public string this[string index] => Strings.ResourceManager.GetString(index);
    }
}
