/*
 * Drives ApiClient against the server from PlatformFixture the way a script would. Each test
 * instance gets a client with a new Guid tenant, authenticated as the fixture user. The tests
 * expect a new tenant to start empty: the first invoice number is 1 and the query sees only its
 * own three entities. The tests cover entities, approval trails, script download, queries, process
 * interactions with numbering and annulment, and operation tracking. They also cover binary files
 * and how ApiConnection turns status codes into exceptions or results.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using LanveVel.Scripting.PlatformApi;
using LanveVel.Scripting.PlatformApi.Connection;
using LanveVel.Scripting.PlatformApi.Models;
using Xunit;

namespace LanveVel.Tests
{
    // 009's ApiClient against the platform stand-in, as a script uses it.
    public class ScriptingApiClientTests : IClassFixture<PlatformFixture>
    {
        private readonly PlatformFixture _platform;
        private readonly ApiClient _api;

        public ScriptingApiClientTests(PlatformFixture platform)
        {
            _platform = platform;
            _api = new ApiClient(platform.Address, Guid.NewGuid());
            _api.Authenticate(PlatformFixture.User, PlatformFixture.Password);
        }

        private EntityModel CreateEntity(string code, bool inactive = false)
        {
            // Draft is the starting status that the approval trail test expects as its From code.
            var entity = new EntityModel { Code = code, Name = "Name " + code, EntityTypeCode = "Product", MisEntityKind = EntityKind.Resource, Inactive = inactive, ApprovalStatus = "Draft" };
            entity.Attributes["Color"] = "red";
            _api.Entity.Create(entity);
            // The entity is read back from the server, so it carries the server-assigned ID that
            // GetApprovalTrail needs.
            return _api.Entity.GetByCode(code, "Product", EntityKind.Resource);
        }

        [Fact]
        public void AuthenticateWithAWrongPasswordThrows()
        {
            // This overload takes a string tenant. A wrong password surfaces as
            // UnauthorizedAccessException whose message contains "incorrect".
            var e = Assert.Throws<UnauthorizedAccessException>(() => new ApiClient(_platform.Address, "t").Authenticate(PlatformFixture.User, "wrong"));
            Assert.Contains("incorrect", e.Message);
        }

        [Fact]
        public void EntityCreateGetUpdateDelete()
        {
            var entity = CreateEntity("P1");
            Assert.Equal("red", entity.Attributes["Color"]);
            entity.Name = "Renamed";
            entity.Attributes["Size"] = "XL";
            // Color is not touched here, and the read-back checks that it survives next to the new
            // Name and Size.
            Assert.NotNull(_api.Entity.Update(entity).Operation);
            var read = _api.Entity.GetByCode("P1", "Product", EntityKind.Resource);
            Assert.Equal(new object[] { "Renamed", "XL", "red" }, new[] { read.Name, read.Attributes["Size"], read.Attributes["Color"] });
            _api.Entity.Delete("P1", "Product", EntityKind.Resource);
            // After Delete, GetByCode returns null rather than throwing.
            Assert.Null(_api.Entity.GetByCode("P1", "Product", EntityKind.Resource));
        }

        [Fact]
        public void GetByCodeWithSelectGivesOnlyTheNamedFields()
        {
            CreateEntity("P2");
            // The select overload returns a dictionary keyed by the listed fields in the order
            // given.
            var fields = _api.Entity.GetByCode("P2", "Product", EntityKind.Resource, "Name,Color", "");
            Assert.Equal(new[] { "Name", "Color" }, fields.Keys);
            Assert.Equal("red", fields["Color"]);
        }

        [Fact]
        public void ApproveAppendsAnApprovalTrailRow()
        {
            var entity = CreateEntity("P3");
            entity.ApprovalStatus = "Approved";
            _api.Entity.Approve(entity);
            var row = _api.Entity.GetApprovalTrail(entity.ID).Single();
            Assert.Equal(new[] { "Draft", "Approved", PlatformFixture.User }, new[] { row.FromApprovalStageCode, row.ToApprovalStageCode, row.UserEmail });
            Assert.Equal("Approved", _api.Entity.GetByCode("P3", "Product", EntityKind.Resource).ApprovalStatus);
        }

        [Fact]
        public void ScriptDownloadGivesTheScriptText()
        {
            Assert.Contains("hello", _api.Script.Download("HELLO"));
            Assert.Null(_api.Script.Download("MISSING"));
        }

        [Fact]
        public void QueryAndEntityItemQuery()
        {
            CreateEntity("Q1"); CreateEntity("Q2"); CreateEntity("Q3", inactive: true);
            // Three entities exist but Q3 is inactive, so NumberOfRecords is 2. With Take 1 and
            // Page 2, the one row returned is the second active entity, Q2.
            var result = _api.Query.Execute(new QueryDefinitionModel { MisEntityKind = EntityKind.Resource, Code = "Product", Select = "Code,Color", Take = 1, Page = 2 });
            Assert.Equal(2, result.NumberOfRecords);
            Assert.Equal(new[] { "Code", "Color" }, result.Headers);
            Assert.Equal("Q2", result.Data.Single()["Code"]);
            // IncludeInactives brings Q3 back, so the count is 3.
            var items = _api.Query.ExecuteToEntityItems(new QueryDefinitionModel { MisEntityKind = EntityKind.Resource, Select = "Code", IncludeInactives = true });
            Assert.Equal(3, items.NumberOfRecords);
        }

        [Fact]
        public void InteractionCreateGetUpdateAnnulAndNumbering()
        {
            // The numerator for this process type, interaction type, company and series starts at
            // 1, and creating one interaction moves it to 2.
            Assert.Equal(1, _api.ProcessInteraction.GetNextNumber("Sales", "Invoice", "C1", "A").Numerator);
            var draft = new InteractionModel { ProcessTypeCode = "Sales", InteractionTypeCode = "Invoice", CompanyCode = "C1", NumberSerieCode = "A" };
            draft.Attributes["Total"] = 10L;
            draft.Events["Sale"] = new List<EventModel> { new EventModel { Amount = 10, Resource = "P1" } };
            draft.Commitments["Due"] = new List<CommitmentModel> { new CommitmentModel { Amount = 10 } };
            // Create returns the new record as a JObject in Data, and its ID is used for all later
            // calls.
            var id = (long)((Newtonsoft.Json.Linq.JObject)_api.ProcessInteraction.Create(draft).Data)["ID"];
            Assert.Equal(2, _api.ProcessInteraction.GetNextNumber("Sales", "Invoice", "C1", "A").Numerator);

            var interaction = _api.ProcessInteraction.GetByID("Sales", "Invoice", id);
            Assert.Equal(1, interaction.Number);
            // One Update carries several kinds of change: an attribute, a new event, a new
            // comment, attributes on an existing event and commitment, and a CloseCommitment
            // value.
            interaction.Attributes["Total"] = 15L;
            interaction.Events["Sale"].Add(new EventModel { Amount = 5, Resource = "P2" });
            interaction.Comments.Add(new CommentModel { Text = "checked" });
            interaction.Events["Sale"][0].Attributes["Note"] = "late";
            interaction.Commitments["Due"][0].Attributes["Note"] = "late";
            interaction.Commitments["Due"][0].CloseCommitment = "C-9";
            _api.ProcessInteraction.Update(interaction);

            var read = _api.ProcessInteraction.GetByID("Sales", "Invoice", id);
            Assert.Equal(15L, read.Attributes["Total"]);
            Assert.Equal(new[] { "P1", "P2" }, read.Events["Sale"].Select(e => e.Resource));
            Assert.Equal("checked", read.Comments.Single().Text);
            Assert.Equal(new object[] { "late", "late", "C-9" }, new[] { read.Events["Sale"][0].Attributes["Note"], read.Commitments["Due"][0].Attributes["Note"], read.Commitments["Due"][0].CloseCommitment });
            // An unknown ID gives null rather than an exception.
            Assert.Null(_api.ProcessInteraction.GetByID("Sales", "Invoice", id + 1000));

            // Annul leaves a single trail row marked as reverted, with the given reason as its
            // Note.
            _api.ProcessInteraction.Annul("Sales", "Invoice", id, "wrong customer");
            var trail = _api.ProcessInteraction.GetApprovalTrail(id).Single();
            Assert.True(trail.IsReverted);
            Assert.Equal("wrong customer", trail.Note);
        }

        [Fact]
        public void InteractionApproveSetsTheStageFromItsCode()
        {
            var draft = new InteractionModel { ProcessTypeCode = "Sales", InteractionTypeCode = "Order" };
            var id = (long)((Newtonsoft.Json.Linq.JObject)_api.ProcessInteraction.Create(draft).Data)["ID"];
            var interaction = _api.ProcessInteraction.GetByID("Sales", "Order", id);
            // Approve moves the interaction to the stage named in ApprovalStage, and the trail
            // records that stage as its To code.
            interaction.ApprovalStage = "Done";
            _api.ProcessInteraction.Approve(interaction);
            Assert.Equal("Done", _api.ProcessInteraction.GetByID("Sales", "Order", id).ApprovalStage);
            Assert.Equal("Done", _api.ProcessInteraction.GetApprovalTrail(id).Single().ToApprovalStageCode);
        }

        [Fact]
        public void TrackingTheOperationOfACommand()
        {
            var response = _api.Entity.Create(new EntityModel { Code = "T1", EntityTypeCode = "Product" });
            // The operation is expected to be Completed right after Create returns, and its
            // details name Entity/Create and the authenticated user.
            Assert.Equal(OperationStatus.Completed, _api.Operation.TrackOperations(new[] { response.Operation }).Single().OperationStatus);
            Assert.Equal("Entity/Create", _api.Operation.GetOperationDetails(response.Operation).Single().CommandName);
            Assert.Equal(PlatformFixture.User, _api.Operation.GetCommandDetails(response.Operation, response.Command).Email);
        }

        [Fact]
        public void BinaryUploadAndGet()
        {
            // The returned address ends in the Get call for the file name, and GetFile with that
            // name returns the same bytes.
            var address = _api.BinaryData.UploadFile(new MemoryStream(Encoding.UTF8.GetBytes("file body")), "report.txt");
            Assert.EndsWith("BinaryData/Get?filename=report.txt", address);
            Assert.Equal("file body", new StreamReader(_api.BinaryData.GetFile("report.txt")).ReadToEnd());
        }

        [Fact]
        public void ApiConnectionTurnsStatusCodesIntoResults()
        {
            var denied = new ApiConnection(_platform.Address, "not-a-token");
            // A token the server does not accept gives UnauthorizedAccessException carrying the
            // server's denial message.
            var e = Assert.Throws<UnauthorizedAccessException>(() => denied.Request<EntityModel>(new ApiRequest("t/Entity/GetByCode", RestSharp.Method.GET)));
            Assert.Equal("Authorization has been denied for this request.", e.Message);

            // A delete of a missing entity returns null. An Update given a plain string returns a
            // response whose Data is a string, rather than throwing.
            Assert.Null(_api.Entity.Delete("none", "Product", EntityKind.Resource));
            Assert.IsType<string>(_api.Entity.Update("not an entity").Data);
        }
    }
}
