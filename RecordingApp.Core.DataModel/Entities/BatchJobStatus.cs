/*
 * Numeric job states, which BatchJobStatusType stores as letters rather than numbers.
 */
namespace RecordingApp.Core.DataModel.Entities
{
	/// <summary>
	/// Status of a batch job
	/// </summary>
	public enum BatchJobStatus
	{
		Queued = 0,
		Processing = 1,
		Finished = 2,
		Error = 3
	}
}
