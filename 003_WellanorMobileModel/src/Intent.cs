/*
 * Defines the commands an intent can carry and LargeIntent, a flat bag of settings passed along
 * with one command. LargeIntent has no data contract attributes, so it is not part of the service
 * contract types.
 */
using System;

namespace Wellanor.Mobile.Model
{
    public enum Command
    {
        /// <summary>
        /// None is -1, which keeps it outside the 0–14 range that the real commands use.
        /// </summary>
        None = -1,
        Register = 0,
        Submit = 1,
        CorrectSubmission = 2,
        Pickup = 3,
        CorrectPickup = 4,
        Unregister = 5,
        UnregisterSLId = 6,
        Identify = 7,
        SetState = 8,
        Demo = 9,
        PrepareShipment = 10,
        ReadyForShipping = 11,
        /// <summary>
        /// Still accepted, but any use produces a compiler warning that points to
        /// ContainerReturned.
        /// </summary>
        [Obsolete("This value will be removed in future. Use Command.ContainerReturned instead.")]
        ReturnShipment = 12,
        ContainerReturned = 13,
        ForceRefreshLicense = 14
    }

    /// <summary>
    /// Plain settable properties with no validation. Unset strings stay null, and Command defaults
    /// to Register (0), not None.
    /// </summary>
    public class LargeIntent
    {
        public Command Command { get; set; }

        public string AppMode { get; set; }
        public string SiteNo { get; set; }
        public string EmployeeNo { get; set; }
        public bool WriteAllowed { get; set; }
        public string GeneralLockData { get; set; }
        public string Language { get; set; }
        public string AppTitle { get; set; }
        public string Color { get; set; }
        public string TextColor { get; set; }
        public string ButtonsColor { get; set; }
        public string ClientName { get; set; }
        public string EquipmentLockData { get; set; }
        public string LocationLockData { get; set; }
        public string TransactionId { get; set; }
        public bool ForcePickup { get; set; }
        /// <summary>
        /// Unsigned, so negative ids cannot be represented.
        /// </summary>
        public uint SlId { get; set; }
        public int State { get; set; }
    }
}
