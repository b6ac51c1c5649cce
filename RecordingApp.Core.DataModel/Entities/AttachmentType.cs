namespace RecordingApp.Core.DataModel.Entities
{
	/// <summary>
	/// Types of message attachments
	/// </summary>
	public enum AttachmentType
	{
		/// <summary>
		/// Video image
		/// </summary>
		SnapShot = 'S',
		/// <summary>
		/// Image (jpg, png, ...)
		/// </summary>
		Image = 'I',
		/// <summary>
		/// Video clip
		/// </summary>
		File = 'F',
		/// <summary>
		/// Document (stored as a file)
		/// </summary>
		Document = File,
		/// <summary>
		/// A complete recording
		/// </summary>
		Recording = 'R',
        /// <summary>
        /// Deleted content
        /// </summary>
        DeletedContent = 'D',

        /// <summary>
        /// Feedback
        /// </summary>
        Feedback = 'Q'

    }
}
