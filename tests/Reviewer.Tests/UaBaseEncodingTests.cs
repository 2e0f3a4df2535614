/*
 * Round-trips an OPC UA WriteRequest through the SDK's BinaryEncoder and BinaryDecoder, and checks
 * that truncated, mislabelled or oversized input is refused with a StatusException carrying the
 * expected code. A few smaller pieces are covered as well: browse-path parsing, structure field
 * definitions, union base types and reference lookup. CreateWriteRequest builds the one request
 * the encoding tests share, while Encode and Decode wrap the encoder and decoder around byte
 * arrays with a given MessageContext, whose limits decide what the decoder accepts.
 */
using NormeTra.UaBase;
using Xunit;

namespace Reviewer.Tests;

public class UaBaseEncodingTests
{
    /// <summary>
    /// The request mixes a Guid token, a timestamp with milliseconds, numeric and string node ids,
    /// a double array with a non-Good status and picoseconds, and a string array, so each of these
    /// has to survive the round trip.
    /// </summary>
    private static WriteRequest CreateWriteRequest()
    {
        var request = new WriteRequest();
        request.RequestHeader = new RequestHeader
        {
            AuthenticationToken = new NodeId(Guid.Parse("7d2b0c56-0f3e-4e51-9d0a-3a1c5b2e9f10"), 1),
            Timestamp = new DateTime(2026, 12, 13, 10, 30, 0, 123, DateTimeKind.Utc),
            RequestHandle = 7,
            TimeoutHint = 15000,
            AuditEntryId = "line-1",
        };

        request.NodesToWrite.Add(new WriteValue
        {
            NodeId = new NodeId(5001, 2),
            AttributeId = Attributes.Value,
            Value = new DataValue(new Variant(new double[] { 1.5, 2.25, -3 }), new DateTime(2026, 12, 13, 10, 29, 59, DateTimeKind.Utc))
            {
                StatusCode = StatusCodes.UncertainLastUsableValue,
                SourcePicoseconds = 10,
            },
        });

        // null and "" have to stay distinct: the binary encoding writes a null string with length
        // -1 and an empty one with length 0; the word with a non-ASCII letter tests UTF-8.
        request.NodesToWrite.Add(new WriteValue
        {
            NodeId = new NodeId("Line1.Recipe", 3),
            AttributeId = Attributes.Value,
            IndexRange = "0:1",
            Value = new DataValue(new Variant(new[] { "Förderband", null, "" })),
        });

        return request;
    }

    private static byte[] Encode(IEncodeable message, MessageContext context)
    {
        using var stream = new MemoryStream();
        BinaryEncoder.EncodeMessage(message, stream, context);
        // ToArray copies the bytes out before the using block disposes the stream.
        return stream.ToArray();
    }

    private static IEncodeable Decode(byte[] bytes, MessageContext context)
    {
        using var decoder = new BinaryDecoder(bytes, context);
        return decoder.DecodeMessage(null);
    }

    [Fact]
    public void WriteRequestRoundTripsThroughTheBinaryEncoding()
    {
        var context = new MessageContext();
        WriteRequest sent = CreateWriteRequest();

        byte[] bytes = Encode(sent, context);

        // The message starts with the id of its binary encoding in the four-byte NodeId form.
        var encodingId = (uint)ObjectIds.WriteRequest_Encoding_DefaultBinary.Identifier;
        // Four-byte form: the 0x01 encoding byte, namespace 0, then the 16-bit id, low byte first.
        Assert.Equal(new byte[] { 0x01, 0x00, (byte)encodingId, (byte)(encodingId >> 8) }, bytes.Take(4).ToArray());

        var received = Assert.IsType<WriteRequest>(Decode(bytes, context));

        Assert.Equal(sent.RequestHeader.AuthenticationToken, received.RequestHeader.AuthenticationToken);
        // The timestamp keeps its 123 milliseconds, since the encoding counts time in
        // 100-nanosecond units.
        Assert.Equal(sent.RequestHeader.Timestamp, received.RequestHeader.Timestamp);
        Assert.Equal(7u, received.RequestHeader.RequestHandle);
        Assert.Equal("line-1", received.RequestHeader.AuditEntryId);
        Assert.Equal(2, received.NodesToWrite.Count);

        WriteValue first = received.NodesToWrite[0];
        Assert.Equal(new NodeId(5001, 2), first.NodeId);
        Assert.Equal(Attributes.Value, first.AttributeId);
        Assert.Equal(new double[] { 1.5, 2.25, -3 }, first.Value.WrappedValue.ToDoubleArray());
        Assert.Equal(BuiltInType.Double, first.Value.WrappedValue.TypeInfo.BuiltInType);
        Assert.Equal(ValueRanks.OneDimension, first.Value.WrappedValue.TypeInfo.ValueRank);
        Assert.Equal(StatusCodes.UncertainLastUsableValue, first.Value.StatusCode.Code);
        // SourceTimestamp is checked against the value that was sent, not against a literal.
        Assert.Equal(sent.NodesToWrite[0].Value.SourceTimestamp, first.Value.SourceTimestamp);
        Assert.Equal((ushort)10, first.Value.SourcePicoseconds);
        // ServerTimestamp was never set, so whatever default the sent value held must come back
        // unchanged.
        Assert.Equal(sent.NodesToWrite[0].Value.ServerTimestamp, first.Value.ServerTimestamp);

        WriteValue second = received.NodesToWrite[1];
        Assert.Equal(new NodeId("Line1.Recipe", 3), second.NodeId);
        Assert.Equal("0:1", second.IndexRange);
        Assert.Equal(new[] { "Förderband", null, "" }, second.Value.WrappedValue.ToStringArray());

        // Everything that went out comes back: the decoded request encodes to the same bytes.
        Assert.Equal(bytes, Encode(received, context));
    }

    [Fact]
    public void MalformedMessagesAreRefusedWithBadDecodingError()
    {
        var context = new MessageContext();
        byte[] bytes = Encode(CreateWriteRequest(), context);

        // A message cut short.
        var truncated = Assert.Throws<StatusException>(() => Decode(bytes.Take(bytes.Length - 3).ToArray(), context));
        // Dropping the last three bytes makes the decoder run past the end of its input.
        Assert.Equal(StatusCodes.BadDecodingError, truncated.StatusCode.Code);

        // A message whose type id is no known encoding (ns=0;i=1, the Boolean data type).
        byte[] unknownType = (byte[])bytes.Clone();
        // 0x00 switches the id to the two-byte NodeId form, whose single id byte is then the 0x01
        // at index 1; the rest of the message is unchanged.
        unknownType[0] = 0x00;
        unknownType[1] = 0x01;
        var unknown = Assert.Throws<StatusException>(() => Decode(unknownType, context));
        Assert.Equal(StatusCodes.BadDecodingError, unknown.StatusCode.Code);

        // A Variant with a built-in type id beyond DiagnosticInfo.
        using var decoder = new BinaryDecoder(new byte[] { 0x3F }, context);
        // The low six bits of a Variant's encoding byte hold its built-in type; 0x3F sets all six,
        // giving 63, while DiagnosticInfo is 25.
        var badVariant = Assert.Throws<StatusException>(() => decoder.ReadVariant(null));
        Assert.Equal(StatusCodes.BadDecodingError, badVariant.StatusCode.Code);
    }

    [Fact]
    public void InputBeyondTheContextLimitsIsRefusedWithBadEncodingLimitsExceeded()
    {
        // Encoded under the default limits, so only the decoding contexts below differ.
        byte[] bytes = Encode(CreateWriteRequest(), new MessageContext());

        // "Förderband" is longer than the strings this receiver accepts.
        var strings = Assert.Throws<StatusException>(() => Decode(bytes, new MessageContext { MaxStringLength = 8 }));
        // MaxStringLength 8 is below the ten characters (eleven UTF-8 bytes) of that word.
        Assert.Equal(StatusCodes.BadEncodingLimitsExceeded, strings.StatusCode.Code);

        // Two nodes to write is more than this receiver accepts in one array.
        var arrays = Assert.Throws<StatusException>(() => Decode(bytes, new MessageContext { MaxArrayLength = 1 }));
        // With a limit of 1 the three-element value arrays are over it as well, so this shows only
        // that some array trips the limit.
        Assert.Equal(StatusCodes.BadEncodingLimitsExceeded, arrays.StatusCode.Code);

        // A message larger than the receiver's message size.
        var messages = Assert.Throws<StatusException>(() => Decode(bytes, new MessageContext { MaxMessageSize = bytes.Length - 1 }));
        // The limit sits one byte below the encoded length, the largest limit that still has to
        // refuse the message.
        Assert.Equal(StatusCodes.BadEncodingLimitsExceeded, messages.StatusCode.Code);
    }

    [Fact]
    public void ABrowsePathWithRepeatedSlashesGivesTheSameNames()
    {
        // Empty segments from doubled slashes are dropped, so both paths give the same qualified
        // names.
        Assert.Equal(AbsoluteName.ToQualifiedNames("/Objects/Server"), AbsoluteName.ToQualifiedNames("//Objects//Server"));
    }

    [Fact]
    public void AStructureFieldOfOneOrMoreDimensionsWithoutArrayDimensionsIsAdded()
    {
        // A wire field description leaves ArrayDimensions empty.
        var definition = new GenericStructuredDataTypeDefinition { Name = "Recipe" };
        // The field has OneOrMoreDimensions and no ArrayDimensions; the second argument supplies
        // the field's type definition.
        definition.AddField(new StructureFieldDataType { Name = "Values", DataType = DataTypeIds.Double, ValueRank = ValueRanks.OneOrMoreDimensions },
            new GenericSimpleDataTypeDefinition("Double", DataTypeIds.Double, BuiltInType.Double));
        // The field is kept, and its ValueRank is unchanged.
        Assert.Equal(ValueRanks.OneOrMoreDimensions, Assert.Single(definition.Fields).ValueRank);
    }

    [Fact]
    public void AUnionWithSubtypedValuesWithoutASuperTypeDerivesFromUnion()
    {
        var settings = new StructureDefinitionSettings { Type = StructureType.UnionWithSubtypedValues };
        // The settings set no base type; Body is cast to the structure definition it holds.
        var definition = (StructureDefinitionDataType)settings.ToExtensionObject(RequestEncoding.Binary).Body;
        Assert.Equal(DataTypeIds.Union, definition.BaseDataType);
    }

    [Fact]
    public void ReferencesOfOneTypeAreFoundWithoutTheOtherTypesToTheSameTarget()
    {
        // An area that organizes an object and is also its notifier.
        var area = new ReferenceTable();
        var tank = new ExpandedNodeId(5002u, (ushort)2);
        // Both references point forward to the same target.
        area.Add(ReferenceTypeIds.Organizes, false, tank, true);
        area.Add(ReferenceTypeIds.HasNotifier, false, tank, true);

        // Looking up HasNotifier must return exactly one reference, not also the Organizes one to
        // the same tank.
        ReferenceNode notifier = Assert.Single(area.Find(ReferenceTypeIds.HasNotifier, false, false, null));
        Assert.Equal(ReferenceTypeIds.HasNotifier, notifier.ReferenceTypeId);
    }
}
