namespace RecordingApp.Core.DataModel
{
	/// <summary>
	/// Available user roles
	/// </summary>
	public enum UserRole
	{
		/// <summary>
		/// Has permission to change administrative settings and recordings in organization
		/// </summary>
		Dentist = 'D',
		/// <summary>
		/// Has permission to change administrative settings in organization
		/// </summary>
		Admin = 'A',
		/// <summary>
		/// Has permission to view all recordings in organization
		/// </summary>
		Sales = 'S',
		/// <summary>
		/// Has permission to view only own recordings
		/// </summary>
		Patient = 'P'
	}
}
