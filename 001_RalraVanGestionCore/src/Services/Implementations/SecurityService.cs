/*
 * Produces security data locally rather than through the provider factory, which it receives but
 * never uses. User lists are twenty generated accounts with random names, and permissions grant
 * access to every AppModuleNames member. Both results come back as already completed tasks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RalraVan.Gestion.Core.Enums;
using RalraVan.Gestion.Core.Models.Security;
using RalraVan.Gestion.Core.Providers;

namespace RalraVan.Gestion.Core.Services.Implementations
{
    public class SecurityService : ISecurityService
    {
        private readonly IProviderFactory providerFactory;

        public SecurityService(IProviderFactory providerFactory)
        {
            this.providerFactory = providerFactory;
        }

        /// <summary>
        /// Expects nameIndex and surnameIndex in 0..9, since each array holds ten entries;
        /// anything else throws IndexOutOfRangeException. A genderIndex of exactly 1 selects men,
        /// and any other value selects women.
        /// </summary>
        private string GetRandomName(int genderIndex, int nameIndex, int surnameIndex)
        {
            var men = new[]{
                "Santiago","Mateo","Juan","Matías","Nicolás","Benjamín","Pedro","Tomás","Thiago","Santino"
            };
            var women = new[]{
                "Sofía","María","Lucía","Martina","Catalina","Elena","Emilia","Valentina","Paula","Zoe"
            };
            var surnames = new[]{
                "Rodríguez","Gonzales","Gomez","Fernandez","Lopez","Diaz","Martinez","Romero","Sanchez","Garcia"
            };

            var name = genderIndex == 1
                ? men[nameIndex]
                : women[nameIndex];
            return $"{name} {surnames[surnameIndex]}";
        }

        public Task<List<AccountUser>> GetAccountUsersAsync()
        {
            // Seeded from the current millisecond (0..999), so at most a thousand distinct lists
            // exist and two calls in the same millisecond return identical users.
            var rnd = new Random(DateTime.Now.Millisecond);
            return Task.FromResult(
                Enumerable.Range(0,20)
                .Select(x => 
                {
                    // Next's upper bound is exclusive, so gender is 0 or 1 and both indexes fall
                    // in 0..9, keeping GetRandomName within its arrays.
                    var genderIndex = rnd.Next(0, 2);
                    var nameIndex = rnd.Next(0, 10);
                    var surnameIndex = rnd.Next(0, 10);
                    var name = GetRandomName(genderIndex, nameIndex, surnameIndex);
                    // AccountId is fixed at 1234; UserId is the position 0..19 at generation time.
                    return new AccountUser
                    {
                        AccountId = 1234,
                        UserId = x,
                        Nombre = GetRandomName(genderIndex, nameIndex, surnameIndex),
                        Email = $"{string.Join(".", name.Split(' '))}@gmail.com",
                        Celular = "341123123",
                        ActiveStatus = true
                    };
                })
                .OrderBy(x => x.Nombre)
                .ToList()
            );
        }

        public Task<List<AppModulePermission>> GetUserPermissionsAsync()
        {
            // Builds one permission per enum name by parsing the name back to its value, each with
            // HasAccess true.
            return Task.FromResult(
                Enum.GetNames(typeof(AppModuleNames))
                .Select(x =>
                     new AppModulePermission
                     {
                         AppModule = (AppModuleNames)Enum.Parse(typeof(AppModuleNames), x),
                         HasAccess = true
                     }
                )
                .ToList()
            );
        }
    }
}
