/*
 * Sends a text command to NFC and asynchronously returns a text result.
 */
using System.Threading.Tasks;

namespace Wellanor.Mobile.UI.Utils
{
    public interface INFCManager
    {
        Task<string> CallNFC(string command);
    }
}
