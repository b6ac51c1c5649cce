/*
 * A queued conversion of one recording. RecordingQuery orders these jobs by Status, RunTime
 * against a four-minute threshold, HighPriority, and the recording's creation time. The start and
 * finish times stay null until they are set.
 */
using System;

namespace RecordingApp.Core.DataModel.Entities
{
    public class BatchConversionJob : EntityBase<BatchConversionJob>
    {
        public virtual Recording Recording { get; set; }
        public virtual BatchJobStatus Status { get; set; }
        public virtual Guid? BatchId { get; set; }
        public virtual bool HighPriority { get; set; }
        public virtual TimeSpan RunTime { get; set; }
        public virtual DateTime CreationTime { get; set; }
        public virtual DateTime? JobStarted { get; set; }
        public virtual DateTime? JobFinished { get; set; }
    }
}
