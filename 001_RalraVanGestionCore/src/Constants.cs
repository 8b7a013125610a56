/*
 * Holds the backend base addresses as mutable static strings.
 */
namespace RalraVan.Gestion.Core
{
    public static class Constants
    {
        public static string BASE_URL = "http://backend.example/gestion/api";
        /// <summary>
        /// Copied from BASE_URL once at type initialisation; changing BASE_URL later won't update
        /// these.
        /// </summary>
        public static string TURNOS_BASE_URL = BASE_URL;
        public static string TURNOS_TEST_BASE_URL = BASE_URL;
        public static string TURNOS_TEST_LOCAL_BASE_URL = "http://10.0.2.2:5000/api";
    }
}
