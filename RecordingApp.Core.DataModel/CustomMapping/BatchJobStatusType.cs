/*
 * Stores BatchJobStatus as one letter through CharEnumField. The enum values are 0 to 3, so the
 * stored letter comes only from this table and not from the number: Error is stored as 'E'.
 */
using System.Collections.Generic;
using RecordingApp.Core.DataModel.Entities;

namespace RecordingApp.Core.DataModel.CustomMapping
{
    public class BatchJobStatusType : CharEnumField<BatchJobStatus>
    {
        protected override IDictionary<char, BatchJobStatus> GetMapping()
        {
            return new Dictionary<char, BatchJobStatus>
                       {
                           {'Q', BatchJobStatus.Queued},
                           {'P', BatchJobStatus.Processing},
                           {'E', BatchJobStatus.Error},
                           {'F', BatchJobStatus.Finished}
                       };
        }
    }
}
