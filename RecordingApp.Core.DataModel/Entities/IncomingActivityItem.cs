/*
 * An activity entry directed at a target account. It carries opaque Contents for clients to
 * render, plus the creator and UTC creation time. CorrelationId groups related entries so they can
 * be matched to an activity logged elsewhere. Unlike ObjectActivityItem, it points at an Account
 * rather than an object Id.
 */
using System;

namespace RecordingApp.Core.DataModel.Entities
{
  public class IncomingActivityItem : EntityBase<IncomingActivityItem>
  {
    /// <summary>
    /// A Guid for identifying an activity, the activity-service matches this with logged activity
    /// so it can tell us which activity id a newly added activity item should be added to
    /// </summary>
    public virtual Guid CorrelationId { get; set; }

    /// <summary>
    /// The target account the activity refers to
    /// </summary>
    public virtual Account Target { get; set; }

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
