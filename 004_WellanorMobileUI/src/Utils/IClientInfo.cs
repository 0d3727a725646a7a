/*
 * Reports the device's connection type, flags for slow or missing connection, its id, its version
 * and its Device model.
 */
using Wellanor.Mobile.UI.Config;

namespace Wellanor.Mobile.UI.Utils
{
    public interface IClientInfo
    {
        InternetConnectionType GetInetConnection();

        bool NoInetConnection { get; }

        bool SlowInetConnection { get; }

        string DeviceId { get; }

        VersionInfo Version { get; }

        Model.Device GetDevice();
    }
}
