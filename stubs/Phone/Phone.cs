// Stands in for the phone platform that Xamarin.Forms renders on: what Forms.Init does on a phone (the main
// thread with its message loop, timers, the animation ticker, device info, the system resources), and the
// waits a user makes. It draws nothing.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PhoneStandIn
{
    public static partial class Phone
    {
        static MainLoop loop;
        static readonly object gate = new object();

        public static void Init()
        {
            lock (gate)
            {
                if (loop != null)
                    return;
                loop = new MainLoop();
            }
            DiagnosticListener.AllListeners.Subscribe(new Network());
            Device.PlatformServices = new PlatformServices();
            Device.Info = new ScreenInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResources());
        }

        public static Task OnMainThread(Action action) => Device.InvokeOnMainThreadAsync(action);

        public static Task OnMainThread(Func<Task> action) => Device.InvokeOnMainThreadAsync(action);

        public static Task<T> OnMainThread<T>(Func<T> func) => Device.InvokeOnMainThreadAsync(func);

        public static Task<T> OnMainThread<T>(Func<Task<T>> func) => Device.InvokeOnMainThreadAsync(func);

        /// <summary>Waits until the condition, evaluated on the main thread, holds; throws with the screen if it does not in time.</summary>
        public static async Task WaitUntil(Func<bool> condition, double seconds = 20)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!await OnMainThread(condition))
            {
                if (DateTime.UtcNow > end)
                    throw new TimeoutException("Condition not met; the screen shows:\n" + await OnMainThread(() => Screen(false)));
                await Task.Delay(25);
            }
        }

        /// <summary>Waits until a page is shown and, for a while, nothing runs on the main thread, no request is out and no loading dialog is up.</summary>
        public static async Task WaitSettled()
        {
            var quietSince = DateTime.UtcNow;
            await WaitUntil(() =>
            {
                bool busy = loop.Pending > 1 || Network.InFlight > 0 || ShownPages().Count == 0 || Acr.UserDialogs.UserDialogs.Instance.IsLoading;
                if (busy)
                    quietSince = DateTime.UtcNow;
                return (DateTime.UtcNow - quietSince).TotalMilliseconds >= 300;
            }, 30);
        }

        // A phone would close the app.
        static void Report(Exception ex) => Console.Error.WriteLine("Phone: unhandled on the main thread: " + ex);

        /// <summary>The main thread: one thread running posted work in order, its SynchronizationContext posting back to it.</summary>
        sealed class MainLoop : SynchronizationContext
        {
            readonly BlockingCollection<(SendOrPostCallback, object)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
            public readonly Thread Thread;
            public int Pending;

            public MainLoop()
            {
                Thread = new Thread(Run) { IsBackground = true, Name = "Phone main thread" };
                Thread.Start();
            }

            void Run()
            {
                SetSynchronizationContext(this);
                foreach (var (callback, state) in queue.GetConsumingEnumerable())
                {
                    try { callback(state); }
                    catch (Exception ex) { Report(ex); }
                    try { PageLife.Update(); }
                    catch (Exception ex) { Report(ex); }
                    Interlocked.Decrement(ref Pending);
                }
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                Interlocked.Increment(ref Pending);
                queue.Add((d, state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread == Thread)
                {
                    d(state);
                    return;
                }
                var done = new TaskCompletionSource<bool>();
                Post(_ =>
                {
                    try { d(state); done.SetResult(true); }
                    catch (Exception ex) { done.SetException(ex); }
                }, null);
                done.Task.GetAwaiter().GetResult();
            }

            public override SynchronizationContext CreateCopy() => this;
        }

        sealed class PlatformServices : IPlatformServices
        {
            static readonly HttpClient http = new HttpClient();
            static readonly HashSet<Timer> timers = new HashSet<Timer>();

            public bool IsInvokeRequired => Thread.CurrentThread != loop.Thread;
            /// <summary>
            /// Always reports Android and the light theme, whatever the host runs on, so code that
            /// branches on platform or theme only ever takes those branches.
            /// </summary>
            public string RuntimePlatform => Device.Android;
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => loop.Post(_ => action(), null);

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => loop.Post(__ =>
                {
                    bool again = false;
                    try { again = callback(); }
                    finally
                    {
                        if (again)
                            timer.Change(interval, Timeout.InfiniteTimeSpan);
                        else
                            lock (timers) { timers.Remove(timer); timer.Dispose(); }
                    }
                }, null));
                lock (timers)
                    timers.Add(timer);
                timer.Change(interval, Timeout.InfiniteTimeSpan);
            }

            public Ticker CreateTicker() => new PhoneTicker();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public string GetHash(string input) => GetMD5Hash(input);
            public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
            /// <summary>
            /// Every colour name gives Color.Default here, while an Android device resolves names
            /// to its system colours.
            /// </summary>
            public Color GetNamedColor(string name) => Color.Default;
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => http.GetStreamAsync(uri, cancellationToken);
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("The phone stand-in has no isolated storage.");
            /// <summary>
            /// Opening a URI and quitting do nothing here; on a phone they hand the URI to the
            /// system and end the app.
            /// </summary>
            public void OpenUriAction(Uri uri) { }
            public void QuitApplication() { }
            /// <summary>
            /// Every native view measures 0 by 0 here, where a phone's renderers return their real
            /// size, so layout built on measured sizes differs.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: case NamedSize.Caption: return 12;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    case NamedSize.Title: return 24;
                    case NamedSize.Body: case NamedSize.Subtitle: return 16;
                    default: return 14;
                }
            }
        }

        /// <summary>The notification shade: the notifications shown and not cancelled, by id.</summary>
        public static readonly Dictionary<int, (string Title, string Body)> Notifications = new Dictionary<int, (string Title, string Body)>();

        sealed class PhoneTicker : Ticker
        {
            Timer timer;
            protected override void EnableTimer() => timer = new Timer(_ => loop.Post(__ => SendSignals(-1), null), null, 16, 16);
            protected override void DisableTimer() { timer?.Dispose(); timer = null; }
        }

        sealed class ScreenInfo : DeviceInfo
        {
            /// <summary>
            /// The screen is always 1080 by 1920 pixels, which at factor 3 is 360 by 640 scaled
            /// units, rather than the device's own values.
            /// </summary>
            public override Size PixelScreenSize => new Size(1080, 1920);
            public override Size ScaledScreenSize => new Size(360, 640);
            public override double ScalingFactor => 3;
        }

        sealed class SystemResources : ISystemResourcesProvider
        {
            /// <summary>
            /// Always an empty dictionary, while Android supplies the system styles, so dynamic
            /// lookups of those style keys find nothing here.
            /// </summary>
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        /// <summary>Counts the HTTP requests out, from HttpClient's diagnostic events.</summary>
        sealed class Network : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            public static int InFlight;

            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    listener.Subscribe(this);
            }

            public void OnNext(KeyValuePair<string, object> e)
            {
                if (e.Key == "System.Net.Http.HttpRequestOut.Start")
                    Interlocked.Increment(ref InFlight);
                else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
                    Interlocked.Decrement(ref InFlight);
            }

            public void OnCompleted() { }
            public void OnError(Exception error) { }
        }
    }
}
