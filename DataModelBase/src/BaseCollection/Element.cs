/*
 * Event argument classes handed to ICollectionContainer callbacks: ChangedObject holds the
 * affected item, and ElementInserted also carries the displaced item and the insertion index.
 */
using System;

namespace DataModelBase.BaseCollection
{
    /// <summary>
    /// Summary description for Element.
    /// </summary>
    public class Element
    {
        public Object ChangedObject;

        public Element()
        {
        }
    }
    public class ElementInserted : Element
    {
        public Object OldElement;
        public int Index;
    }
    public class ElementRemoved : Element
    {
    }
    public class ElementAdded : Element
    {
    }
    public class ElementChanged : Element
    {
        public Object ParentObject;
    }

}
