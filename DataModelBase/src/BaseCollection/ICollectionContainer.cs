/*
 * These are the callbacks a ReadOnlyBaseCollection makes to its owner on each change, tagged with
 * the property name it was built with; Cleared receives null arguments.
 */
namespace DataModelBase.BaseCollection
{
    /// <summary>
    /// Summary description for subAllCollection.
    /// </summary>
    public interface ICollectionContainer
    {
        void Added(string propertyName, ElementAdded args);
        void Inserted(string propertyName, ElementInserted args);
        void Cleared(string propertyName, ElementRemoved args);
        void Removed(string propertyName, ElementRemoved args);
    }
}
