/*
 * Three bindable properties forward into named inner views: Icon into homeItemIcon, Title into
 * homeItemTitle, and ClickedCommand into the homeItemTap gesture, whose Command it becomes.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace RalraVan.Gestion.UI.Components
{
    /// <summary>
    /// A home screen tile: icon over title; a tap anywhere on it runs ClickedCommand.
    /// </summary>
    public partial class HomeItemComponent : StackLayout
    {
        public HomeItemComponent()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Values flow one way only; nothing here reads the inner views' state back into these
        /// properties.
        /// </summary>
        public static readonly BindableProperty IconProperty =
            BindableProperty.Create("Icon", typeof(ImageSource), typeof(HomeItemComponent),
                propertyChanged: (bindable, oldVal, newVal) => ((HomeItemComponent)bindable).homeItemIcon.Source = (ImageSource)newVal);

        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create("Title", typeof(string), typeof(HomeItemComponent),
                propertyChanged: (bindable, oldVal, newVal) => ((HomeItemComponent)bindable).homeItemTitle.Text = (string)newVal);

        /// <summary>
        /// Replacing the command reassigns the gesture's Command, so a later binding update takes
        /// effect on the next tap.
        /// </summary>
        public static readonly BindableProperty ClickedCommandProperty =
            BindableProperty.Create("ClickedCommand", typeof(ICommand), typeof(HomeItemComponent),
                propertyChanged: (bindable, oldVal, newVal) => ((HomeItemComponent)bindable).homeItemTap.Command = (ICommand)newVal);

        public ImageSource Icon
        {
            get => (ImageSource)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public ICommand ClickedCommand
        {
            get => (ICommand)GetValue(ClickedCommandProperty);
            set => SetValue(ClickedCommandProperty, value);
        }
    }
}
