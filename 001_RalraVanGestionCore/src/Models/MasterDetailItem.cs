/*
 * Holds an image source, label text and a Type; the PropertyChanged attribute adds change
 * notification to each property setter.
 */
using System.Runtime.CompilerServices;
using PropertyChanged;

namespace RalraVan.Gestion.Core.Models
{
    using System;

    [AddINotifyPropertyChangedInterface]
    public class MasterDetailItem
    {
        public string ImageSource { get; set; }

        public string LabelText { get; set; }

        public Type TargetType { get; set; }
    }
}
