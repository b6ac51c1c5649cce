/*
 * Root of the category XML: <CategoryHierarchy><TopLevelCategories><TopLevelCategory> with Id,
 * Name, <AvailableOperations><Operation> and <Subcategories><Category>, each of those with Id and
 * Name.
 */
using System.Collections.Generic;

namespace RecordingApp.Core.Repository.Filesystem.Serialization
{
	public class CategoryHierarchy
	{
		public List<TopLevelCategory> TopLevelCategories { get; set; } = new List<TopLevelCategory>();
	}
}
