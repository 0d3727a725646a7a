/*
 * Tells a device where to fetch an update and whether to reinstall. Identity is keyed by DeviceId
 * alone.
 */
using System.Runtime.Serialization;

namespace Wellanor.Mobile.Model
{
    [DataContract]
    public class DeviceUpdate
    {
        public DeviceUpdate()
        { }

        [DataMember]
        public string DeviceId { get; set; }

        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public string Url { get; set; }

        /// <summary>
        /// False is the default value, so it is never written, and a missing member reads back as
        /// false.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public bool Reinstall { get; set; }


        /// <summary>
        /// Equal whenever the DeviceIds match, regardless of Url or Reinstall.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is DeviceUpdate)
            {
                var dev = obj as DeviceUpdate;

                return Equals(dev.DeviceId, this.DeviceId);
            }

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            if (DeviceId != null)
                return DeviceId.GetHashCode();

            return base.GetHashCode();
        }
    }
}
