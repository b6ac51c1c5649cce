/*
 * A stored user file with a name, MIME type, owner, comment and the message attachments that
 * reference it. IsDeleted marks a document the user removed that is still referenced, so the row
 * stays. IsImageFile decides whether the file is an image, first from the content type and then
 * from the file-name ending.
 */
using System;
using System.Collections.Generic;

namespace RecordingApp.Core.DataModel.Entities
{
    public class Document : EntityBase<Document>
    {
        /// <summary>
        /// The name of the document
        /// </summary>
        public virtual string Name { get; set; }

        /// <summary>
        /// The mime content type in the format of "image/jpeg", "video/mp4" or "application/msword"
        /// </summary>
        public virtual string ContentType { get; set; }
    
        /// <summary>
        /// The account the file belongs to
        /// </summary>
        public virtual Account Owner { get; set; }

        /// <summary>
        /// The time the document was created
        /// </summary>
        public virtual DateTime CreatedDate { get; set; }

        /// <summary>
        /// List of attachments that have this document as an attachment (to trigger re-index)
        /// </summary>
        public virtual ICollection<MessageAttachment> Attachments { get; set; }

        /// <summary>
        /// Additional comment that user can add to the file
        /// </summary>
        public virtual string Comment { get; set; }

        /// <summary>
        /// sets to True when user has deleted the document, but it is still referenced by
        /// another entity.
        /// </summary>
        public virtual bool IsDeleted { get; set; }

        public virtual bool IsImageFile()
        {
            // A null or empty name gives false before the content type is examined, even for an
            // image MIME type.
            if (string.IsNullOrEmpty(Name))
                return false;

            // A case-insensitive prefix check, so "image/png" and "Image/JPEG" both match.
            if (ContentType?.StartsWith("image", StringComparison.InvariantCultureIgnoreCase) == true)
                return true;

            // The fallback compares only the trailing letters, case-insensitively, so "scan.JPEG"
            // is accepted even with a generic content type.
            return
                Name.EndsWith("jpg", StringComparison.InvariantCultureIgnoreCase) ||
                Name.EndsWith("jpeg", StringComparison.InvariantCultureIgnoreCase) ||
                Name.EndsWith("png", StringComparison.InvariantCultureIgnoreCase) ||
                Name.EndsWith("gif", StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
