/*
 * A tree of categories: each has an optional parent, a sort order, subcategories and operations.
 * The constructor creates empty child lists.
 */
using System.Collections.Generic;
using System.Linq;

namespace RecordingApp.Core.DataModel.Entities
{
    public class Category : EntityBase<Category>
    {
        public Category()
        {
            Operations = new List<Operation>();
            Subcategories = new List<Category>();
        }

        public virtual Category Parent { get; set; }

        public virtual string Name { get; set; }

        public virtual int SortOrder { get; set; }

        public virtual ICollection<Category> Subcategories { get; set; }

        public virtual ICollection<Operation> Operations { get; set; }

        public virtual bool IsSelectableTopLevelCategory
        {
            get
            {
                // True only for a root with exactly one subcategory of the same name, such as root
                // "X" over a single "X". The count check runs first, so Single cannot throw.
                return Parent == null
                    && Subcategories.Count == 1
                    && Name == Subcategories.Single().Name;
            }
        }
    }
}
