/*
 * A named discussion case: a thread of messages among participant accounts, with flags for what
 * participants may add and whether anonymous access is allowed. Create builds an unsaved case
 * together with its first message. LastModificationTime finds the latest change by asking each
 * message, which in turn looks at its attachments.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RecordingApp.Core.DataModel.Entities
{
    public class Case : EntityBase<Case>
    {
        public virtual string Name { get; set; }
        public virtual string Password { get; set; }
        public virtual bool UserAddedAttachmentsAllowed { get; set; }
        public virtual bool UserAddedParticipantsAllowed { get; set; }
        public virtual DateTime CreationTime { get; set; }
        public virtual Account Creator { get; set; }
        public virtual ICollection<Account> Participants { get; set; }
        public virtual ICollection<Message> Messages { get; set; }
        public virtual bool AllowAnonymousAccess { get; set; }

        public virtual DateTime LastModificationTime
        {
            get
            {
                // Messages must be non-null. An empty collection falls back to CreationTime.
                DateTime lastModificationDate = Messages.Any() ? Messages.Max(c => c.LastModificationTime) : CreationTime;
                // Never earlier than the case's own CreationTime, even if a message carries an
                // older timestamp.
                return lastModificationDate > CreationTime ? lastModificationDate : CreationTime;
            }
        }

        /// <summary>
        /// Returns an unsaved case whose Id is still empty. Attachments by users are allowed,
        /// adding participants is not, and anonymous access and Password keep their defaults. The
        /// creator is not added to Participants.
        /// </summary>
        public static Case Create(string name, string message, Account creator)
        {
          var newCase = new Case
          {
            Name = name,
            UserAddedAttachmentsAllowed = true,
            UserAddedParticipantsAllowed = false,
            CreationTime = DateTime.UtcNow,
            Creator = creator,
            Messages = new List<Message>(),
            Participants = new List<Account>()
          };

            var firstMessage = new Message
            {
                Parent = newCase,
                Text = message,
                CreationTime = newCase.CreationTime,
                Creator = creator,
                Attachments = new List<MessageAttachment>()
            };

            // Both sides of the link are set: the message's Parent and the case's Messages list.
            newCase.Messages.Add(firstMessage);

            return newCase;
        }
    }
}
