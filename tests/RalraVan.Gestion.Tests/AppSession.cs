using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using PhoneStandIn;
using RalraVan.Gestion.App;
using RalraVan.Gestion.Backend;
using Xamarin.Essentials;
using Xamarin.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace RalraVan.Gestion.Tests
{
    /// <summary>
    /// One user's phone: the app started through Setup on the stand-in phone, with a device folder of its
    /// own, against an API stand-in of its own on a free loopback port.
    /// </summary>
    public sealed class AppSession : IAsyncDisposable
    {
        public WebApplication Backend { get; private set; }
        public Store Store => Backend.Services.GetRequiredService<Store>();
        public string Device { get; } = Directory.CreateTempSubdirectory("ralravan-test").FullName;

        public static async Task<AppSession> StartAsync(bool login = false)
        {
            var session = new AppSession();
            string seed = Path.Combine(session.Device, "seed.json");
            File.Copy(Path.Combine(AppContext.BaseDirectory, "seed.json"), seed);
            session.Backend = await BackendHost.StartAsync("http://127.0.0.1:0", seed);
            await session.Restart();
            if (login)
                await session.Login("cliente", "clave123");
            return session;
        }

        /// <summary>Opens the app anew on the same device, as after the phone closed it.</summary>
        public async Task Restart()
        {
            DeviceStandIn.Folder = Device;
            UserDialogs.Instance.Clear();
            await App.Program.StartAsync(Backend.Urls.First() + "/gestion/api");
            await Phone.WaitSettled();
        }

        /// <summary>Logs in from the login page as a user would and waits for the main page.</summary>
        public async Task Login(string user, string password)
        {
            await Phone.Type(await Phone.Find<Entry>(e => e.Placeholder == "Usuario"), user);
            await Phone.Type(await Phone.Find<Entry>(e => e.IsPassword), password);
            await Phone.Tap(await Phone.Find<Button>(b => b.Text == "INGRESAR"));
            await Phone.WaitSettled();
        }

        /// <summary>Waits until a page of type T is shown and settled, and returns it.</summary>
        public static async Task<T> Shown<T>() where T : Page
        {
            await Phone.WaitUntil(() => Phone.ShownPages().OfType<T>().Any());
            await Phone.WaitSettled();
            return await Phone.OnMainThread(() => Phone.ShownPages().OfType<T>().First());
        }

        /// <summary>Taps the home tile or menu text and waits for its page.</summary>
        public static async Task<T> Open<T>(string tile) where T : Page
        {
            await Phone.Tap(await Phone.FindText(tile));
            return await Shown<T>();
        }

        /// <summary>Navigates to the view model through the app's navigation service, as a tap on the main thread does.</summary>
        public static Task<bool> Navigate<TViewModel>() where TViewModel : IMvxViewModel =>
            Phone.OnMainThread(() => Mvx.IoCProvider.Resolve<IMvxNavigationService>().Navigate<TViewModel>());

        /// <summary>Runs the steps with the phone offline, and puts it back online after them.</summary>
        public static async Task Offline(Func<Task> steps)
        {
            DeviceStandIn.NetworkAccess = NetworkAccess.None;
            try
            {
                await steps();
            }
            finally
            {
                DeviceStandIn.NetworkAccess = NetworkAccess.Internet;
            }
        }

        /// <summary>The phone's back button.</summary>
        public static Task Back() => Phone.OnMainThread(() => Application.Current.MainPage.SendBackButtonPressed());

        /// <summary>Chooses the item in the picker with that title that offers it.</summary>
        public static async Task Pick(string title, string item)
        {
            var picker = await Phone.Find<Picker>(p => p.Title == title && p.Items.Contains(item));
            await Phone.OnMainThread(() => picker.SelectedIndex = picker.Items.IndexOf(item));
            await Phone.WaitSettled();
        }

        /// <summary>The list rows shown, as the screen prints them.</summary>
        public static Task<string[]> Rows() => Phone.OnMainThread(() => Phone.Screen(false).Split('\n').Where(l => l.StartsWith("  * ")).Select(l => l.Substring(4).Trim()).ToArray());

        public static string LastAlert => UserDialogs.Instance.Shown.Last(d => d.Kind == DialogKind.Alert).Message;

        /// <summary>The text of the alerts, confirms and toasts shown since the app started.</summary>
        public static string Dialogs => string.Join("\n", UserDialogs.Instance.Shown.Where(d => d.Kind != DialogKind.Loading).Select(d => d.Title + ": " + d.Message));

        public async ValueTask DisposeAsync() => await Backend.StopAsync();
    }
}
