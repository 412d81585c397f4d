/*
 * Exercises the client libraries against a live platform in one pass: signs in, creates a Product
 * resource with a Color attribute, reads it back by code, renames it and reads it again, runs a
 * query over resources, asks connector CONNECTOR01 to run script HELLO, then logs a trace and an
 * error. Each step prints its outcome to the console.
 */
using System;
using System.Collections.Generic;
using LanveVel.Scripting.ConnectorClient;
using LanveVel.Scripting.Core.Contracts;
using LanveVel.Scripting.Infrastructure.Logs;
using LanveVel.Scripting.PlatformApi;
using LanveVel.Scripting.PlatformApi.Models;

// Uses the libraries as a caller would: mono LanveVel.Example.exe <platform address> <user> <password>
public static class Program
{
    public static void Main(string[] args)
    {
        // Fewer than three arguments throw IndexOutOfRangeException here, before any network call.
        string address = args[0], user = args[1], password = args[2];

        var api = new ApiClient(address, Guid.NewGuid());
        api.Authenticate(user, password);

        var product = new EntityModel { Code = "P100", Name = "Chair", EntityTypeCode = "Product", MisEntityKind = EntityKind.Resource };
        product.Attributes["Color"] = "oak";
        Console.WriteLine("created, operation " + api.Entity.Create(product).Operation);

        // Looks the record up with the same code, type code and kind it was created with.
        var read = api.Entity.GetByCode("P100", "Product", EntityKind.Resource);
        Console.WriteLine("read: " + read.Name + ", " + read.Attributes["Color"]);

        read.Name = "Armchair";
        api.Entity.Update(read);
        Console.WriteLine("updated: " + api.Entity.GetByCode("P100", "Product", EntityKind.Resource).Name);

        var query = api.Query.Execute(new QueryDefinitionModel { MisEntityKind = EntityKind.Resource, Select = "Code,Name,Color" });
        // Indexing Data[0] assumes the query returned at least one row.
        Console.WriteLine("query: " + query.NumberOfRecords + " record(s), first " + string.Join(", ", query.Data[0].Values));

        var connector = new ConnectorClient(address, "CONNECTOR01").Execute(Guid.NewGuid(), new Script { Code = "HELLO" }, new ContextData(), "world", new Dictionary<string, object>());
        Console.WriteLine("connector CONNECTOR01: " + connector.StatusCode + " " + connector.StatusMessage);

        var logger = new Logger();
        logger.Trace("example finished");
        logger.Error(new InvalidOperationException("sample"), "an error with {0}", "one argument");
    }
}
