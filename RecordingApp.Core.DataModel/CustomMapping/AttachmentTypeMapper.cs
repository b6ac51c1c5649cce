/*
 * Maps AttachmentType to single-letter database codes through CharEnumField. The letters match the
 * enum's own character values, so Feedback is stored as 'Q'. A letter missing from this table can
 * be neither read nor written.
 */
using System.Collections.Generic;
using RecordingApp.Core.DataModel.Entities;

namespace RecordingApp.Core.DataModel.CustomMapping
{
    public class AttachmentTypeMapper : CharEnumField<AttachmentType>
    {
        protected override IDictionary<char, AttachmentType> GetMapping()
        {
            return new Dictionary<char, AttachmentType>
                       {
                           {'S', AttachmentType.SnapShot},
                           {'I', AttachmentType.Image},
                           {'F', AttachmentType.File},
                           {'R', AttachmentType.Recording},
                           {'D', AttachmentType.DeletedContent},
                           {'Q', AttachmentType.Feedback}
                       };
        }
    }
}
