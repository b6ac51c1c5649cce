/*
 * Upload state of a recording as the client shows it. The portfolio marks items Done and
 * publishing marks them Finished; both mean the recording is on the server.
 */
namespace RecordingApp.Core
{
	public enum UploadStatus
	{
		None,
		Uploaded,
		Done = Uploaded,
		Finished = Uploaded
	}
}
