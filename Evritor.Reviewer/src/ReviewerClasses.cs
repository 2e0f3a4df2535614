#pragma warning disable 1591

namespace Evritor.Reviewer
{
    #region ReviewerModbusDataValueCollection Class
    #if (!OPCUA_EXCLUDE_ReviewerModbusDataValueCollection)
    /// <summary>
    /// A collection of ReviewerModbusDataValue objects.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContract(Name = "ListOfReviewerModbusDataValue", Namespace = "http://evritor.com/reviewer/", ItemName = "ReviewerModbusDataValue")]
    public class ReviewerModbusDataValueCollection : System.Collections.Generic.List<ReviewerModbusDataValue>, System.ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public ReviewerModbusDataValueCollection() { }

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public ReviewerModbusDataValueCollection(int capacity) : base(capacity) { }

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public ReviewerModbusDataValueCollection(System.Collections.Generic.IEnumerable<ReviewerModbusDataValue> collection) : base(collection) { }
        #endregion

        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator ReviewerModbusDataValueCollection(ReviewerModbusDataValue[] values)
        {
            if (values != null)
            {
                return new ReviewerModbusDataValueCollection(values);
            }

            return new ReviewerModbusDataValueCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator ReviewerModbusDataValue[](ReviewerModbusDataValueCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
        #endregion

        #region IClonable Members
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            var clone = new ReviewerModbusDataValueCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((ReviewerModbusDataValue)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region ReviewerModbusGroupResponseCollection Class
    #if (!OPCUA_EXCLUDE_ReviewerModbusGroupResponseCollection)
    /// <summary>
    /// A collection of ReviewerModbusGroupResponse objects.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContract(Name = "ListOfReviewerModbusGroupResponse", Namespace = "http://evritor.com/reviewer/", ItemName = "ReviewerModbusGroupResponse")]
    public class ReviewerModbusGroupResponseCollection : System.Collections.Generic.List<ReviewerModbusGroupResponse>, System.ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public ReviewerModbusGroupResponseCollection() { }

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public ReviewerModbusGroupResponseCollection(int capacity) : base(capacity) { }

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public ReviewerModbusGroupResponseCollection(System.Collections.Generic.IEnumerable<ReviewerModbusGroupResponse> collection) : base(collection) { }
        #endregion

        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator ReviewerModbusGroupResponseCollection(ReviewerModbusGroupResponse[] values)
        {
            if (values != null)
            {
                return new ReviewerModbusGroupResponseCollection(values);
            }

            return new ReviewerModbusGroupResponseCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator ReviewerModbusGroupResponse[](ReviewerModbusGroupResponseCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
        #endregion

        #region IClonable Members
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            var clone = new ReviewerModbusGroupResponseCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((ReviewerModbusGroupResponse)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region ReviewerModbusInstrumentConfigCollection Class
    #if (!OPCUA_EXCLUDE_ReviewerModbusInstrumentConfigCollection)
    /// <summary>
    /// A collection of ReviewerModbusInstrumentConfig objects.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContract(Name = "ListOfReviewerModbusInstrumentConfig", Namespace = "http://evritor.com/reviewer/", ItemName = "ReviewerModbusInstrumentConfig")]
    public class ReviewerModbusInstrumentConfigCollection : System.Collections.Generic.List<ReviewerModbusInstrumentConfig>, System.ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public ReviewerModbusInstrumentConfigCollection() { }

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public ReviewerModbusInstrumentConfigCollection(int capacity) : base(capacity) { }

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public ReviewerModbusInstrumentConfigCollection(System.Collections.Generic.IEnumerable<ReviewerModbusInstrumentConfig> collection) : base(collection) { }
        #endregion

        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator ReviewerModbusInstrumentConfigCollection(ReviewerModbusInstrumentConfig[] values)
        {
            if (values != null)
            {
                return new ReviewerModbusInstrumentConfigCollection(values);
            }

            return new ReviewerModbusInstrumentConfigCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator ReviewerModbusInstrumentConfig[](ReviewerModbusInstrumentConfigCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
        #endregion

        #region IClonable Members
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            var clone = new ReviewerModbusInstrumentConfigCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((ReviewerModbusInstrumentConfig)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region ReviewerModbusInstrumentResponseCollection Class
    #if (!OPCUA_EXCLUDE_ReviewerModbusInstrumentResponseCollection)
    /// <summary>
    /// A collection of ReviewerModbusInstrumentResponse objects.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContract(Name = "ListOfReviewerModbusInstrumentResponse", Namespace = "http://evritor.com/reviewer/", ItemName = "ReviewerModbusInstrumentResponse")]
    public class ReviewerModbusInstrumentResponseCollection : System.Collections.Generic.List<ReviewerModbusInstrumentResponse>, System.ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public ReviewerModbusInstrumentResponseCollection() { }

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public ReviewerModbusInstrumentResponseCollection(int capacity) : base(capacity) { }

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public ReviewerModbusInstrumentResponseCollection(System.Collections.Generic.IEnumerable<ReviewerModbusInstrumentResponse> collection) : base(collection) { }
        #endregion

        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator ReviewerModbusInstrumentResponseCollection(ReviewerModbusInstrumentResponse[] values)
        {
            if (values != null)
            {
                return new ReviewerModbusInstrumentResponseCollection(values);
            }

            return new ReviewerModbusInstrumentResponseCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator ReviewerModbusInstrumentResponse[](ReviewerModbusInstrumentResponseCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
        #endregion

        #region IClonable Members
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            var clone = new ReviewerModbusInstrumentResponseCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((ReviewerModbusInstrumentResponse)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region ReviewerModbusMessageCollection Class
    #if (!OPCUA_EXCLUDE_ReviewerModbusMessageCollection)
    /// <summary>
    /// A collection of ReviewerModbusMessage objects.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContract(Name = "ListOfReviewerModbusMessage", Namespace = "http://evritor.com/reviewer/", ItemName = "ReviewerModbusMessage")]
    public class ReviewerModbusMessageCollection : System.Collections.Generic.List<ReviewerModbusMessage>, System.ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public ReviewerModbusMessageCollection() { }

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public ReviewerModbusMessageCollection(int capacity) : base(capacity) { }

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public ReviewerModbusMessageCollection(System.Collections.Generic.IEnumerable<ReviewerModbusMessage> collection) : base(collection) { }
        #endregion

        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator ReviewerModbusMessageCollection(ReviewerModbusMessage[] values)
        {
            if (values != null)
            {
                return new ReviewerModbusMessageCollection(values);
            }

            return new ReviewerModbusMessageCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator ReviewerModbusMessage[](ReviewerModbusMessageCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
        #endregion

        #region IClonable Members
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            var clone = new ReviewerModbusMessageCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((ReviewerModbusMessage)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region ReviewerSegmentConfigCollection Class
    #if (!OPCUA_EXCLUDE_ReviewerSegmentConfigCollection)
    /// <summary>
    /// A collection of ReviewerSegmentConfig objects.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContract(Name = "ListOfReviewerSegmentConfig", Namespace = "http://evritor.com/reviewer/", ItemName = "ReviewerSegmentConfig")]
    public class ReviewerSegmentConfigCollection : System.Collections.Generic.List<ReviewerSegmentConfig>, System.ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public ReviewerSegmentConfigCollection() { }

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public ReviewerSegmentConfigCollection(int capacity) : base(capacity) { }

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public ReviewerSegmentConfigCollection(System.Collections.Generic.IEnumerable<ReviewerSegmentConfig> collection) : base(collection) { }
        #endregion

        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator ReviewerSegmentConfigCollection(ReviewerSegmentConfig[] values)
        {
            if (values != null)
            {
                return new ReviewerSegmentConfigCollection(values);
            }

            return new ReviewerSegmentConfigCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator ReviewerSegmentConfig[](ReviewerSegmentConfigCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
        #endregion

        #region IClonable Members
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            var clone = new ReviewerSegmentConfigCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((ReviewerSegmentConfig)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region WasIsCollection Class
    #if (!OPCUA_EXCLUDE_WasIsCollection)
    /// <summary>
    /// A collection of WasIs objects.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContract(Name = "ListOfWasIs", Namespace = "http://evritor.com/reviewer/", ItemName = "WasIs")]
    public class WasIsCollection : System.Collections.Generic.List<WasIs>, System.ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public WasIsCollection() { }

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public WasIsCollection(int capacity) : base(capacity) { }

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public WasIsCollection(System.Collections.Generic.IEnumerable<WasIs> collection) : base(collection) { }
        #endregion

        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator WasIsCollection(WasIs[] values)
        {
            if (values != null)
            {
                return new WasIsCollection(values);
            }

            return new WasIsCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator WasIs[](WasIsCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
        #endregion

        #region IClonable Members
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            var clone = new WasIsCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((WasIs)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region EncodeableTypes Class
    /// <summary>
    /// Registers the encodeable types provided with the server.
    /// </summary>
    public class EncodeableTypes
    {
        #region Public Static Methods
        /// <summary>
        /// Registers the encodeable types provided with the server with the specified context.
        /// </summary>
        public static void RegisterEncodeableTypes(NormeTra.UaBase.MessageContext context)
        {
            context.Factory.AddEncodeableType(typeof(ReviewerBatch));
            context.Factory.AddEncodeableType(typeof(ReviewerBatchField));
            context.Factory.AddEncodeableType(typeof(ReviewerBatchPhase));
            context.Factory.AddEncodeableType(typeof(ReviewerBatchStatus));
            context.Factory.AddEncodeableType(typeof(ReviewerChannelABBlock));
            context.Factory.AddEncodeableType(typeof(ReviewerChannelConfig));
            context.Factory.AddEncodeableType(typeof(ReviewerChannelSample));
            context.Factory.AddEncodeableType(typeof(ReviewerChannelSampleMinMax));
            context.Factory.AddEncodeableType(typeof(ReviewerEvent));
            context.Factory.AddEncodeableType(typeof(ReviewerMessage));
            context.Factory.AddEncodeableType(typeof(ReviewerModbusAlarmConfig));
            context.Factory.AddEncodeableType(typeof(ReviewerModbusAlarmResponse));
            context.Factory.AddEncodeableType(typeof(ReviewerModbusBatchFieldResponse));
            context.Factory.AddEncodeableType(typeof(ReviewerModbusChannelConfig));
            context.Factory.AddEncodeableType(typeof(ReviewerModbusChannelResponse));
            context.Factory.AddEncodeableType(typeof(ReviewerModbusDataValue));
            context.Factory.AddEncodeableType(typeof(ReviewerModbusGroupResponse));
            context.Factory.AddEncodeableType(typeof(ReviewerModbusInstrumentConfig));
            context.Factory.AddEncodeableType(typeof(ReviewerModbusInstrumentResponse));
            context.Factory.AddEncodeableType(typeof(ReviewerModbusMessage));
            context.Factory.AddEncodeableType(typeof(ReviewerSegmentConfig));
            context.Factory.AddEncodeableType(typeof(WasIs));
        }
        #endregion
    }
    #endregion
}
