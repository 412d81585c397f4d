/*
 * Base for models that produce update payloads; Util uses its change check.
 */
using System.Collections.Generic;

namespace LanveVel.Scripting.PlatformApi.Models
{
    public abstract class Updatable
    {
        internal abstract void SetInitialState();
        internal abstract object GetUpdateObject(bool approveFields = false);
        internal abstract object GetUpdateObject(object objToCompare);

        /// <summary>
        /// Stores [null, current] under name only when object.Equals finds the values different;
        /// the original value is not kept in the pair.
        /// </summary>
        internal void checkForPropertyValueUpdates(string name, object origValue, object currValue, Dictionary<string, object> objToStoreData)
        {
            if (!object.Equals(origValue, currValue))
            {
                objToStoreData[name] = new object[]{null,currValue};
            }
        }
    }
}
