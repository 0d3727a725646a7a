/*
 * Static helper class with one parameterless method, GetNetworkInfo.
 */
namespace Wellanor.Mobile.UI.Utils
{
    public static class GeneralHelpers
    {
        public static void GetNetworkInfo()
        {
        }
    }
}
