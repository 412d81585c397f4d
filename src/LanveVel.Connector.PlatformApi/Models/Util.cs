/*
 * Builds change payloads for lists of child rows by comparing current rows with the originals by
 * ID. For each list, each method emits, in this order, DELETED markers for originals no longer
 * present, CREATED rows for current rows with no original, and UPDATED rows for every row present
 * in both, whether changed or not. Row numbers come from each row's position in the current list
 * and are sent as [null, value] pairs. Attributes of items and transactional rows pass through the
 * caller's Updatable, which fills each row's attribute dictionary.
 */
using System.Collections.Generic;
using System.Linq;

namespace LanveVel.Connector.PlatformApi.Models
{
    public class Util
    {
        /// <summary>
        /// For example, originals with IDs 1 and 2 and current rows 2 and 3 give DELETED 1, CREATED
        /// 3, UPDATED 2. Every current key must exist in originalValues or the indexer throws
        /// KeyNotFoundException; keys found only in originalValues are ignored.
        /// </summary>
        public static Dictionary<string, List<object>> getItemsDiff(Dictionary<string, List<EntityItemModel>> currentValues, Dictionary<string, List<EntityItemModel>> originalValues, Updatable entity)
        {
            var tmpValue = new Dictionary<string, List<object>>();
            foreach(var item in currentValues)
            {
                var tmpItemList = new List<object>();
                // Find deleted rows
                foreach(var i in originalValues[item.Key].Where(i => !item.Value.Any(iv => i.ID.Equals(iv.ID))))
                {
                    // A deleted row carries only its type and ID.
                    tmpItemList.Add(new{UpdateType = "DELETED", ID = i.ID});
                }
                // Find new rows
                foreach(var i in item.Value.Where(i => !originalValues[item.Key].Any(iv => i.ID.Equals(iv.ID))))
                {
                    var tmpItem = new Dictionary<string, object>();
                    tmpItem["UpdateType"] = "CREATED";
                    tmpItem["ID"] = i.ID;
                    tmpItem["Code"] = new object[]{null,i.Code};
                    tmpItem["Inactive"] = new object[]{null,i.Inactive};
                    // Item row numbers are 0-based, so the third row gets 2, unlike the 1-based
                    // numbers of the other two methods.
                    tmpItem["RowNumber"] = new object[]{null,item.Value.IndexOf(i)};
                    var tmpAttributes = new Dictionary<string, object>();
                    foreach(var att in i.Attributes)
                    {
                        // The old value is passed as null here and for updated items, so the
                        // original attribute values play no part.
                        entity.checkForPropertyValueUpdates(att.Key, null, att.Value, tmpAttributes);
                    }
                    tmpItem["Attributes"] = tmpAttributes;
                    tmpItemList.Add(tmpItem);
                }
                // Find Updated rows
                foreach(var i in originalValues[item.Key].Where(i => item.Value.Any(iv => i.ID.Equals(iv.ID))))
                {
                    // Values come from the current row with the same ID; if several share it, the
                    // first wins.
                    var copy = item.Value.First(iv => i.ID.Equals(iv.ID));
                    var tmpItem = new Dictionary<string, object>();
                    tmpItem["UpdateType"] = "UPDATED";
                    tmpItem["ID"] = i.ID;
                    tmpItem["Code"] = new object[]{null,copy.Code};
                    tmpItem["Inactive"] = new object[]{null,copy.Inactive};
                    tmpItem["RowNumber"] = new object[]{null,item.Value.IndexOf(copy)};
                    var tmpAttributes = new Dictionary<string, object>();
                    foreach(var att in copy.Attributes)
                    {
                        entity.checkForPropertyValueUpdates(att.Key, null, att.Value, tmpAttributes);
                    }
                    tmpItem["Attributes"] = tmpAttributes;
                    tmpItemList.Add(tmpItem);
                }
                // Save all rows
                tmpValue[item.Key] = tmpItemList;
            }
            return tmpValue;
        }

        /// <summary>
        /// Performs the same comparison for transactional rows, whose other fields come from each
        /// row's own GetUpdateObject.
        /// </summary>
        public static Dictionary<string, List<object>> getTransactionalEntitiesDiff<T>(Dictionary<string, List<T>> currentValues, Dictionary<string, List<T>> originalValues, Updatable entity)
            where T : TransactionalEntityModel
        {
            var tmpValue = new Dictionary<string, List<object>>();
            foreach(var item in currentValues)
            {
                var tmpItemList = new List<object>();
                // A key missing from originalValues is added to the caller's dictionary as an
                // empty list, so all of its rows come out CREATED.
                if(!originalValues.ContainsKey(item.Key))
                {
                    originalValues[item.Key]= new List<T>();
                }
                // Find deleted rows
                foreach(var i in originalValues[item.Key].Where(i => !item.Value.Any(iv => i.ID.Equals(iv.ID))))
                {
                    tmpItemList.Add(new{UpdateType = "DELETED", ID = i.ID});
                }
                // Find new rows
                foreach(var i in item.Value.Where(i => !originalValues[item.Key].Any(iv => i.ID.Equals(iv.ID))))
                {
                    // GetUpdateObject must return a Dictionary<string, object> or the cast throws
                    // InvalidCastException; new rows call it with no original, updated rows with
                    // the original row.
                    Dictionary<string,object> jsObject = (Dictionary <string,object>)i.GetUpdateObject();
                    jsObject["UpdateType"] = "CREATED";
                    jsObject["ID"] = i.ID;
                    // Row numbers here are 1-based: the first row gets 1.
                    jsObject["RowNumber"] = new object[]{null,item.Value.IndexOf(i) + 1};
                    var tmpAttributes = new Dictionary<string, object>();
                    foreach(var att in i.Attributes)
                    {
                        entity.checkForPropertyValueUpdates(att.Key, null, att.Value, tmpAttributes);
                    }
                    jsObject["Attributes"] = tmpAttributes;
                    tmpItemList.Add(jsObject);
                }
                // Find Updated rows
                foreach(var i in originalValues[item.Key].Where(i => item.Value.Any(iv => i.ID.Equals(iv.ID))))
                {
                    var copy = item.Value.First(iv => i.ID.Equals(iv.ID));
                    Dictionary<string,object> jsObject = (Dictionary <string,object>)copy.GetUpdateObject(i);
                    jsObject["ID"] = i.ID;
                    jsObject["UpdateType"] = "UPDATED";
                    jsObject["RowNumber"] = new object[]{null,item.Value.IndexOf(copy) + 1};
                    var tmpAttributes = new Dictionary<string, object>();
                    foreach(var att in copy.Attributes)
                    {
                        // The old value comes from the original row, or is null when the original
                        // lacked the attribute.
                        entity.checkForPropertyValueUpdates(att.Key, i.Attributes.ContainsKey(att.Key) ? i.Attributes[att.Key] : null, att.Value, tmpAttributes);
                    }
                    jsObject["Attributes"] = tmpAttributes;
                    tmpItemList.Add(jsObject);
                }
                // Save all rows
                tmpValue[item.Key] = tmpItemList;
            }
            return tmpValue;
        }

        /// <summary>
        /// Comments use "Type" rather than "UpdateType" and put the 1-based row number and the text
        /// inside Attributes; both lists must be non-null.
        /// </summary>
        public static object getCommentsDiff(List<CommentModel> currentValues, List<CommentModel> originalValues, InteractionModel interactionModel)
        {
          var tmpItemList = new List<object>();
          foreach(var i in originalValues.Where(i => !currentValues.Any(iv => i.ID.Equals(iv.ID))))
          {
              tmpItemList.Add(new{Type = "DELETED", ID = i.ID});
          }
          // Find new rows
          foreach(var i in currentValues.Where(i => !originalValues.Any(iv => i.ID.Equals(iv.ID))))
          {

            var jsObject = new Dictionary<string, object>();
            jsObject["Type"] = "CREATED";
            jsObject["ID"] = i.ID;
            jsObject["AssociatedEntityTypeCode"] = i.AssociatedEntityTypeCode;
            jsObject["Attributes"] = new{RowNumber = new object[]{null,currentValues.IndexOf(i) + 1},Text = new object[]{null,i.Text}};
            tmpItemList.Add(jsObject);
          }
          // Find Updated rows
          foreach(var i in originalValues.Where(i => currentValues.Any(iv => i.ID.Equals(iv.ID))))
          {
            // The ID is taken from the original and everything else from the current comment.
            var copy = currentValues.First(iv => i.ID.Equals(iv.ID));
            var jsObject = new Dictionary<string, object>();
            jsObject["Type"] = "UPDATED";
            jsObject["ID"] = i.ID;
            jsObject["AssociatedEntityTypeCode"] = copy.AssociatedEntityTypeCode;
            jsObject["Attributes"] = new{RowNumber = new object[]{null,currentValues.IndexOf(copy) + 1},Text = new object[]{null,copy.Text}};
            tmpItemList.Add(jsObject);
          }
          return tmpItemList;
        }
    }
}
