/*
 * A note on one camera, with its text and creation time. CreatorId is a raw Guid rather than an
 * Account reference, so the creator is not loaded with the comment.
 */
using System;

namespace RecordingApp.Core.DataModel.Entities
{
    public class CameraComment : EntityBase<CameraComment>
    {
        /// <summary>
        /// The camera the comment belongs to.
        /// </summary>
        public virtual Camera Camera { get; set; }

        /// <summary>
        /// The text of the comment.
        /// </summary>
        public virtual string Text { get; set; }

        /// <summary>
        /// UserId of the creator.
        /// </summary>
        public virtual Guid CreatorId { get; set; }

        /// <summary>
        /// The date and time that the comment was created.
        /// </summary>
        public virtual DateTime CreationTime { get; set; }
    }
}
