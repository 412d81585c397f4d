/*
 * Checks the dictionaries that EntityModel and InteractionModel build for create and update calls,
 * in both model namespaces. Each update test records a snapshot with SetInitialState, changes the
 * model and inspects the payload. Changed fields appear as two-element arrays ending in the new
 * value, and unchanged fields are left out. Item, event, commitment and comment lists are compared
 * with the snapshot and turned into rows tagged DELETED, CREATED or UPDATED. Values are compared
 * through their JSON text.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Xunit;
using C = LanveVel.Connector.PlatformApi.Models;
using S = LanveVel.Scripting.PlatformApi.Models;

namespace LanveVel.Tests
{
    // The update and create payloads that the models build, and Util's diffs behind them.
    public class ModelPayloadTests
    {
        /// <summary>
        /// Serializing lets arrays and dictionaries be compared as text, e.g. a changed Name
        /// becomes [null,"New"].
        /// </summary>
        static string Json(object o) => JsonConvert.SerializeObject(o);

        [Fact]
        public void EntityUpdateSendsOnlyChangedFieldsAndNewAttributes()
        {
            var e = new C.EntityModel { ID = 7, Code = "A", Name = "Old", MisEntityKind = C.EntityKind.Resource, EntityTypeCode = "T" };
            e.Attributes["Kept"] = 1L;
            // The snapshot comes after Kept is set, so Kept counts as unchanged and only Added
            // appears under Attributes.
            e.SetInitialState();
            e.Name = "New";
            e.Attributes["Added"] = "x";
            var payload = (Dictionary<string, object>)e.GetUpdateObject();
            // MisEntityKind is sent as its enum name even though it did not change, while the
            // unchanged Code is left out.
            Assert.Equal("Resource", payload["MisEntityKind"]);
            Assert.Equal("[null,\"New\"]", Json(payload["Name"]));
            Assert.False(payload.ContainsKey("Code"));
            Assert.Equal("{\"Added\":[null,\"x\"]}", Json(payload["Attributes"]));
        }

        [Fact]
        public void ItemDiffListsDeletedCreatedAndUpdatedRows()
        {
            var e = new C.EntityModel();
            e.Items["Lines"] = new List<C.EntityItemModel> { new C.EntityItemModel { ID = 1, Code = "one" }, new C.EntityItemModel { ID = 2, Code = "two" } };
            e.SetInitialState();
            // Removing ID 1 and adding ID 3 gives three rows: the deleted one first, then the
            // created one, then the kept ID 2 as UPDATED.
            e.Items["Lines"].RemoveAt(0);
            e.Items["Lines"].Add(new C.EntityItemModel { ID = 3, Code = "three" });
            var rows = ((Dictionary<string, List<object>>)((Dictionary<string, object>)e.GetUpdateObject())["Items"])["Lines"];
            Assert.Equal(new[] { "DELETED", "CREATED", "UPDATED" }, rows.Select(r => (string)Newtonsoft.Json.Linq.JObject.FromObject(r)["UpdateType"]));
            // The created row for "three", second in the list, carries RowNumber [null,1].
            Assert.Equal("[null,1]", Json(((Dictionary<string, object>)rows[1])["RowNumber"]));
        }

        [Fact]
        public void InteractionCreateNumbersRowsFromOneAndTypesThemByKey()
        {
            var i = new C.InteractionModel { ProcessTypeCode = "P", InteractionTypeCode = "I" };
            i.Events["Sale"] = new List<C.EventModel> { new C.EventModel(), new C.EventModel() };
            // Each row is stamped with its dictionary key as EntityType and numbered from one, so
            // the second of two events gets RowNumber 2.
            var events = (List<object>)((Dictionary<string, object>)((Dictionary<string, object>)i.GetCreateObject())["Events"])["Sale"];
            Assert.Equal(2, ((Dictionary<string, object>)events[1])["RowNumber"]);
            Assert.Equal("Sale", ((Dictionary<string, object>)events[0])["EntityType"]);
        }

        [Fact]
        public void InteractionUpdateDiffsEventsCommitmentsAndComments()
        {
            var i = new C.InteractionModel { ID = 4 };
            i.Attributes["Total"] = 1.0;
            i.Events["Sale"] = new List<C.EventModel> { new C.EventModel { ID = 1, Amount = 5 } };
            i.Commitments["Due"] = new List<C.CommitmentModel> { new C.CommitmentModel { ID = 9 } };
            i.Comments.Add(new C.CommentModel { ID = 1, Text = "old" });
            i.SetInitialState();
            i.Attributes["Total"] = 2.0;
            i.Events["Sale"][0].Amount = 6;
            // With ID 0 this event comes out CREATED with RowNumber [null,2], listed before the
            // UPDATED existing event.
            i.Events["Sale"].Add(new C.EventModel { ID = 0, Amount = 1 });
            // Clearing the list turns the snapshotted commitment ID 9 into a DELETED row.
            i.Commitments["Due"].Clear();
            i.Comments.Add(new C.CommentModel { ID = 0, Text = "new" });
            var p = (Dictionary<string, object>)i.GetUpdateObject();
            Assert.Equal("{\"Total\":[null,2.0]}", Json(p["Attributes"]));
            var events = ((Dictionary<string, List<object>>)p["Events"])["Sale"].Cast<Dictionary<string, object>>().ToList();
            Assert.Equal("CREATED", events[0]["UpdateType"]);
            Assert.Equal("[null,2]", Json(events[0]["RowNumber"]));
            Assert.Equal("UPDATED", events[1]["UpdateType"]);
            Assert.Equal("[null,6.0]", Json(events[1]["Amount"]));
            // Only Amount changed on the existing event, so Quantity is absent from its row.
            Assert.False(events[1].ContainsKey("Quantity"));
            Assert.Contains("\"UpdateType\":\"DELETED\",\"ID\":9", Json(p["Commitments"]));
            var comments = Json(p["Comments"]);
            // Comment rows use Type rather than UpdateType and nest their changed fields under
            // Attributes.
            Assert.Contains("{\"Type\":\"CREATED\",\"ID\":0,\"AssociatedEntityTypeCode\":null,\"Attributes\":{\"RowNumber\":[null,2],\"Text\":[null,\"new\"]}}", comments);
            Assert.Contains("\"Type\":\"UPDATED\",\"ID\":1", comments);
        }

        [Fact]
        public void ApprovalPayloadsCarryStatusAndCode()
        {
            var e = new S.EntityModel { Code = "A", Name = "N", ApprovalStatus = "Draft" };
            e.SetInitialState();
            e.Name = "changed";
            e.ApprovalStatus = "Approved";
            // With true, Code is sent as a plain value and only ApprovalStatus as a change, so the
            // Name edit is left out.
            var p = (Dictionary<string, object>)e.GetUpdateObject(true);
            Assert.Equal("A", p["Code"]);
            Assert.Equal("[null,\"Approved\"]", Json(p["ApprovalStatus"]));
            Assert.False(p.ContainsKey("Name"));

            var i = new S.InteractionModel();
            i.Events["Sale"] = new List<S.EventModel> { new S.EventModel { ID = 1, Code = "E1", ApprovalStatus = "Draft" } };
            i.SetInitialState();
            i.Events["Sale"][0].ApprovalStatus = "Approved";
            var row = (Dictionary<string, object>)((Dictionary<string, List<object>>)((Dictionary<string, object>)i.GetUpdateObject(true))["Events"])["Sale"][0];
            // Here the change array holds both the old and the new status, ["Draft","Approved"],
            // and the row has no UpdateType.
            Assert.Equal("[\"Draft\",\"Approved\"]", Json(row["ApprovalStatus"]));
            Assert.Equal("E1", row["Code"]);
            Assert.False(row.ContainsKey("UpdateType"));
        }
    }
}
