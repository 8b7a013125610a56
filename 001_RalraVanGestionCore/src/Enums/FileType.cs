/*
 * Attachment media kinds with fixed values: 0, 1 and 2.
 */
namespace RalraVan.Gestion.Core.Enums
{
    public enum FileType
    {
        Imagen = 0,
        Video = 1,
        Audio = 2
    }
}
