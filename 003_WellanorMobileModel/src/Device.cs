/*
 * Describes a client device for service requests. Identity rests only on DeviceId, and the
 * optional descriptive strings are left out of serialized output when they are null.
 */
using System.Runtime.Serialization;

namespace Wellanor.Mobile.Model
{
    [DataContract]
    public class Device
    {

        public Device()
        { }

        [DataMember]
        public string DeviceId { get; set; }

        /// <summary>
        /// With EmitDefaultValue false, a null string is omitted on the wire, and readers see null
        /// when the member is absent.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public string ApplicationName { get; set; }

        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public string ApplicationVersion { get; set; }

        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public string PackageId { get; set; }

        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public string OperatingSystem { get; set; }

        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public string Hardware { get; set; }

        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public string BarcodeDevice { get; set; }



        /// <summary>
        /// Two Devices are equal when their DeviceIds match under static object.Equals, so two null
        /// ids also compare equal. Any other object falls back to reference equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is Device)
            {
                var dev = obj as Device;

                return Equals(dev.DeviceId, this.DeviceId);
            }

            return base.Equals(obj);
        }

        /// <summary>
        /// Hashes by DeviceId so that devices with the same non-null id land in the same bucket.
        /// </summary>
        public override int GetHashCode()
        {
            if (DeviceId != null)
                return DeviceId.GetHashCode();

            return base.GetHashCode();
        }
    }
}
