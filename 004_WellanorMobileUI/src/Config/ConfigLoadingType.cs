/*
 * Selects where configuration loads from, including forced local storage and sync-first.
 */
namespace Wellanor.Mobile.UI.Config
{
    public enum ConfigLoadingType
    {
        Server,
        LocalStorage,
        ForceLocalStorage,
        SyncBeforeWorking
    }
}
