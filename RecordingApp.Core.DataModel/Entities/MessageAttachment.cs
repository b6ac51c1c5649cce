/*
 * An item attached to a message: a title, image and link URLs, an AttachmentType, and references
 * to the snapshot, document, recording or feedback it points at. Its modification time is simply
 * its creation time. IsImage decides whether it is an image from its Type first and its document
 * second.
 */
using System;

namespace RecordingApp.Core.DataModel.Entities
{
    public class MessageAttachment : EntityBase<MessageAttachment>
    {
        public virtual string Title { get; set; }
        public virtual string ImageUrl { get; set; }
        public virtual string LinkUrl { get; set; }
        public virtual DateTime CreationTime { get; set; }
        public virtual Account Creator { get; set; }
        public virtual Message Message { get; set; }
        public virtual AttachmentType Type { get; set; }
    
        /// <summary>
        /// Reference to the Snaphot object this attachment links to, if it is a image.
        /// </summary>
        public virtual Snapshot Snapshot { get; set; }

        public virtual Document Document { get; set; }

        /// <summary>
        /// Reference to the Recording object that this child item links to, if it is a video recording.
        /// </summary>
        public virtual Recording Recording { get; set; }

        /// <summary>
        /// Reference to the Feedback object that this child item links to, if it is a feedback questionnaire.
        /// </summary>
        public virtual Feedback Feedback { get; set; }

        public virtual DateTime LastModificationTime { get { return CreationTime; } }

        public static char GetFileTypeAbbreviation(string contentType)
        {
            // An ordinal, case-sensitive substring test, so "image/png" gives 'I' and "Image/PNG"
            // gives 'F'.
            return contentType.Contains("image") ? 'I' : 'F';
        }

        public virtual bool IsImage()
        {
            if (Type == AttachmentType.Image)
                return true;

            // Falls back to the linked document; with no document the result is false.
            return this.Document?.IsImageFile() ?? false;
        }
    }
}
