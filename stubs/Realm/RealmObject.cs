// Stands in for the Realm database: the base class of stored objects and the primary key mark.
using System;

namespace Realms
{
    public class RealmObject
    {
        /// <summary>
        /// The store that holds this object once it is added; null while it is unmanaged.
        /// </summary>
        internal RealmStore Store;
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class PrimaryKeyAttribute : Attribute
    {
    }
}
