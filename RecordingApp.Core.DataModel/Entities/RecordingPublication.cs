/*
 * Describes a published recording as an NHibernate entity that points at its Recording. It adds a
 * title, description, tags, likes and an anonymous-access flag, and all members are virtual for
 * proxying.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace RecordingApp.Core.DataModel.Entities
{
	public class RecordingPublication : EntityBase<RecordingPublication>
	{
		/// <summary>
		/// LikedBy is a set, so an account counts at most once by the set's equality. Tags is a
		/// plain collection and accepts duplicates.
		/// </summary>
		public RecordingPublication () {
			Tags = new Collection<Tag> ();
			LikedBy = new HashSet<Account> ();
		}

		public virtual bool AllowAnonymous { get; set; }

		/// <summary>
		/// Title of the published recording
		/// </summary>
		public virtual string Title { get; set; }

		/// <summary>
		/// Description
		/// </summary>
		public virtual string Description { get; set; }

		/// <summary>
		/// The recording that is connected with this publication
		/// </summary>
		public virtual Recording Recording { get; set; }

		/// <summary>
		/// Tags that describe this recording
		/// </summary>
		public virtual ICollection<Tag> Tags { get; set; }

		/// <summary>
		/// All users that are currently liking this publication
		/// </summary>
		public virtual ISet<Account> LikedBy { get; set; }

		/// <summary>
		/// Time when publication was created
		/// </summary>
		public virtual DateTime CreationTime { get; set; }

		/// <summary>
		/// Account that created this publication
		/// </summary>
		public virtual Account Creator { get; set; }
	}
}
