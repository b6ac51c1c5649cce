/*
 * Maps InvitationStatus to one-letter database codes through CharEnumField: O open, U used, C
 * canceled, A automatically used. A value without an entry throws KeyNotFoundException when read
 * or written.
 */
using System.Collections.Generic;
using RecordingApp.Core.DataModel.Entities;

namespace RecordingApp.Core.DataModel.CustomMapping
{
    public class InvitationStatusType : CharEnumField<InvitationStatus>
    {
        protected override IDictionary<char, InvitationStatus> GetMapping()
        {
            return new Dictionary<char, InvitationStatus>
                       {
                           {'O', InvitationStatus.Open},
                           {'U', InvitationStatus.Used},
                           {'C', InvitationStatus.Canceled},
                           {'A', InvitationStatus.AutomaticallyUsed},
                           
                       };
        }
    }
}
