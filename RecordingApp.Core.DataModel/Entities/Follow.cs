/*
 * Records one account following another at a UTC time. Direction matters: Follower is the account
 * that follows, and Followee is the account being followed.
 */
using System;

namespace RecordingApp.Core.DataModel.Entities
{
    public class Follow : EntityBase<Follow>
    {
        /// <summary>
        /// The user that has clicked on the "Follow" link
        /// </summary>
        public virtual Account Follower { get; set; }

        /// <summary>
        /// The user that is being followed
        /// </summary>
        public virtual Account Followee { get; set; }

        /// <summary>
        /// The creation time of the follow relationship in UTC
        /// </summary>
        public virtual DateTime CreationTime { get; set; }
    }
}
