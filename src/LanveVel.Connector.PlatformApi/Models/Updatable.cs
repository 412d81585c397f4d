using System.Collections.Generic;

namespace LanveVel.Connector.PlatformApi.Models
{
    /// <summary>
    /// Base for models that send only changed fields on update.
    /// </summary>
    public abstract class Updatable
    {
        internal abstract void SetInitialState();

        internal abstract object GetUpdateObject();

        /// <summary>
        /// Compare the original version with the updated version
        /// and generates an object with the updated properties only
        /// </summary>
        internal abstract object GetUpdateObject(object objToCompare);

        /// <summary>
        /// Equality is object.Equals, so boxed values compare by value. A change is written as a
        /// pair whose first slot is always null and whose second is the new value. For example,
        /// Name changed from "A" to "B" becomes Name: [null, "B"].
        /// </summary>
        internal void checkForPropertyValueUpdates(string name, object origValue, object currValue,
                                                    Dictionary<string, object> objToStoreData)
        {
            if (!object.Equals(origValue, currValue))
                objToStoreData[name] = new object[] { null, currValue };
        }
    }
}
