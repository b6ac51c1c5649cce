/*
 * A top-level category of the category XML with its operations and subcategories.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace RecordingApp.Core.Repository.Filesystem.Serialization
{
	public class TopLevelCategory : NamedReference
	{
		[XmlArrayItem("Operation")]
		public List<NamedReference> AvailableOperations { get; set; } = new List<NamedReference>();

		[XmlArrayItem("Category")]
		public List<NamedReference> Subcategories { get; set; } = new List<NamedReference>();
	}
}
