/*
 * Popup kinds; only the save sync popup is listed.
 */
namespace Enums
{
    public enum Popups
    {
        SaveSync,
    }
}
