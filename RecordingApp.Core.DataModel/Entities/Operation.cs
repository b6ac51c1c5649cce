/*
 * A named dental operation that categories can list, with a public parameterless constructor.
 */
namespace RecordingApp.Core.DataModel.Entities
{
    /// <summary>
    /// Represents a dentist operation
    /// </summary>
    public class Operation : EntityBase<Operation>
    {
        public Operation() { }

        public virtual string Name { get; set; }
    }
}
