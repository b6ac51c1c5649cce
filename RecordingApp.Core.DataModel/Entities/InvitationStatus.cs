namespace RecordingApp.Core.DataModel.Entities
{
	/// <summary>
	/// Current status of an invitation
	/// </summary>
	public enum InvitationStatus
	{
		/// <summary>
		/// Invitation has not been used yet
		/// </summary>
		Open = 0,
		/// <summary>
		/// Invitation was used manually by the user
		/// </summary>
		Used = 1,
		/// <summary>
		/// Invitation was canceled
		/// </summary>
		Canceled = 2,
		/// <summary>
		/// Invitation has been used, because the user registered with the email address
		/// </summary>
		AutomaticallyUsed = 3
	}
}
