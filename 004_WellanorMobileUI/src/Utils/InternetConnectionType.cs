namespace Wellanor.Mobile.UI.Utils
{
    public enum InternetConnectionType
    {
        /// <summary>
        /// Values grow with connection speed, None being 0.
        /// </summary>
        None = 0,

        /// <remarks>
        /// Limited.
        /// </remarks>
        SlowWWAN = 1,

        /// <remarks>
        /// 3G / 4G like UMTS, LTE, etc.
        /// </remarks>
        FastWWAN = 2,

        /// <remarks>
        /// WIFI / LAN connected etc.
        /// </remarks>
        WLAN = 3,

        /// <remarks>
        /// Connected to Ethernet
        /// </remarks>
        Ethernet = 4,
    }
}
