/*
 * Gets and sets the user's password, token and code as strings, each through an asynchronous call.
 */
using System.Threading.Tasks;

namespace RalraVan.Gestion.Core.SecureRepository
{
    public interface ISecureStorageRepository
    {
        Task<string> GetUserPassword();
        Task<string> GetUserToken();
        Task<string> GetUserCode();
        Task SetUserPassword(string password);
        Task SetUserToken(string userToken);
        Task SetUserCode(string userCode);
    }
}
