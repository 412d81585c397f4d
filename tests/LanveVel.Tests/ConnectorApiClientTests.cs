using System;
using System.Collections.Generic;
using System.Linq;
using LanveVel.Connector.PlatformApi;
using LanveVel.Connector.PlatformApi.Models;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LanveVel.Tests
{
    // 002's ApiClient against the platform stand-in, as the connector uses it.
    public class ConnectorApiClientTests : IClassFixture<PlatformFixture>
    {
        private readonly PlatformFixture _platform;
        private readonly ApiClient _api;

        public ConnectorApiClientTests(PlatformFixture platform)
        {
            _platform = platform;
            _api = new ApiClient(platform.Address, Guid.NewGuid().ToString());
            // Authenticating here means that bad fixture credentials make every test in the class
            // fail in setup.
            _api.Authenticate(PlatformFixture.User, PlatformFixture.Password);
        }

        private EntityModel CreateEntity(string code)
        {
            var entity = new EntityModel { Code = code, Name = "Name " + code, EntityTypeCode = "Client", MisEntityKind = EntityKind.Agent };
            entity.Attributes["City"] = "Porto";
            _api.Entity.Create(entity);
            return _api.Entity.GetByCode(code, "Client", EntityKind.Agent);
        }

        [Fact]
        public void AuthenticateWithAnUnknownUserThrows()
        {
            Assert.Throws<UnauthorizedAccessException>(() => new ApiClient(_platform.Address, "t").Authenticate("nobody@example.com", "x"));
        }

        [Fact]
        public void EntityCreateGetUpdateDelete()
        {
            var entity = CreateEntity("C1");
            entity.Description = "VIP";
            entity.Attributes["City"] = "Braga";
            _api.Entity.Update(entity);
            var read = _api.Entity.GetByCode("C1", "Client", EntityKind.Agent);
            Assert.Equal(new object[] { "VIP", "Braga" }, new[] { read.Description, read.Attributes["City"] });
            _api.Entity.Delete("C1", "Client", EntityKind.Agent);
            // After a delete, GetByCode is expected to give null rather than throw.
            Assert.Null(_api.Entity.GetByCode("C1", "Client", EntityKind.Agent));
        }

        [Fact]
        public void GetByCodeWithSelectGivesOnlyTheNamedFields()
        {
            CreateEntity("C2");
            // Only the named fields come back: the empty second name adds no key, so the
            // dictionary holds City alone.
            Assert.Equal(new Dictionary<string, object> { ["City"] = "Porto" }, _api.Entity.GetByCode("C2", "Client", EntityKind.Agent, "City", ""));
        }

        [Fact]
        public void ScriptDownloadGivesTheScriptText()
        {
            Assert.Contains("ScriptResponse", _api.Script.Download("HELLO"));
        }

        [Fact]
        public void QueryAndEntityItemQuery()
        {
            CreateEntity("C3"); CreateEntity("C4");
            // Take = 1 limits the rows returned, not the count: NumberOfRecords is still 2 for C3
            // and C4, and the single row is C3, the first one created.
            var result = _api.Query.Execute(new QueryDefinitionModel { MisEntityKind = EntityKind.Agent, Select = "Code", Take = 1 });
            Assert.Equal(2, result.NumberOfRecords);
            Assert.Equal("C3", result.Data.Single()["Code"]);
            var items = _api.Query.ExecuteToEntityItems(new List<QueryDefinitionModel> { new QueryDefinitionModel { MisEntityKind = EntityKind.Agent, Code = "Client", Select = "City" }, new QueryDefinitionModel { MisEntityKind = EntityKind.Resource } });
            // One item comes back for each definition, in order: the Agent query of type Client
            // matches the two entities, and the Resource query matches none.
            Assert.Equal(new int?[] { 2, 0 }, items.Select(i => i.NumberOfRecords));
        }

        [Fact]
        public void InteractionCreateGetUpdateAnnulAndNumbering()
        {
            var draft = new InteractionModel { ProcessTypeCode = "Purchases", InteractionTypeCode = "Order", CompanyCode = "C1" };
            draft.Commitments["Buy"] = new List<CommitmentModel> { new CommitmentModel { Quantity = 2 } };
            var created = (JObject)_api.ProcessInteraction.Create(draft).Data;
            long id = (long)created["ID"];
            // After one create, the next number for Purchases/Order/C1 is 2, so the order just
            // created took 1 in that series.
            Assert.Equal(2, _api.ProcessInteraction.GetNextNumber("Purchases", "Order", "C1").Numerator);

            var interaction = _api.ProcessInteraction.GetByID("Purchases", "Order", id);
            interaction.Attributes["Priority"] = "high";
            interaction.Events["Receipt"] = new List<EventModel> { new EventModel { Quantity = 2 } };
            interaction.Comments.Add(new CommentModel { Text = "urgent" });
            interaction.Commitments["Buy"][0].CloseCommitment = "C-9";
            // A single update carries a new attribute, an event, a comment and a closed commitment
            // together.
            _api.ProcessInteraction.Update(interaction);

            var read = _api.ProcessInteraction.GetByID("Purchases", "Order", id);
            Assert.Equal("high", read.Attributes["Priority"]);
            Assert.Equal(2, read.Events["Receipt"].Single().Quantity);
            // The commitment's quantity of 2 from the draft must survive the update that only set
            // CloseCommitment.
            Assert.Equal(2, read.Commitments["Buy"].Single().Quantity);
            Assert.Equal("C-9", read.Commitments["Buy"].Single().CloseCommitment);
            // An ID that was never issued is expected to give null, not an error.
            Assert.Null(_api.ProcessInteraction.GetByID("Purchases", "Order", id + 1000));
            Assert.Equal("urgent", read.Comments.Single().Text);

            _api.ProcessInteraction.Annul("Purchases", "Order", id, "duplicate");
            // Annulling is expected to leave exactly one reverted entry in the approval trail,
            // carrying the reason as its note.
            Assert.Equal("duplicate", _api.ProcessInteraction.GetApprovalTrail(id).Single(t => t.IsReverted).Note);
        }

        [Fact]
        public void TrackingTheOperationOfACommand()
        {
            var response = _api.Entity.Create(new EntityModel { Code = "T2", EntityTypeCode = "Client" });
            // The operation is expected to be complete by the time Create returns, so no polling
            // is needed.
            Assert.Equal(OperationStatus.Completed, _api.Operation.TrackOperations(new[] { response.Operation }).Single().OperationStatus);
            Assert.Equal(response.Command, _api.Operation.GetOperationDetails(response.Operation).Single().CommandId);
            // The command is named by its area and action, joined by a slash.
            Assert.Equal("Entity/Create", _api.Operation.GetCommandDetails(response.Operation, response.Command).CommandName);
        }
    }
}
