/*
 * Links a dentist account to a patient account. It derives from the non-generic EntityBase, so
 * equality stays by reference.
 */
using System;

namespace RecordingApp.Core.DataModel.Entities
{
    public class DentistPatientRelationship : EntityBase
    {
        public virtual Account Dentist { get; set; }
        public virtual Account Patient { get; set; }
        public virtual DateTime Creationtime { get; set; }
    }
}
