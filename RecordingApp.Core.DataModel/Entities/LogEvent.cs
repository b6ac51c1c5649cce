/*
 * One audit record: the message, source IP, UTC time, acting account, and the affected object
 * given as a nullable Guid plus a type code. The operation kind is free text rather than an enum.
 * ObjectId is null when no single object was involved.
 */
using System;

namespace RecordingApp.Core.DataModel.Entities
{
    public class LogEvent : EntityBase<LogEvent>
    {
        /// <summary>
        /// Log message
        /// </summary>
        public virtual string Message { get; set; }

        /// <summary>
        /// The ip address of the users who executed this operation
        /// </summary>
        public virtual string SourceIp { get; set; }
        
        /// <summary>
        /// The creation time in UTC
        /// </summary>
        public virtual DateTime CreationTime { get; set; }

        /// <summary>
        /// The user who performed the operation
        /// </summary>
        public virtual Account Creator { get; set; }

        /// <summary>
        /// The ID of the object that was affected by the operation
        /// </summary>
        public virtual Guid? ObjectId { get; set; }

        /// <summary>
        /// The code identifying the type of the object that was affected by the operation
        /// </summary>
        public virtual string ObjectType { get; set; }

        /// <summary>
        /// Describes the type of operation as read/write/manage/admin
        /// </summary>
        public virtual string Operation { get; set; }
    }
}
