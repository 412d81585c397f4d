// Stands in for the platform's REST API under v1/{tenant}/ as the API clients call it: entities,
// scripts, queries, process interactions, operation tracking and binary data, kept in memory per
// tenant. Not served: the query features Where, OrderBy, GroupBy, Aggregate and the date ranges.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace LanveVel.Platform
{
    public partial class PlatformServer
    {
        private static readonly string[] EntityKinds = { "Agent", "Resource", "UserDefinedEntity", "MisEntityItem", "Commitment", "Event", "Interaction" };

        private class Tenant
        {
            public long NextId = 1;
            public List<JObject> Entities = new List<JObject>(), Interactions = new List<JObject>();
            public List<JObject> Operations = new List<JObject>(), Commands = new List<JObject>();
            public Dictionary<long, List<JObject>> EntityTrails = new Dictionary<long, List<JObject>>(), InteractionTrails = new Dictionary<long, List<JObject>>();
            public Dictionary<string, int> Numerators = new Dictionary<string, int>();
            public Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        }

        private readonly Dictionary<string, Tenant> _tenants = new Dictionary<string, Tenant>(StringComparer.OrdinalIgnoreCase);

        private void Api(Call call, string[] parts)
        {
            string user = UserOf(call);
            if (user == null)
            {
                call.Reply(403, new { Code = "Unauthorized", Message = "Authorization has been denied for this request." });
                return;
            }
            string tenantCode = parts[1], route = parts.Length > 2 ? parts[2].ToLowerInvariant() : "";
            lock (_lock)
            {
                if (!_tenants.TryGetValue(tenantCode, out var t)) _tenants[tenantCode] = t = new Tenant();
                switch (route)
                {
                    case "entity/getbycode":
                        var found = FindEntity(t, call["EntityCode"], call["TypeCode"], call["MisEntityKind"]);
                        if (found == null) { NotFound(call); return; }
                        call.Reply(200, call["Select"] == null ? found : new JObject(Columns(call["Select"]).Select(c => new JProperty(c, Column(found, c)))));
                        return;
                    case "entity/create":
                        var entity = (JObject)call.Json;
                        entity["ID"] = t.NextId++;
                        t.Entities.Add(entity);
                        Command(call, t, user, "Entity/Create", new JObject { ["ID"] = entity["ID"] });
                        return;
                    case "entity/update":
                    case "entity/approve":
                        var update = (JObject)call.Json;
                        var target = t.Entities.FirstOrDefault(e => (long)e["ID"] == (long)update["ID"]);
                        if (target == null) { NotFound(call); return; }
                        string before = (string)target["ApprovalStatus"];
                        Apply(t, target, update);
                        if (route == "entity/approve")
                            Trail(t.EntityTrails, (long)target["ID"], Kind(target), user, before, (string)target["ApprovalStatus"], (string)target["ApprovalNote"], false);
                        Command(call, t, user, route == "entity/update" ? "Entity/Update" : "Entity/Approve", new JObject { ["ID"] = target["ID"] });
                        return;
                    case "entity/remove":
                        var removed = FindEntity(t, call["Code"], call["TypeCode"], call["MisEntityKind"]);
                        if (removed == null) { NotFound(call); return; }
                        t.Entities.Remove(removed);
                        Command(call, t, user, "Entity/Remove", new JObject { ["ID"] = removed["ID"] });
                        return;
                    case "entity/approvaltrail":
                        call.Reply(200, TrailOf(t.EntityTrails, long.Parse(call["ID"])));
                        return;
                    case "extensibilityscript/getscript":
                        if (call["ScriptCode"] == null || !_scripts.TryGetValue(call["ScriptCode"], out var script)) { NotFound(call); return; }
                        call.Reply(200, script, "text/plain");
                        return;
                    case "reporting/query":
                        var query = new JObject();
                        foreach (var name in new[] { "MisEntityKind", "Code", "IncludeInactives", "Select", "Take", "Page" }) query[name] = call[name];
                        call.Reply(200, Query(t, query));
                        return;
                    case "reporting/misentityitemquery":
                        var body = call.Json;
                        call.Reply(200, (body["Queries"] ?? body["IDs"]).Select(q => Query(t, (JObject)q)).ToList());
                        return;
                    case "processinteraction/getprocessinteraction":
                        var interaction = FindInteraction(t, long.Parse(call["ID"]));
                        if (interaction == null) NotFound(call); else call.Reply(200, interaction);
                        return;
                    case "processinteraction/create":
                        CreateInteraction(call, t, user);
                        return;
                    case "processinteraction/update":
                    case "processinteraction/approve":
                        var change = (JObject)call.Json;
                        var stored = FindInteraction(t, (long)change["ID"]);
                        if (stored == null) { NotFound(call); return; }
                        string stage = (string)stored["ApprovalStage"];
                        Apply(t, stored, change);
                        if (route == "processinteraction/approve")
                            Trail(t.InteractionTrails, (long)stored["ID"], "Interaction", user, stage, (string)stored["ApprovalStage"], null, false);
                        Command(call, t, user, route == "processinteraction/update" ? "ProcessInteraction/Update" : "ProcessInteraction/Approve", new JObject { ["ID"] = stored["ID"] });
                        return;
                    case "processinteraction/revert":
                        var revert = call.Json;
                        var annulled = FindInteraction(t, (long)revert["ID"]);
                        if (annulled == null) { NotFound(call); return; }
                        Trail(t.InteractionTrails, (long)annulled["ID"], "Interaction", user, (string)annulled["ApprovalStage"], (string)annulled["ApprovalStage"], (string)revert["Reason"], true);
                        Command(call, t, user, "ProcessInteraction/Revert", new JObject { ["ID"] = annulled["ID"] });
                        return;
                    case "processinteraction/approvaltrail":
                        call.Reply(200, TrailOf(t.InteractionTrails, long.Parse(call["ID"])));
                        return;
                    case "processinteractiontype/getnumberbyprocessinteraction":
                        string key = NumeratorKey(call["ProcessTypeCode"], call["InteractionTypeCode"], call["Company"], call["Serie"]);
                        call.Reply(200, new { Serie = call["Serie"] ?? "", Numerator = (t.Numerators.TryGetValue(key, out var last) ? last : 0) + 1 });
                        return;
                    case "operation/tracking":
                        var ids = (call["Operations"] ?? "").Split(',');
                        call.Reply(200, t.Operations.Where(o => ids.Contains((string)o["OperationId"])).ToList());
                        return;
                    case "operation/details":
                        call.Reply(200, t.Commands.Where(c => (string)c["OperationId"] == call["Operation"]).ToList());
                        return;
                    case "operation/trackingcommand":
                        var command = t.Commands.FirstOrDefault(c => (string)c["OperationId"] == call["Operation"] && (string)c["CommandId"] == call["Command"]);
                        if (command == null) NotFound(call); else call.Reply(200, command);
                        return;
                    case "binarydata/uploadtoinbox":
                        var file = Multipart(call);
                        if (file == null) { call.Reply(400, new { Message = "No file in the request." }); return; }
                        t.Files[file.Item1] = file.Item2;
                        call.Reply(201, Address + "v1/" + tenantCode + "/BinaryData/Get?filename=" + Uri.EscapeDataString(file.Item1));
                        return;
                    case "binarydata/get":
                        if (call["filename"] == null || !t.Files.TryGetValue(call["filename"], out var bytes)) NotFound(call);
                        else call.Send(200, bytes, "application/octet-stream");
                        return;
                    default:
                        NotFound(call);
                        return;
                }
            }
        }

        private static void NotFound(Call call) => call.Reply(404, new { Code = "NotFound", Message = "Not found" });

        private static string Kind(JObject record)
        {
            var kind = record["MisEntityKind"];
            return kind != null && kind.Type == JTokenType.Integer ? EntityKinds[(int)kind] : (string)kind;
        }

        private static JObject FindEntity(Tenant t, string code, string typeCode, string kind) =>
            t.Entities.FirstOrDefault(e => (string)e["Code"] == code && (string)e["EntityTypeCode"] == typeCode && Kind(e) == kind);

        private static JObject FindInteraction(Tenant t, long id) => t.Interactions.FirstOrDefault(i => (long)i["ID"] == id);

        private static string NumeratorKey(params string[] parts) => string.Join("|", parts.Select(p => p ?? ""));

        private static IEnumerable<string> Columns(string select) => select.Split(',').Select(c => c.Trim()).Where(c => c.Length > 0);

        /// <summary>A field of the record, else one of its attributes.</summary>
        private static JToken Column(JObject record, string name) => record[name] ?? record["Attributes"]?[name];

        /// <summary>Records of the kind (type code, inactives, paging), with the selected columns.</summary>
        private static JObject Query(Tenant t, JObject q)
        {
            string kind = (string)q["MisEntityKind"], code = (string)q["Code"];
            var records = (kind == "Interaction" ? t.Interactions : t.Entities.Where(e => Kind(e) == kind))
                .Where(r => code == null || (string)(r["EntityTypeCode"] ?? r["InteractionTypeCode"]) == code)
                .Where(r => (bool?)q["IncludeInactives"] == true || (bool?)r["Inactive"] != true).ToList();
            int total = records.Count, take = (int?)q["Take"] ?? total, page = Math.Max((int?)q["Page"] ?? 1, 1);
            var headers = Columns((string)q["Select"] ?? "").ToList();
            var rows = records.Skip((page - 1) * take).Take(take)
                .Select(r => headers.Count == 0 ? r : new JObject(headers.Select(h => new JProperty(h, Column(r, h)))));
            return new JObject { ["NumberOfRecords"] = total, ["Headers"] = new JArray(headers), ["Data"] = new JArray(rows) };
        }

        private void CreateInteraction(Call call, Tenant t, string user)
        {
            var interaction = (JObject)call.Json;
            interaction["ID"] = t.NextId++;
            string key = NumeratorKey((string)interaction["ProcessTypeCode"], (string)interaction["InteractionTypeCode"], (string)interaction["CompanyCode"], (string)interaction["NumberSerieCode"]);
            t.Numerators[key] = (t.Numerators.TryGetValue(key, out var last) ? last : 0) + 1;
            interaction["Number"] = t.Numerators[key];
            foreach (var group in new[] { "Events", "Commitments", "Items" })
                foreach (var rows in (interaction[group] as JObject ?? new JObject()).Properties())
                    foreach (var row in rows.Value) row["ID"] = t.NextId++;
            foreach (var comment in interaction["Comments"] ?? new JArray()) comment["ID"] = t.NextId++;
            t.Interactions.Add(interaction);
            Command(call, t, user, "ProcessInteraction/Create", new JObject { ["ID"] = interaction["ID"], ["Number"] = interaction["Number"] });
        }

        /// <summary>Applies an update payload: [null, value] pairs, attributes, and rows by update type.</summary>
        private void Apply(Tenant t, JObject target, JObject payload)
        {
            foreach (var property in payload.Properties())
            {
                switch (property.Name)
                {
                    case "Operation": case "MisEntityKind": case "EntityTypeCode": case "ID": case "ProcessTypeCode": case "InteractionTypeCode":
                        break;
                    case "ApprovalStageCode":
                        target["ApprovalStage"] = property.Value;
                        break;
                    case "Attributes":
                        var attributes = target["Attributes"] as JObject ?? (JObject)(target["Attributes"] = new JObject());
                        foreach (var attribute in ((JObject)property.Value).Properties()) attributes[attribute.Name] = Value(attribute.Value);
                        break;
                    case "Items": case "Events": case "Commitments":
                        var groups = target[property.Name] as JObject ?? (JObject)(target[property.Name] = new JObject());
                        foreach (var group in ((JObject)property.Value).Properties())
                            ApplyRows(t, groups[group.Name] as JArray ?? (JArray)(groups[group.Name] = new JArray()), group.Value, "UpdateType");
                        break;
                    case "Comments":
                        ApplyRows(t, target["Comments"] as JArray ?? (JArray)(target["Comments"] = new JArray()), property.Value, "Type");
                        break;
                    default:
                        target[property.Name] = Value(property.Value);
                        break;
                }
            }
        }

        /// <summary>Rows CREATED, UPDATED (also when no type is given) or DELETED; a comment's attributes are its own fields.</summary>
        private void ApplyRows(Tenant t, JArray list, JToken rows, string typeKey)
        {
            foreach (JObject row in rows)
            {
                string type = (string)row[typeKey] ?? "UPDATED";
                long id = (long?)row["ID"] ?? 0;
                var existing = list.Cast<JObject>().FirstOrDefault(r => (long?)r["ID"] == id);
                if (type == "DELETED") { existing?.Remove(); continue; }
                if (type == "CREATED") list.Add(existing = new JObject { ["ID"] = id != 0 ? id : t.NextId++ });
                if (existing == null) continue;
                foreach (var property in row.Properties().Where(p => p.Name != typeKey && p.Name != "ID"))
                {
                    if (property.Name != "Attributes") existing[property.Name] = Value(property.Value);
                    else
                    {
                        var attributes = typeKey == "Type" ? existing : existing["Attributes"] as JObject ?? (JObject)(existing["Attributes"] = new JObject());
                        foreach (var attribute in ((JObject)property.Value).Properties()) attributes[attribute.Name] = Value(attribute.Value);
                    }
                }
            }
        }

        /// <summary>The new value of a [old, new] pair; any other value as it is.</summary>
        private static JToken Value(JToken value) => value is JArray pair && pair.Count == 2 ? pair[1] : value;

        private static void Trail(Dictionary<long, List<JObject>> trails, long id, string kind, string user, string from, string to, string note, bool reverted)
        {
            if (!trails.TryGetValue(id, out var trail)) trails[id] = trail = new List<JObject>();
            trail.Add(new JObject
            {
                ["ID"] = trail.Count + 1, ["EntityID"] = id, ["MisEntityType"] = kind, ["UserEmail"] = user, ["DateTime"] = DateTime.UtcNow,
                ["FromApprovalStageCode"] = from, ["FromApprovalStage"] = from, ["ToApprovalStageCode"] = to, ["ToApprovalStage"] = to,
                ["Note"] = note, ["IsReverted"] = reverted
            });
        }

        private static List<JObject> TrailOf(Dictionary<long, List<JObject>> trails, long id) => trails.TryGetValue(id, out var trail) ? trail : new List<JObject>();

        /// <summary>Records the command as a completed operation of one command and replies with its data.</summary>
        private void Command(Call call, Tenant t, string user, string name, JObject data)
        {
            string operation = Guid.NewGuid().ToString(), command = Guid.NewGuid().ToString(), tenant = call.Context.Request.Url.AbsolutePath.Split('/')[2];
            var now = DateTime.UtcNow;
            t.Operations.Add(new JObject
            {
                ["OperationId"] = operation, ["OperationCreatedTime"] = now, ["OperationStartedTime"] = now, ["OperationCompletedTime"] = now,
                ["OperationAlias"] = name, ["OperationStatus"] = "Completed", ["OperationResult"] = data.ToString(), ["Username"] = user, ["Tenant"] = tenant
            });
            t.Commands.Add(new JObject
            {
                ["CommandId"] = command, ["OperationId"] = operation, ["CommandName"] = name, ["Email"] = user, ["Tenant"] = tenant,
                ["CommandCreatedTime"] = now, ["CommandStartedTime"] = now, ["CommandCompletedTime"] = now,
                ["CommandStatus"] = "Completed", ["CommandResult"] = data.ToString(), ["OperationUsername"] = user
            });
            call.Context.Response.Headers["lanvevel-operation"] = operation;
            call.Context.Response.Headers["lanvevel-command"] = command;
            call.Reply(200, data);
        }

        /// <summary>The first file of a multipart/form-data body: its name and bytes.</summary>
        private static Tuple<string, byte[]> Multipart(Call call)
        {
            string type = call.Context.Request.ContentType ?? "";
            int at = type.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (at < 0) return null;
            var latin1 = Encoding.GetEncoding("iso-8859-1");
            string body = latin1.GetString(call.Body), boundary = "--" + type.Substring(at + 9).Trim('"');
            foreach (var part in body.Split(new[] { boundary }, StringSplitOptions.None))
            {
                int headerEnd = part.IndexOf("\r\n\r\n");
                int name = part.IndexOf("filename=\"");
                if (headerEnd < 0 || name < 0 || name > headerEnd) continue;
                string fileName = part.Substring(name + 10, part.IndexOf('"', name + 10) - name - 10);
                string content = part.Substring(headerEnd + 4, part.Length - headerEnd - 6);
                return Tuple.Create(fileName, latin1.GetBytes(content));
            }
            return null;
        }
    }
}
