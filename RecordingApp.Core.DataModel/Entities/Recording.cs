/*
 * Describes one recording session as an NHibernate entity, with every member virtual so the ORM
 * can proxy and lazy-load it. The top-level category is not stored; it is derived from the parents
 * of the subcategories. The capture device name falls back to a placeholder when unset. Status,
 * the job id and the locator URLs hold the upload and streaming state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RecordingApp.Core.DataModel.Entities
{
	/// <summary>
	/// Represents a recording session
	/// </summary>
	public class Recording: EntityBase<Recording>
	{
		/// <summary>
		/// Start with empty lists so snapshots and subcategories can be added to a new recording
		/// without null checks.
		/// </summary>
		public Recording() {
			Snapshots = new List<Snapshot>();
			Subcategories = new List<Category>();
		}

		/// <summary>
		/// Arbitrary string used to reference the recording session from outside the application
		/// </summary>
		public virtual string Title { get; set; }
		public virtual string FileName { get; set; }

		public virtual string PhysicalPath { get; set; }

		public virtual string PatientId { get; set; }

		public virtual ICollection<Category> Subcategories { get; set; }

		/// <summary>
		/// Returns null for a missing or empty list. Otherwise all subcategories must share one
		/// parent, because Single throws when two or more distinct parents remain: parents X and X
		/// give X, while X and Y throw.
		/// </summary>
		public virtual Category TopLevelCategory {
			get {
				if (Subcategories == null || !Subcategories.Any())
					return null;
				return Subcategories.Select(c => c.Parent).Distinct().Single();
			}
		}

		/// <summary>
		/// Time when recording was started
		/// </summary>
		public virtual DateTime CreationTime { get; set; }

		/// <summary>
		/// Time when recording was finished and uploaded to the server (UTC)
		/// </summary>
		public virtual DateTime? UploadFinished { get; set; }

		/// <summary>
		/// The account that created the recording
		/// </summary>
		public virtual Account Creator { get; set; }

		private string captureDeviceName;
		/// <summary>
		/// Friendly name of the device that created the recording
		/// </summary>
		public virtual string CaptureDeviceName {
			// Only the getter substitutes the placeholder; the field itself still holds null, so
			// null is what gets stored.
			get {
				return captureDeviceName ?? "(unknown)";
			}
			set {
				captureDeviceName = value;
			}
		}

		public virtual int PixelWidth {
			get;
			set;
		}

		public virtual int PixelHeight {
			get;
			set;
		}

		/// <summary>
		/// Date on which this recording was made
		/// </summary>
		public virtual DateTime RecordingDate { get; set; }

		/// <summary>
		/// Textual comments
		/// </summary>
		public virtual string Comment { get; set; }

		/// <summary>
		/// List of images taken during recording session
		/// </summary>
		public virtual ICollection<Snapshot> Snapshots { get; set; }

		/// <summary>
		/// Duration of recording
		/// </summary>
		public virtual TimeSpan Duration { get; set; }

		public virtual long FileSize { get; set; }

		public virtual RecordingStatus Status { get; set; }
		public enum RecordingStatus
		{
			ClientUploadInProgress = 1,
			ClientUploadCompleted = 2,
			SmoothStreamAvailable = 3
		}

		public virtual bool IsPublic { get; set; }

		public virtual bool IsDeleted { get; set; }

	    public virtual string MediaServicesJobId { get; set; }
		public virtual string SmoothStreamLocatorUrl { get; set; }
		public virtual string HLSLocatorUrl { get; set; }
		public virtual string MediaServicesAccessKey { get; set; }
	}
}
