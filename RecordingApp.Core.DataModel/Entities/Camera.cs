/*
 * A manufactured camera identified by serial and board number, with its manufacturing date and a
 * list of comments.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace RecordingApp.Core.DataModel.Entities
{
    public class Camera : EntityBase<Camera>
    {
        /// <summary>
        /// A CameraSerial should be unique.
        /// </summary>
        public virtual string CameraSerial { get; set; }

        /// <summary>
        /// The motherboard serial. Corresponds to the board the FPGA code resides on.
        /// </summary>
        public virtual string BoardNumber { get; set; }

        public virtual DateTime ManufacturingDate { get; set; }
        public virtual ICollection<CameraComment> Comments { get; set; }

        public Camera()
        {
            // Comments starts empty, so comments can be added to a new camera without a null
            // check.
            Comments = new Collection<CameraComment>();
        }
    }
}
