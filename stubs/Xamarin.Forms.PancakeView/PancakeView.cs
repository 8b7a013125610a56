// Replaces Xamarin.Forms.PancakeView (the PancakeView control): a ContentView holding the corner,
// border and shadow values the views set; drawing them is the platform renderer's job.
namespace Xamarin.Forms.PancakeView
{
    /// <summary>
    /// Holds the corner radius, border and drop shadow as bindable values on a content view;
    /// nothing in this stub draws them.
    /// </summary>
    public enum BorderDrawingStyle
    {
        Outside
    }

    public class Border
    {
        public BorderDrawingStyle DrawingStyle { get; set; }
        public Color Color { get; set; }
        public double Thickness { get; set; }
    }

    public class DropShadow
    {
        public Color Color { get; set; }
        public Point Offset { get; set; }
    }

    public class PancakeView : ContentView
    {
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(CornerRadius), typeof(PancakeView), default(CornerRadius));
        public static readonly BindableProperty BorderProperty = BindableProperty.Create(nameof(Border), typeof(Border), typeof(PancakeView));
        public static readonly BindableProperty ShadowProperty = BindableProperty.Create(nameof(Shadow), typeof(DropShadow), typeof(PancakeView));

        public CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public Border Border
        {
            get => (Border)GetValue(BorderProperty);
            set => SetValue(BorderProperty, value);
        }

        public DropShadow Shadow
        {
            get => (DropShadow)GetValue(ShadowProperty);
            set => SetValue(ShadowProperty, value);
        }
    }
}
