/*
 * Event arguments that carry three sets of raw bytes: general data, per-equipment data as a list,
 * and location data. The constructor stores the references as given, and all three remain settable
 * afterward.
 */
using System;
using System.Collections.Generic;

namespace Wellanor.Mobile.UI.SecLock
{
    public class SecLockEventArgs : EventArgs
    {
        public SecLockEventArgs(byte[] generalLockData, List<byte[]> equipmentLockData, byte[] locationLockData)
        {
            this.GeneralLockData = generalLockData;
            this.EqipmentLockData = equipmentLockData;
            this.LocationLockData = locationLockData;
        }

        public byte[] GeneralLockData { get; set; }

        public List<byte[]> EqipmentLockData { get; set; }

        public byte[] LocationLockData { get; set; }
    }
}
