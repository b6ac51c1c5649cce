namespace RecordingApp.Core.DataModel.Entities
{
    /// <summary>
    /// Determines the status of an account (whether email address has been confirmed)
    /// </summary>
    public enum AccountStatus
    {
        /// <summary>
        /// User has registered with e-mail, but e-mail address hasn't been confirmed yet
        /// </summary>
        Registered = 'R',
        /// <summary>
        /// User registration has been confirmed by e-mail
        /// </summary>
        Confirmed = 'A'
    }
}
