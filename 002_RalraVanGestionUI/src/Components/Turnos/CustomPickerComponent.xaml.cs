/*
 * A picker wrapper for the Turnos screens that swaps its title while the list is empty.
 * UpdateTitle is the single place the inner title is computed; changes to Title or
 * EmptySourceTitle, a new ItemsSource, and items added to or removed from the current source all
 * end there. Selection goes both ways through SelectedItem, with the constructor copying the
 * user's pick back.
 */
using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalraVan.Gestion.UI.Components.Turnos
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomPickerComponent : StackLayout
    {
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(
            propertyName: "Title",
            returnType: typeof(string),
            declaringType: typeof(CustomPickerComponent),
            propertyChanged: (bindable, oldVal, newVal) => ((CustomPickerComponent)bindable).UpdateTitle());

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        /// <summary>
        /// Shown instead of Title while ItemsSource has no items.
        /// </summary>
        public static readonly BindableProperty EmptySourceTitleProperty =
            BindableProperty.Create(
            propertyName: "EmptySourceTitle",
            returnType: typeof(string),
            declaringType: typeof(CustomPickerComponent),
            propertyChanged: (bindable, oldVal, newVal) => ((CustomPickerComponent)bindable).UpdateTitle());

        public string EmptySourceTitle
        {
            get => (string)GetValue(EmptySourceTitleProperty);
            set => SetValue(EmptySourceTitleProperty, value);
        }

        /// <summary>
        /// The view models fill their collections in place, so the title follows their changes.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(
            propertyName: "ItemsSource",
            returnType: typeof(IList),
            declaringType: typeof(CustomPickerComponent),
            propertyChanged: (bindable, oldVal, newVal) =>
            {
                var customPickerComponent = (CustomPickerComponent)bindable;
                // Detaching from the old collection first means a replaced list no longer drives
                // this title and no longer holds a reference to the component.
                if (oldVal is INotifyCollectionChanged oldItems) oldItems.CollectionChanged -= customPickerComponent.ItemsSourceCollectionChanged;
                // A list that does not raise CollectionChanged, such as a plain List, is shown,
                // but its later changes never update the title.
                if (newVal is INotifyCollectionChanged newItems) newItems.CollectionChanged += customPickerComponent.ItemsSourceCollectionChanged;
                customPickerComponent.customPicker.ItemsSource = (IList)newVal;
                // UpdateTitle reads ItemsSource through the property, which already holds newVal
                // when this callback runs.
                customPickerComponent.UpdateTitle();
            });

        public IList ItemsSource
        {
            get => (IList)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        /// <summary>
        /// TwoWay by default, so bound sources receive the user's choice.
        /// </summary>
        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(
            propertyName: "SelectedItem",
            returnType: typeof(object),
            declaringType: typeof(CustomPickerComponent),
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, oldVal, newVal) => ((CustomPickerComponent)bindable).customPicker.SelectedItem = newVal);

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        /// <summary>
        /// A plain property, as on Picker, so XAML hands the Binding itself to the inner picker.
        /// </summary>
        public BindingBase ItemDisplayBinding
        {
            get => customPicker.ItemDisplayBinding;
            set => customPicker.ItemDisplayBinding = value;
        }

        public CustomPickerComponent()
        {
            InitializeComponent();

            // Copies a user's pick back into SelectedItem so a two-way binding reaches the page.
            customPicker.SelectedIndexChanged += (s, e) =>
            {
                // Runs for any index change of the inner picker, including one caused by setting
                // SelectedItem from code; the value then equals the stored one and no callback
                // fires.
                SelectedItem = customPicker.SelectedItem;
            };
        }

        private void ItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => UpdateTitle();

        private void UpdateTitle()
        {
            // A null ItemsSource makes the count comparison false. Example: 3 items show Title; 0
            // items with EmptySourceTitle set show EmptySourceTitle; 0 items with it unset show
            // Title.
            customPicker.Title = ItemsSource?.Count > 0 || EmptySourceTitle == null ? Title : EmptySourceTitle;
        }
    }
}
