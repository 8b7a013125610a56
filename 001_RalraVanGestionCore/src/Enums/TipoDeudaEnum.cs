/*
 * Debt levels valued 1 to 3; default 0 matches no member.
 */
namespace RalraVan.Gestion.Core.Enums
{
    public enum TipoDeudaEnum
    {
        Verde = 1,
        Amarillo = 2,
        Rojo = 3
    }
}
