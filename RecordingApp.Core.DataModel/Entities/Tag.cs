/*
 * A named tag entity; publications hold collections of these.
 */
namespace RecordingApp.Core.DataModel.Entities
{
	public class Tag: EntityBase<Tag>
	{
		public Tag() {}
		
		public virtual string Name { get;  set; }
	}
}
