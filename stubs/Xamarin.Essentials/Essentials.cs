// Stands in for the Xamarin.Essentials package on this machine (its netstandard build only throws): the members the tree
// calls, with the package's exact signatures, answered by the device of DeviceStandIn.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        public static string VersionString => DeviceStandIn.AppVersion;
    }

    public readonly struct DevicePlatform
    {
        readonly string name;

        DevicePlatform(string name)
        {
            this.name = name;
        }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public override bool Equals(object obj) => obj is DevicePlatform p && p.name == name;

        public override int GetHashCode() => name?.GetHashCode() ?? 0;

        public override string ToString() => name ?? string.Empty;

        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);

        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    public static class DeviceInfo
    {
        /// <summary>
        /// This is always Android here, whereas Xamarin.Essentials reports the platform the app
        /// actually runs on.
        /// </summary>
        public static DevicePlatform Platform => DevicePlatform.Android;
    }

    public enum PermissionStatus
    {
        Granted = 3
    }

    // The device grants every permission the app asks for.
    public static class Permissions
    {
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() => Task.FromResult(PermissionStatus.Granted);

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() => Task.FromResult(PermissionStatus.Granted);

        public abstract class BasePermission { }

        public class Camera : BasePermission { }

        public class Microphone : BasePermission { }

        public class Photos : BasePermission { }

        public class StorageRead : BasePermission { }

        public class StorageWrite : BasePermission { }
    }

    // A key/value store kept as JSON in one file under DeviceStandIn.Folder, so values survive a restart.
    static class FileStore
    {
        static readonly object gate = new object();

        static string PathOf(string file) => System.IO.Path.Combine(DeviceStandIn.Folder, file);

        static Dictionary<string, string> Load(string file)
            => File.Exists(PathOf(file)) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(PathOf(file))) : new Dictionary<string, string>();

        public static string Get(string file, string key)
        {
            lock (gate)
                return Load(file).TryGetValue(key, out var v) ? v : null;
        }

        public static void Change(string file, Action<Dictionary<string, string>> change)
        {
            lock (gate)
            {
                var d = Load(file);
                change(d);
                Directory.CreateDirectory(DeviceStandIn.Folder);
                File.WriteAllText(PathOf(file), JsonSerializer.Serialize(d));
            }
        }

        public static void Set(string file, string key, string value)
            => Change(file, d => { if (value == null) d.Remove(key); else d[key] = value; });
    }

    public static class Preferences
    {
        const string File = "preferences.json";

        static T Read<T>(string key, T defaultValue)
            => FileStore.Get(File, key) is string s ? (T)Convert.ChangeType(s, typeof(T), CultureInfo.InvariantCulture) : defaultValue;

        static void Write(string key, IConvertible value) => FileStore.Set(File, key, value?.ToString(CultureInfo.InvariantCulture));

        public static string Get(string key, string defaultValue) => Read(key, defaultValue);

        public static bool Get(string key, bool defaultValue) => Read(key, defaultValue);

        public static int Get(string key, int defaultValue) => Read(key, defaultValue);

        public static long Get(string key, long defaultValue) => Read(key, defaultValue);

        public static void Set(string key, string value) => Write(key, value);

        public static void Set(string key, bool value) => Write(key, value);

        public static void Set(string key, int value) => Write(key, value);

        public static void Set(string key, long value) => Write(key, value);

        public static void Remove(string key) => FileStore.Set(File, key, null);

        public static void Clear() => FileStore.Change(File, d => d.Clear());
    }

    public static class SecureStorage
    {
        /// <summary>
        /// Secure values go to the same plain JSON file store as preferences, unencrypted.
        /// Xamarin.Essentials instead keeps them in the platform's Keystore or Keychain.
        /// </summary>
        const string File = "securestorage.json";

        public static Task<string> GetAsync(string key) => Task.FromResult(FileStore.Get(File, key));

        public static Task SetAsync(string key, string value)
        {
            FileStore.Set(File, key, value);
            return Task.CompletedTask;
        }
    }

    public enum NetworkAccess
    {
        None = 1,
        Internet = 4
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => DeviceStandIn.NetworkAccess;
    }

    public static class MainThread
    {
        // Runs on the Forms main thread of the phone stand-in.
        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask) => Xamarin.Forms.Device.InvokeOnMainThreadAsync(funcTask);
    }

    public static class Clipboard
    {
        public static Task SetTextAsync(string text)
        {
            DeviceStandIn.ClipboardText = text;
            return Task.CompletedTask;
        }
    }

    public static class PhoneDialer
    {
        /// <summary>
        /// Any number, including null or blank, is only recorded here. Xamarin.Essentials throws
        /// ArgumentNullException for a blank number and otherwise opens the dialer.
        /// </summary>
        public static void Open(string number)
        {
            lock (DeviceStandIn.DialedNumbers)
                DeviceStandIn.DialedNumbers.Add(number);
        }
    }

    public static class Email
    {
        public static Task ComposeAsync(string subject, string body, params string[] to)
        {
            lock (DeviceStandIn.Emails)
                DeviceStandIn.Emails.Add((subject, body, to));
            return Task.CompletedTask;
        }
    }

    public enum BrowserLaunchMode
    {
        SystemPreferred = 0
    }

    public static class Browser
    {
        public static Task OpenAsync(Uri uri, BrowserLaunchMode launchMode)
        {
            lock (DeviceStandIn.OpenedUrls)
                DeviceStandIn.OpenedUrls.Add(uri.ToString());
            return Task.CompletedTask;
        }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
    }
}
