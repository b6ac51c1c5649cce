/*
 * Stores AccountStatus as one letter through CharEnumField, R registered and A confirmed, matching
 * the enum's own character values. Any other letter in the column throws on load.
 */
using System.Collections.Generic;
using RecordingApp.Core.DataModel.Entities;

namespace RecordingApp.Core.DataModel.CustomMapping
{
    public class AccountStatusMapper: CharEnumField<AccountStatus>
    {
        protected override IDictionary<char, AccountStatus> GetMapping()
        {
            return new Dictionary<char, AccountStatus>
                       {
                           {'R', AccountStatus.Registered},
                           {'A', AccountStatus.Confirmed}
                       };
        }
    }
}
