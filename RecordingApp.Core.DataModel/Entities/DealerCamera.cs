/*
 * A camera serial listed on a dealer's account page, with a note, the creating account and a UTC
 * creation time. The serial is a plain string and is not linked to a Camera entity.
 */
using System;

namespace RecordingApp.Core.DataModel.Entities
{
    public class DealerCamera : EntityBase<DealerCamera>
    {
        /// <summary>
        /// Camera to manage in the Dealer's Account page
        /// </summary>
        public virtual string CameraSerial { get; set; }

        /// <summary>
        /// A note
        /// </summary>
        public virtual string Note { get; set; }

        /// <summary>
        /// The user that created the entry for the dealer
        /// </summary>
        public virtual Account Creator { get; set; }

        /// <summary>
        /// The creation time in UTC
        /// </summary>
        public virtual DateTime CreationTime { get; set; }
    }
}
