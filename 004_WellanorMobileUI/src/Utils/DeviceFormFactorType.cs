namespace Wellanor.Mobile.UI.Utils
{
    /// <summary>
    /// IoT: https://docs.microsoft.com/en-us/windows/iot-core/index -> only windows related?
    /// SurfaceHub: https://blogs.windows.com/buildingapps/2017/01/25/calling-test-device-family-api/#fY8I2FdN42KL8BW3.97 -> only windows
    /// </summary>
    public enum DeviceFormFactorType
    {
        /// <summary>
        /// Device form factors; IoT and SurfaceHub apply to Windows devices.
        /// </summary>
        Phone,
        Desktop,
        Tablet,
        IoT,
        SurfaceHub,
        Other,
    }
}
