// The OPC UA client of the UaServer tests (tests/Reviewer.Tests/UaServerTests.cs): a node-opcua
// client that connects to the endpoint URL given on the command line without security, reads the
// server's Server_ServerStatus_CurrentTime (i=2258), reads a node that does not exist
// (ns=0;i=999999) and browses the Objects folder (i=85). It prints one JSON line with the results
// and exits with 0, or prints the error and exits with 1.
const { OPCUAClient, MessageSecurityMode, SecurityPolicy, AttributeIds, BrowseDirection } = require("node-opcua");

const endpointUrl = process.argv[2];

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
    const session = await client.createSession();

    const dataValue = await session.read({ nodeId: "i=2258", attributeId: AttributeIds.Value });
    const unknown = await session.read({ nodeId: "i=999999", attributeId: AttributeIds.Value });
    const browseResult = await session.browse({
        nodeId: "i=85",
        browseDirection: BrowseDirection.Forward,
        includeSubtypes: true,
        resultMask: 63,
    });

    console.log(JSON.stringify({
        currentTime: {
            statusCode: dataValue.statusCode.name,
            dataType: dataValue.value.dataType,
            value: dataValue.value.value instanceof Date ? dataValue.value.value.toISOString() : String(dataValue.value.value),
        },
        unknownNode: { statusCode: unknown.statusCode.name },
        browse: {
            statusCode: browseResult.statusCode.name,
            references: browseResult.references.map((r) => ({
                nodeId: r.nodeId.toString(),
                browseName: r.browseName.toString(),
                referenceTypeId: r.referenceTypeId.toString(),
            })),
        },
    }));

    await session.close();
    await client.disconnect();
    process.exit(0);
})().catch((err) => {
    console.error(err && err.stack ? err.stack : String(err));
    process.exit(1);
});
