/*
 * Records one profile picture of an account and when it was created.
 */
using System;

namespace RecordingApp.Core.DataModel.Entities
{
  public class ProfileImage : EntityBase<ProfileImage>
  {
    public virtual Account Account { get; set; }

    public virtual DateTime Created { get; set; }
  }
}
