/*
 * One sign-in event: the account, UTC time and remote address, the client and OS version as
 * free-form strings, and the camera serial as a plain string that is not linked to Camera.
 */
using System;

namespace RecordingApp.Core.DataModel.Entities
{
    public class Logon : EntityBase<Logon>
    {
        /// <summary>
        /// The account that just logged on
        /// </summary>
        public virtual Account Creator { get; set; }

        /// <summary>
        /// The logon date of the event in UTC
        /// </summary>
        public virtual DateTime CreationTime { get; set; }

        /// <summary>
        /// The request remote_address
        /// </summary>
        public virtual string Source { get; set; }

        /// <summary>
        /// Client version (e.g. 1.8.3)
        /// </summary>
        public virtual string ClientVersion { get; set; }

        /// <summary>
        /// Client os version (e.g. Windows 7)
        /// </summary>
        public virtual string OSVersion { get; set; }

        /// <summary>
        /// Camera of logged on user (null if patient)
        /// </summary>
        public virtual string CameraSerial { get; set; }
    }
}
