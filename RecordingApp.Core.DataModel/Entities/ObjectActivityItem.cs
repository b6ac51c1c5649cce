/*
 * An activity entry tied to an object (by its ObjectId Guid) rather than to an account. It does
 * not derive from EntityBase, so it has only reference equality and the default hash. Contents is
 * opaque text that clients render, and CorrelationId groups entries so they can be matched to an
 * activity logged elsewhere.
 */
using System;

namespace RecordingApp.Core.DataModel.Entities
{
  public class ObjectActivityItem
  {
    public virtual Guid Id { get; set; }

    /// <summary>
    /// A Guid for identifying an object (recording, snapshot, image), the activity-service matches this with logged activity
    /// so it can tell us which activity id a newly added activity item should be added to
    /// </summary>
    public virtual Guid ObjectId { get; set; }

    /// <summary>
    /// A Guid for identifying an activity, the activity-service matches this with logged activity
    /// so it can tell us which activity id a newly added activity item should be added to
    /// </summary>
    public virtual Guid CorrelationId { get; set; }

    /// <summary>
    /// This an opaque string that we don't interpret in any way, the clients knows the format and can translate
    /// it to one or more activity-view item(s).
    /// </summary>
    public virtual string Contents { get; set; }

    /// <summary>
    /// The creator of the activity
    /// </summary>
    public virtual Account Creator { get; set; }

    /// <summary>
    /// The time it were created in UTC
    /// </summary>
    public virtual DateTime CreationTime { get; set; }
  }
}
