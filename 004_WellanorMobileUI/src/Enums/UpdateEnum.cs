/*
 * Three values saying whether an update, a downgrade or neither applies.
 */
namespace Wellanor.Mobile.UI.Enums
{
    public enum UpdateEnum
    {
        UPDATE,
        DOWNGRADE,
        NONE
    }
}
