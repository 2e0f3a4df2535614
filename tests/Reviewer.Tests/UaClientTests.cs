using NormeTra.UaBase;
using NormeTra.UaClient;
using NormeTra.UaServer;
using MonitoredItem = NormeTra.UaClient.MonitoredItem;
using Session = NormeTra.UaClient.Session;
using Subscription = NormeTra.UaClient.Subscription;
using UserIdentity = NormeTra.UaClient.UserIdentity;
using Xunit;

namespace Reviewer.Tests;

/// <summary>
/// The SDK client (NormeTra.UaClient) with a Session on the SDK server (NormeTra.UaServer) at opc.tcp://127.0.0.1 without
/// security, as the data-collection service's OpcUaClient writes live values into the web service.
/// </summary>
public class UaClientTests
{
    [Fact]
    public void Session_reads_writes_and_subscribes_to_a_variable_on_the_server()
    {
        // The application's own licence call (ReviewerServices' WindowService) finds no License.lic: none is
        // made, so client and server run in the SDK's trial time.
        Assert.Throws<ApplicationLicenseException>(() =>
            ApplicationLicenseManager.AddProcessLicenses(PlatformUtils.GetAssembly(typeof(UaClientTests)), "License.lic"));

        using var server = new UaTestServer("ReviewerUaClientTest");

        // A writable live value, created as Evritor.Reviewer.Api's OpcUaServerConfigService creates them.
        var nodeManager = new BaseNodeManager(server.Server, new string[] { });
        nodeManager.Startup();
        var nodeId = new NodeId("live_s1_d1_dv1", nodeManager.AddNamespaceUri("http://evritor.com/reviewer/"));
        nodeManager.CreateVariable(server.Server.DefaultRequestContext, new CreateVariableSettings
        {
            ParentNodeId = ObjectIds.ObjectsFolder,
            ReferenceTypeId = ReferenceTypeIds.Organizes,
            RequestedNodeId = nodeId,
            BrowseName = new QualifiedName(nodeId.Identifier.ToString(), nodeId.NamespaceIndex),
            DisplayName = new LocalizedText("Live value"),
            AccessLevel = AccessLevels.CurrentReadOrWrite,
            DataType = DataTypeIds.Double,
            TypeDefinitionId = VariableTypeIds.BaseDataVariableType,
            ParentAsOwner = true,
        });

        // The client application as ReviewerServices' ReviewerOPCUAApplication builds it.
        ApplicationInstanceBase application = ApplicationInstanceBase.Default;
        application.AutoCreateCertificate = true;
        application.SecurityProvider = new BouncyCastleSecurityProvider();
        application.UntrustedCertificate += (sender, e) => { e.Accept = false; e.Persist = false; };
        application.Start();

        var session = new Session(application) { UserIdentity = new UserIdentity { IdentityType = UserIdentityType.Anonymous } };
        session.Connect(server.EndpointUrl, SecuritySelection.None);
        try
        {
            Assert.Equal(ServerConnectionStatus.Connected, session.ConnectionStatus);

            var read = new ReadValueIdCollection { new ReadValueId { NodeId = nodeId, AttributeId = Attributes.Value } };
            Assert.True(StatusCode.IsGood(session.Read(read)[0].StatusCode));

            // A plain variable takes no timestamps (its AccessLevel lacks the timestamp-write bit).
            List<StatusCode> written = session.Write(new List<WriteValue>
            {
                new WriteValue { NodeId = nodeId, AttributeId = Attributes.Value, Value = new DataValue { WrappedValue = new Variant(42.5) } },
            });
            Assert.True(StatusCode.IsGood(written[0]), written[0].ToString());
            Assert.Equal(42.5, session.Read(read)[0].Value);

            // A VariableType's Value has no AccessLevel: its WriteMask decides, and
            // BaseDataVariableType's does not allow the write.
            List<StatusCode> typeWritten = session.Write(new List<WriteValue>
            {
                new WriteValue { NodeId = VariableTypeIds.BaseDataVariableType, AttributeId = Attributes.Value, Value = new DataValue { WrappedValue = new Variant(1.0) } },
            });
            Assert.Equal(StatusCodes.BadNotWritable, typeWritten[0].Code);

            var changes = new System.Collections.Concurrent.BlockingCollection<DataValue>();
            var subscription = new Subscription(session) { PublishingInterval = 100 };
            subscription.DataChanged += (s, e) => e.DataChanges.ForEach(c => changes.Add(c.Value));
            subscription.Create();
            List<StatusCode> created = subscription.CreateMonitoredItems(new List<MonitoredItem> { new DataMonitoredItem(nodeId) { SamplingInterval = 100 } });
            Assert.True(StatusCode.IsGood(created[0]), created[0].ToString());

            // The first notification carries the current value, the next one the second write.
            Assert.True(changes.TryTake(out DataValue initial, 10000), "no initial data change");
            Assert.Equal(42.5, initial.Value);
            session.Write(new List<WriteValue>
            {
                new WriteValue { NodeId = nodeId, AttributeId = Attributes.Value, Value = new DataValue { WrappedValue = new Variant(7.25) } },
            });
            Assert.True(changes.TryTake(out DataValue changed, 10000), "no data change after the write");
            Assert.Equal(7.25, changed.Value);

            // A condition refresh of one event item (ConditionRefresh2) sends that item its
            // RefreshStartEvent and RefreshEndEvent; a requested queue size of 0 is revised.
            var events = new System.Collections.Concurrent.BlockingCollection<NodeId>();
            subscription.NewEvents += (s, e) => e.Events.ForEach(n => events.Add(n.Get<NodeId>("EventType")));
            var eventItem = new NormeTra.UaClient.EventMonitoredItem(ObjectIds.Server) { QueueSize = 0 };
            created = subscription.CreateMonitoredItems(new List<MonitoredItem> { eventItem });
            Assert.True(StatusCode.IsGood(created[0]), created[0].ToString());
            StatusCode refreshed = session.Call(ObjectTypeIds.ConditionType, MethodIds.ConditionType_ConditionRefresh2,
                new List<Variant> { new Variant(subscription.SubscriptionId), new Variant(eventItem.ServerHandle) }, out _, out _);
            Assert.True(StatusCode.IsGood(refreshed), refreshed.ToString());
            Assert.True(events.TryTake(out NodeId refreshStart, 10000), "no RefreshStartEvent");
            Assert.Equal(ObjectTypeIds.RefreshStartEventType, refreshStart);
            Assert.True(events.TryTake(out NodeId refreshEnd, 10000), "no RefreshEndEvent");
            Assert.Equal(ObjectTypeIds.RefreshEndEventType, refreshEnd);

            // A model subscribe raises ObjectChanged once per data change.
            using (var models = new ModelManager(session))
            {
                var objectChanges = new System.Collections.Concurrent.BlockingCollection<ModelHandle>();
                models.ObjectChanged += (s, e) => objectChanges.Add(e.ModelHandle);
                models.Subscribe(ObjectIds.ObjectsFolder, new LiveValue(), 100);
                Assert.True(objectChanges.TryTake(out _, 10000), "no ObjectChanged for the initial value");
                Assert.False(objectChanges.TryTake(out _, 1000), "ObjectChanged raised twice for one data change");
            }

            // A model subscribe on the caller's subscription, which also holds the caller's own
            // item on the same variable, updates the object and raises ObjectChanged on a write.
            using (var models = new ModelManager(subscription))
            {
                var objectChanges = new System.Collections.Concurrent.BlockingCollection<ModelHandle>();
                models.ObjectChanged += (s, e) => objectChanges.Add(e.ModelHandle);
                var live = new LiveValue();
                models.Subscribe(ObjectIds.ObjectsFolder, live, 100);
                Assert.True(objectChanges.TryTake(out _, 10000), "no ObjectChanged for the initial value");
                session.Write(new List<WriteValue>
                {
                    new WriteValue { NodeId = nodeId, AttributeId = Attributes.Value, Value = new DataValue { WrappedValue = new Variant(3.75) } },
                });
                Assert.True(objectChanges.TryTake(out _, 10000), "no ObjectChanged after the write");
                Assert.Equal(3.75, live.Value);
            }

            // A model write through the handle, whose node ids are then known, reports a value the
            // mapper does not give (a write-only mapping) as the write after translation does, not as Good.
            var writeOnlyId = new NodeId("wo_s1_d1_dv1", nodeId.NamespaceIndex);
            nodeManager.CreateVariable(server.Server.DefaultRequestContext, new CreateVariableSettings
            {
                ParentNodeId = ObjectIds.ObjectsFolder,
                ReferenceTypeId = ReferenceTypeIds.Organizes,
                RequestedNodeId = writeOnlyId,
                BrowseName = new QualifiedName(writeOnlyId.Identifier.ToString(), writeOnlyId.NamespaceIndex),
                DisplayName = new LocalizedText("Write-only value"),
                AccessLevel = AccessLevels.CurrentWrite,
                DataType = DataTypeIds.Double,
                TypeDefinitionId = VariableTypeIds.BaseDataVariableType,
                ParentAsOwner = true,
            });
            using (var models = new ModelManager(session))
            {
                ModelHandle handle = models.Write(ObjectIds.ObjectsFolder, new WriteOnlyValue { Value = 3.5 });
                StatusCode translated = handle.LastResults[0];
                Assert.True(StatusCode.IsBad(translated), translated.ToString());
                handle = models.Write(ObjectIds.ObjectsFolder, handle);
                Assert.Equal(translated, handle.LastResults[0]);
            }

            // A stream closed inside its using block is then disposed without an error.
            using (var stream = new FileObjectStream(session, nodeId))
            {
                stream.Close();
            }

            // A helper's connect that fails (a user name this endpoint does not take) reports the
            // error instead of waiting forever.
            using var helper = new SessionMethodHelper(application) { EndpointUrl = server.EndpointUrl, AdminCredentials = new UserIdentity { IdentityType = UserIdentityType.UserName, UserName = "nobody", Password = "none" } };
            Assert.True(Task.Run(() => Assert.Throws<StatusException>(() => helper.Connect(0))).Wait(20000), "the helper's connect did not return");

            // Items added before the create, in two timestamp groups, are created with it.
            var grouped = new Subscription(session);
            grouped.CreateMonitoredItems(new List<MonitoredItem> { new DataMonitoredItem(nodeId) }, TimestampsToReturn.Source, null);
            grouped.CreateMonitoredItems(new List<MonitoredItem> { new DataMonitoredItem(nodeId) }, TimestampsToReturn.Both, null);
            Assert.True(Task.Run(grouped.Create).Wait(10000), "the create with two timestamp groups did not complete");

            // A recursive permission update passes over a child that another node manager holds.
            nodeManager.AddReference(server.Server.DefaultRequestContext, nodeId, ReferenceTypeIds.Organizes, false, ObjectIds.Server, false);
            nodeManager.SetNodePermissions(nodeId, nodeManager.GetNodePermission(nodeId), true);
        }
        finally
        {
            session.Disconnect();
        }
    }

    [UaTypeDefinition(NodeId = 58u)]
    private class LiveValue
    {
        [UaInstanceDeclaration(BrowseName = "live_s1_d1_dv1", NamespaceUri = "http://evritor.com/reviewer/")]
        public double Value { get; set; }
    }

    [UaTypeDefinition(NodeId = 58u)]
    private class WriteOnlyValue
    {
        [UaInstanceDeclaration(BrowseName = "wo_s1_d1_dv1", NamespaceUri = "http://evritor.com/reviewer/", AccessLevel = AccessLevels.CurrentWrite)]
        public double Value { get; set; }
    }
}
