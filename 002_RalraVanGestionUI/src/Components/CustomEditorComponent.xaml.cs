/*
 * Wraps an inner editor, customEditor, as a reusable control. Text and Placeholder are pushed into
 * it by their propertyChanged callbacks, and EditorTextChanged copies typed text back into Text,
 * so the two stay in step in both directions.
 */
using Xamarin.Forms;

namespace RalraVan.Gestion.UI.Components
{
    public partial class CustomEditorComponent : StackLayout
    {
        public CustomEditorComponent()
        {
            InitializeComponent();
        }

        /// <summary>
        /// TwoWay by default, so bound sources receive what the user types.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create("Text", typeof(string), typeof(CustomEditorComponent),
                propertyChanged: (bindable, oldVal, newVal) => ((CustomEditorComponent)bindable).customEditor.Text = (string)newVal,
                defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty PlaceholderProperty =
            BindableProperty.Create("Placeholder", typeof(string), typeof(CustomEditorComponent),
                propertyChanged: (bindable, oldVal, newVal) => ((CustomEditorComponent)bindable).customEditor.Placeholder = (string)newVal);

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public string Placeholder
        {
            get => (string)GetValue(PlaceholderProperty);
            set => SetValue(PlaceholderProperty, value);
        }

        /// <summary>
        /// Setting Text writes the same string back into the editor; since an unchanged value
        /// raises no further change, the round trip stops after one pass.
        /// </summary>
        private void EditorTextChanged(object sender, TextChangedEventArgs e)
        {
            Text = e.NewTextValue;
        }
    }
}
