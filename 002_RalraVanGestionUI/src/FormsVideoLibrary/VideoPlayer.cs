/*
 * Declares the bindable Source and AutoPlay properties a platform renderer reads; the class holds
 * no playback logic itself.
 */
using Xamarin.Forms;

namespace RalraVan.Gestion.UI.FormsVideoLibrary
{
    /// <summary>
    /// A view that shows a video; playing it is the platform renderer's work.
    /// </summary>
    public class VideoPlayer : View
    {
        /// <summary>
        /// Source accepts only a FileVideoSource.
        /// </summary>
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(FileVideoSource), typeof(VideoPlayer));

        /// <summary>
        /// AutoPlay defaults to true; a page must set it to false to opt out.
        /// </summary>
        public static readonly BindableProperty AutoPlayProperty =
            BindableProperty.Create(nameof(AutoPlay), typeof(bool), typeof(VideoPlayer), true);

        public FileVideoSource Source
        {
            get => (FileVideoSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public bool AutoPlay
        {
            get => (bool)GetValue(AutoPlayProperty);
            set => SetValue(AutoPlayProperty, value);
        }
    }
}
