/*
 * Defines five edition values; default(EditionEnum) is Basic, not Invalid.
 */
namespace UICore.Code
{
    public enum EditionEnum
    {
        Basic,
        Advanced,
        Professional,
        Developer,
        Invalid
    }
}
