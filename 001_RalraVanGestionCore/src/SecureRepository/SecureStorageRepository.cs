/*
 * Keeps the user's password, token and code in platform secure storage through Xamarin.Essentials,
 * each as a plain string under its own fixed key. Two private helpers can also store any object as
 * JSON text; they resolve the JSON converter from the MvvmCross container on each call.
 */
using System;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.Base;
using Xamarin.Essentials;

namespace RalraVan.Gestion.Core.SecureRepository
{
    public class SecureStorageRepository : ISecureStorageRepository
    {
        private const string USER_PASSWORD_KEY = "UserPasswordKey";
        private const string USER_TOKEN_KEY = "UserTokenKey";
        private const string USER_CODE_KEY = "UserCodeKey";

        /// <summary>
        /// Reads the stored text and turns it from JSON back into a plain object. The converter
        /// must already be registered in the MvvmCross container, or Resolve fails.
        /// </summary>
        private async Task<object> GetValue(string key)
        {
            IMvxJsonConverter jsonConverter = Mvx.IoCProvider.Resolve<IMvxJsonConverter>();

            var jsonObject = await SecureStorage.GetAsync(key).ConfigureAwait(false);
            return jsonConverter.DeserializeObject<object>(jsonObject);
        }

        /// <summary>
        /// Serializes the value to JSON first, because secure storage only holds strings.
        /// </summary>
        private async Task SetValue(string key, object value)
        {
            IMvxJsonConverter jsonConverter = Mvx.IoCProvider.Resolve<IMvxJsonConverter>();

            var jsonObject = jsonConverter.SerializeObject(value);
            await SecureStorage.SetAsync(key, jsonObject);
        }

        /// <summary>
        /// Returns the stored string as it is, with no JSON step. Xamarin.Essentials yields null
        /// when the key holds nothing.
        /// </summary>
        public async Task<string> GetUserPassword() 
            => await SecureStorage.GetAsync(USER_PASSWORD_KEY);

        public async Task<string> GetUserToken() 
            => await SecureStorage.GetAsync(USER_TOKEN_KEY);

        public async Task<string> GetUserCode() 
            => await SecureStorage.GetAsync(USER_CODE_KEY);

        /// <summary>
        /// Writes the raw string, so the Get methods above read it back unchanged.
        /// </summary>
        public async Task SetUserPassword(string password) 
            => await SecureStorage.SetAsync(USER_PASSWORD_KEY, password);

        public async Task SetUserToken(string userToken) 
            => await SecureStorage.SetAsync(USER_TOKEN_KEY, userToken);

        public async Task SetUserCode(string userCode) 
            => await SecureStorage.SetAsync(USER_CODE_KEY, userCode);
    }
}
