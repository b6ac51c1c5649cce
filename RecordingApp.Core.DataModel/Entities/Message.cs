/*
 * One entry in a case's thread, with its text, author, creation time and attachments.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RecordingApp.Core.DataModel.Entities
{
    public class Message : EntityBase<Message>
    {
        public virtual Case Parent { get; set; }
        public virtual string Text { get; set; }
        public virtual Account Creator { get; set; }
        public virtual DateTime CreationTime { get; set; }
        public virtual ICollection<MessageAttachment> Attachments { get; set; }

        public virtual DateTime LastModificationTime
        {
            get
            {
                // Attachments must be non-null. Each attachment reports only its own creation
                // time, so edits to a linked document or recording do not show here.
                DateTime lastModificationDate = Attachments.Any() ? Attachments.Max(c => c.LastModificationTime) : CreationTime;
                return lastModificationDate > CreationTime ? lastModificationDate : CreationTime;
            }
        }
    }
}
