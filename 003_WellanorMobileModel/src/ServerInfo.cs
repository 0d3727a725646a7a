/*
 * Describes a service server and what it is used for, plus a local flag marking values loaded from
 * cache.
 */
using System;
using System.Runtime.Serialization;

namespace Wellanor.Mobile.Model
{
    [DataContract]
    public class ServerInfo
    {
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public ServerPurpose Purpose { get; set; }
        [DataMember]
        public string ServiceUrl { get; set; }
        [DataMember]
        public string Version { get; set; }
        [DataMember]
        public string AppVersion { get; set; }
        /// <summary>
        /// Never serialized, so it reads false after deserialization until the client sets it.
        /// </summary>
        [IgnoreDataMember]
        public bool FromCache { get; set; }

        public ServerInfo()
        { }
    }

    /// <summary>
    /// Unknown is 0, so an unset Purpose reads as Unknown.
    /// </summary>
    public enum ServerPurpose
    {
        Unknown = 0,
        Development = 1,
        Test = 2,
        Productive = 3
    }
}
