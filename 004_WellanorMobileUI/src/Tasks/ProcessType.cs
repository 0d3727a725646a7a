/*
 * Says whether a worker task runs in background, on UI, or either.
 */
namespace Wellanor.Mobile.UI.Tasks
{
    public enum ProcessType
    {
        BackgroundOrUI,
        UI,
        Background
    }
}
