/*
 * Runs the SDK server in-process through UaTestServer and checks it from two sides. An external
 * Node.js client reads and browses it over opc.tcp and prints its findings as JSON. Direct calls
 * on a BaseNodeManager build types, instances, references and a structure whose field holds its
 * own type. RunClient starts that client, drains its output and error streams and returns them
 * with the exit code, and the first test parses the client's last output line.
 */
using System.Diagnostics;
using System.Text.Json;
using System.Xml;
using NormeTra.UaBase;
using NormeTra.UaServer;
using Xunit;

namespace Reviewer.Tests;

/// <summary>
/// The SDK server (NormeTra.UaServer) on opc.tcp://127.0.0.1, started the way Evritor.Reviewer.OpcUa's OpcUaService starts it, with a
/// real OPC UA client (node-opcua, tests/opcua-peer/client.js) reading and browsing it.
/// </summary>
public class UaServerTests
{
    /// <summary>
    /// Runs client.js under node in the opcua-peer folder with the given arguments, for about a
    /// minute at most, and returns the exit code, standard output and standard error.
    /// </summary>
    internal static (int ExitCode, string Output, string Error) RunClient(string arguments)
    {
        // Four levels up from the build output directory, then into opcua-peer; the client is only
        // found while that folder layout holds.
        string peer = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "opcua-peer"));

        // With UseShellExecute false, node is looked up on PATH.
        using var client = Process.Start(new ProcessStartInfo("node", $"client.js {arguments}")
        {
            WorkingDirectory = peer,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
        });

        // Both streams are read before waiting, so a full pipe cannot stall the client while the
        // test waits for it to exit.
        Task<string> output = client.StandardOutput.ReadToEndAsync();
        Task<string> error = client.StandardError.ReadToEndAsync();

        // After 60 seconds the client and any processes it started are killed.
        if (!client.WaitForExit(60000))
        {
            client.Kill(true);
        }

        // Waits again without a limit so that ExitCode can be read even after a kill.
        client.WaitForExit();
        // .Result blocks until each stream reaches its end.
        return (client.ExitCode, output.Result, error.Result);
    }

    [Fact]
    public void ServerManager_serves_read_and_browse_to_a_real_client_on_opc_tcp()
    {
        // The application's own licence call (Evritor.Reviewer.OpcUa's OpcUaService.StartAsync) finds no License.lic:
        // none is made, so the server below runs in the SDK's evaluation time.
        Assert.Throws<ApplicationLicenseException>(() =>
            ApplicationLicenseManager.AddProcessLicenses(PlatformUtils.GetAssembly(typeof(UaServerTests)), "License.lic"));

        using var server = new UaTestServer("ReviewerUaServerTest");

        // The server must already be running when the constructor returns.
        Assert.True(server.Server.IsRunning);

        // One second of slack covers rounding between this clock and the time the server reports.
        DateTime before = DateTime.UtcNow.AddSeconds(-1);
        var (exitCode, output, error) = RunClient(server.EndpointUrl);
        // Both error and output go into the failure message.
        Assert.True(exitCode == 0, "client failed: " + error + output);

        using JsonDocument result = JsonDocument.Parse(output.Trim().Split('\n').Last());
        // The last line of output is a JSON object; currentTime holds the client's read of the
        // server's current time.
        JsonElement currentTime = result.RootElement.GetProperty("currentTime");
        Assert.Equal("Good", currentTime.GetProperty("statusCode").GetString());
        // AdjustToUniversal turns the parsed text into UTC, matching before and DateTime.UtcNow.
        DateTime time = DateTime.Parse(currentTime.GetProperty("value").GetString(), null, System.Globalization.DateTimeStyles.AdjustToUniversal);
        Assert.InRange(time, before, DateTime.UtcNow.AddSeconds(1));

        // a node the address space does not hold is refused, not answered with a value.
        Assert.Equal("BadNodeIdUnknown", result.RootElement.GetProperty("unknownNode").GetProperty("statusCode").GetString());
        // a release of continuation points needs no history read details.
        Assert.Equal("BadContinuationPointInvalid", result.RootElement.GetProperty("releaseContinuationPoint").GetString());

        JsonElement browse = result.RootElement.GetProperty("browse");
        Assert.Equal("Good", browse.GetProperty("statusCode").GetString());
        // The browse names of the references the browse returned.
        List<string> names = browse.GetProperty("references").EnumerateArray().Select(r => r.GetProperty("browseName").GetString()).ToList();
        Assert.Contains("Server", names);
        Assert.DoesNotContain("Aliases", names);
    }

    [Fact]
    public void BaseNodeManager_instantiates_types_and_refuses_components_that_are_no_method_nodes()
    {
        using var server = new UaTestServer("ReviewerUaServerNodes");
        var manager = new BaseNodeManager(server.Server, "urn:reviewer:test");
        RequestContext context = server.Server.DefaultRequestContext;
        // The namespace index registered for this manager's URI.
        ushort ns = manager.NamespaceIndexes[0];

        ObjectTypeNode tankType = manager.CreateObjectTypeNode(context, new CreateObjectTypeSettings
        {
            ParentNodeId = ObjectTypeIds.BaseObjectType,
            ReferenceTypeId = ReferenceTypeIds.HasSubtype,
            RequestedNodeId = new NodeId("TankType", ns),
            BrowseName = new QualifiedName("TankType", ns),
        });
        var level = new QualifiedName("Level", ns);
        // A Mandatory Level component on TankType, so every instance gets its own Level.
        manager.CreateVariable(context, new CreateVariableSettings
        {
            ParentNodeId = tankType.NodeId,
            ReferenceTypeId = ReferenceTypeIds.HasComponent,
            RequestedNodeId = new NodeId("TankType.Level", ns),
            BrowseName = level,
            TypeDefinitionId = VariableTypeIds.BaseDataVariableType,
            ModellingRuleId = ObjectIds.ModellingRule_Mandatory,
            DataType = DataTypeIds.Double,
            ValueRank = ValueRanks.Scalar,
        });

        // SubtypeOverrides, keyed by the browse name's text, make the instance's Level a
        // DataItemType instead of a BaseDataVariableType.
        ObjectNode tank = manager.CreateObject(context, new CreateObjectSettings
        {
            ParentNodeId = ObjectIds.ObjectsFolder,
            ReferenceTypeId = ReferenceTypeIds.Organizes,
            RequestedNodeId = new NodeId("Tank", ns),
            BrowseName = new QualifiedName("Tank", ns),
            TypeDefinitionId = tankType.NodeId,
            SubtypeOverrides = new[] { new SubtypeOverride(level.ToString(), VariableTypeIds.DataItemType) },
        });

        // Finds the Level component by its browse name along a forward HasComponent reference from
        // tank.
        var tankLevel = (VariableNode)manager.FindInMemoryNode(tank.NodeId, ReferenceTypeIds.HasComponent, false, level);
        Assert.Equal(VariableTypeIds.DataItemType, tankLevel.TypeDefinitionId);
        Assert.Equal(DataTypeIds.Double, tankLevel.DataType);
        // The type changes, but DataType and ValueRank stay as declared on TankType.
        Assert.Equal(ValueRanks.Scalar, tankLevel.ValueRank);

        var fill = new NodeId("Tank.Fill", ns);
        // A reference to a node that was never created is still accepted.
        Assert.Equal(StatusCodes.Good, manager.AddReference(context, tank.NodeId, ReferenceTypeIds.HasComponent, false, fill, false));
        // Neither a missing node nor a variable can serve as a method: both give BadMethodInvalid.
        Assert.Equal(StatusCodes.BadMethodInvalid, manager.GetMethodHandle(context, tank.NodeId, fill, out _));
        Assert.Equal(StatusCodes.BadMethodInvalid, manager.GetMethodHandle(context, tank.NodeId, tankLevel.NodeId, out _));

        // a structure without encoding ids whose field holds its own type.
        manager.CreateTypeDictionary(context, new CreateTypeDictionarySettings
        {
            NamespaceUriForSchema = "urn:reviewer:test:types",
            BrowseName = new QualifiedName("ReviewerTypes", ns),
            BinaryDictionaryNodeId = new NodeId("BinaryDictionary", ns),
            XmlDictionaryNodeId = new NodeId("XmlDictionary", ns),
        });
        var tree = new GenericStructureDataType { Name = new XmlQualifiedName("Tree", "urn:reviewer:test:types"), DataTypeId = new NodeId("Tree", ns) };
        // Children is a one-dimensional array of Tree itself, so the definition has to refer back
        // to itself.
        tree.Add(new GenericStructureDataTypeField { Name = "Children", TypeDescription = tree, ValueRank = ValueRanks.OneDimension });

        manager.CreateGenericDataType(context, tree, ns);

        var definition = (GenericStructuredDataTypeDefinition)manager.GetGenericDataTypeDefinition(context, new NodeId("Tree", ns));
        // Assert.Same: the field's type is the definition object itself, not a second definition
        // of Tree.
        Assert.Same(definition, definition.Fields.Single().DataType);
    }
}
