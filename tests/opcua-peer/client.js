// The OPC UA client of the UaServer tests (tests/Reviewer.Tests/UaServerTests.cs): a node-opcua
// client that connects to the endpoint URL given on the command line without security, reads the
// server's Server_ServerStatus_CurrentTime (i=2258), reads a node that does not exist
// (ns=0;i=999999), releases an unknown history continuation point without history read details
// and browses the Objects folder (i=85). Given a user name and password after the
// URL it opens the session as that user, else anonymously. It walks the nodes of the server's own
// namespaces below the Objects folder and reads each variable's value (the Reviewer tree of the
// OpcUaService tests). It prints one JSON line with the results and exits with 0, or prints the
// error and exits with 1.
const { OPCUAClient, MessageSecurityMode, SecurityPolicy, AttributeIds, BrowseDirection, NodeClass, UserTokenType, HistoryReadRequest } = require("node-opcua");

const [endpointUrl, userName, password] = process.argv.slice(2);

(async () => {
    const client = OPCUAClient.create({
        applicationName: "ReviewerUaServerTest",
        securityMode: MessageSecurityMode.None,
        securityPolicy: SecurityPolicy.None,
        endpointMustExist: false,
        connectionStrategy: { maxRetry: 0 },
        requestedSessionTimeout: 60000,
    });

    await client.connect(endpointUrl);
    const session = await client.createSession(userName ? { type: UserTokenType.UserName, userName, password } : undefined);

    const dataValue = await session.read({ nodeId: "i=2258", attributeId: AttributeIds.Value });
    const unknown = await session.read({ nodeId: "i=999999", attributeId: AttributeIds.Value });
    const release = await session.historyRead(new HistoryReadRequest({
        releaseContinuationPoints: true,
        nodesToRead: [{ nodeId: "i=2258", continuationPoint: Buffer.alloc(16) }],
    })).then((response) => response.results[0].statusCode.name, (err) => String(err.message || err));
    const browseResult = await session.browse({
        nodeId: "i=85",
        browseDirection: BrowseDirection.Forward,
        includeSubtypes: true,
        resultMask: 63,
    });

    const tree = [];
    const walk = async (nodeId, path, depth) => {
        const result = await session.browse({ nodeId, browseDirection: BrowseDirection.Forward, referenceTypeId: "i=33", includeSubtypes: true, resultMask: 63 });
        for (const r of result.references) {
            const id = r.nodeId.toString();
            if (r.nodeId.namespace === 0 || tree.some((n) => n.nodeId === id) || tree.length >= 2000) continue;
            const node = { nodeId: id, path: path + "/" + r.displayName.text, nodeClass: NodeClass[r.nodeClass] };
            tree.push(node);
            if (r.nodeClass === NodeClass.Variable) {
                const value = await session.read({ nodeId: r.nodeId, attributeId: AttributeIds.Value });
                node.statusCode = value.statusCode.name;
                node.value = value.value.value === null ? null : String(value.value.value);
            } else if (depth < 10) {
                await walk(r.nodeId, node.path, depth + 1);
            }
        }
    };
    await walk("i=85", "", 0);

    console.log(JSON.stringify({
        currentTime: {
            statusCode: dataValue.statusCode.name,
            dataType: dataValue.value.dataType,
            value: dataValue.value.value instanceof Date ? dataValue.value.value.toISOString() : String(dataValue.value.value),
        },
        unknownNode: { statusCode: unknown.statusCode.name },
        releaseContinuationPoint: release,
        browse: {
            statusCode: browseResult.statusCode.name,
            references: browseResult.references.map((r) => ({
                nodeId: r.nodeId.toString(),
                browseName: r.browseName.toString(),
                referenceTypeId: r.referenceTypeId.toString(),
            })),
        },
        tree,
    }));

    await session.close();
    await client.disconnect();
    process.exit(0);
})().catch((err) => {
    console.error(err && err.stack ? err.stack : String(err));
    process.exit(1);
});
