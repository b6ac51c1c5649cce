/*
 * Stores UserRole as one letter through CharEnumField, using the same letters as the enum's
 * character values: A admin, S sales, D dentist, P patient.
 */
using System.Collections.Generic;
using RecordingApp.Core.DataModel.Entities;

namespace RecordingApp.Core.DataModel.CustomMapping
{
    public class UserRoleMapper: CharEnumField<UserRole>
    {
        protected override IDictionary<char, UserRole> GetMapping()
        {
            return new Dictionary<char, UserRole>()
                       {
                           {'A', UserRole.Admin},
                           {'S', UserRole.Sales},
                           {'D', UserRole.Dentist},
                           {'P', UserRole.Patient}
                       };
        }
    }
}
