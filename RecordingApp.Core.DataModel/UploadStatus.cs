namespace RecordingApp.Core.DataModel
{
	/// <summary>
	/// Upload status of a recording
	/// </summary>
	public enum UploadStatus
	{
		/// <summary>
		/// Recording hasn't been uploaded yet
		/// </summary>
		NotUploaded = 0,
		/// <summary>
		/// Recording has been uploaded by the own user
		/// </summary>
		Own = 1,
		/// <summary>
		/// Recording has been uploaded by another user
		/// </summary>
		OtherUser = 2,
		/// <summary>
		/// Uploader is unknown (recording does not exist locally)
		/// </summary>
		Unknown = 3
	}
}
