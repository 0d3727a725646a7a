namespace Wellanor.Mobile.UI.Locations
{
    /// <summary>
    /// Specifies a location provider which provides the current geographical position of the device.
    /// </summary>
    public interface ILocationProvider
    {
        /// <summary>
        /// Gets the current location of the device.
        /// </summary>

        Location Position
        {
            get;
        }
        /// <summary>
        /// Movement distance used to decide when a new position counts.
        /// </summary>
        int MovementThreshold
        {
            get;
            set;
        }
    }
}
