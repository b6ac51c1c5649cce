/*
 * A password reset request for one account, valid until the stored time.
 */
using System;

namespace RecordingApp.Core.DataModel.Entities
{
  public class NewPasswordRequest : EntityBase<NewPasswordRequest>
  {
    /// <summary>
    /// The user that is reseting their password
    /// </summary>
    public virtual Account User { get; set; }
   
    /// <summary>
    /// The date to which the request is valid until
    /// </summary>
    public virtual DateTime ValidUntil { get; set; }
  }
}
