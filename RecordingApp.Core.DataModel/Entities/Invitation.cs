/*
 * An invitation from an account to an email address, optionally tied to a case. It tracks who
 * claimed it and when, along with its status.
 */
using System;

namespace RecordingApp.Core.DataModel.Entities
{
    public class Invitation : EntityBase<Invitation>
    {
        ///Snapshot of the account at the time of invitation
        /// since changes in account may occur later.
        /// Used to keep track of sender name, ... at the scene
        /// no need for caching at all
        public virtual Account Sender { get; set; }
        /// <summary>
        /// The receiver is stored only as an email address, not as an Account.
        /// </summary>
        public virtual string ReceiverEmail { get; set; }
        public virtual DateTime SentDate { get; set; }

        ///Can be anonymous case or one defined by the Sender
        public virtual Case Case { get; set; }

        // if non-null the invitation has been claimed
        public virtual Account ClaimerAccount { get; set; }
        // if ClaimerAccount is non-null this is the date is was - or will be - claimed 
        public virtual DateTime? ClaimDate { get; set; }

        public virtual InvitationStatus Status { get; set; }
    }
}
