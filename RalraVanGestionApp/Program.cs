using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using PhoneStandIn;
using RalraVan.Gestion.Core;
using RalraVan.Gestion.Core.ViewModels;
using Xamarin.Essentials;

namespace RalraVan.Gestion.App
{
    /// <summary>
    /// The phone's part: points the app at the API, starts it on the stand-in phone and prints the page it shows.
    /// </summary>
    public static class Program
    {
        public static async Task<int> Main(string[] args)
        {
            int api = Array.IndexOf(args, "--api");
            if (api < 0 || api + 1 >= args.Length)
            {
                Console.Error.WriteLine("Usage: RalraVanGestionApp --api URL");
                return 2;
            }
            await StartAsync(args[api + 1]);
            await Phone.WaitUntil(() => Phone.ShownPages().Count > 0
                && !Phone.ShownPages().Any(p => (p.BindingContext as BaseViewModel)?.LoadTask?.Task.IsCompleted == false), 60);
            await Phone.WaitSettled();
            await Phone.Print();
            return 0;
        }

        /// <summary>Starts the app against the API at apiUrl, as the phone does when the app is opened.</summary>
        public static async Task StartAsync(string apiUrl)
        {
            Constants.BASE_URL = Constants.TURNOS_BASE_URL = apiUrl;
            // The app's documents folder, where Core keeps its SQLite file, is on the device.
            Environment.SetEnvironmentVariable("HOME", DeviceStandIn.Folder);
            Directory.CreateDirectory(Path.Combine(DeviceStandIn.Folder, "Documents"));
            Phone.Init();
            var setup = new Setup();
            setup.Initialize();
            await setup.Start();
        }
    }
}
