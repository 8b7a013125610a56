using MvvmCross.Forms.Core;
using Xamarin.Forms.Xaml;

namespace RalraVan.Gestion.UI
{
    /// <summary>
    /// The Forms application: its resources hold the styles, converters and page templates. The
    /// MvvmCross presenter sets MainPage.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FormsApp : MvxFormsApplication
    {
        public FormsApp()
        {
            InitializeComponent();
        }
    }
}
