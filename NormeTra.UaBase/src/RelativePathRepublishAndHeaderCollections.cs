#region Using Directives
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
#endregion

namespace NormeTra.UaBase
{
    #region RelativePathElementCollection Class
    #if (!OPCUA_EXCLUDE_RelativePathElement)
    /// <summary>
    /// A collection of RelativePathElement objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfRelativePathElement", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "RelativePathElement")]
    public class RelativePathElementCollection : List<RelativePathElement>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection with default values.
        /// </summary>
        public RelativePathElementCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public RelativePathElementCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        public RelativePathElementCollection(IEnumerable<RelativePathElement> collection) : base(collection) {}
        #endregion

        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator RelativePathElementCollection(RelativePathElement[] values)
        {
            if (values != null)
            {
                return new RelativePathElementCollection(values);
            }

            return new RelativePathElementCollection();
        }

        /// <summary>
        /// Converts a collectiion to an array.
        /// </summary>
        public static explicit operator RelativePathElement[](RelativePathElementCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            RelativePathElementCollection clone = new RelativePathElementCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((RelativePathElement)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region RepublishRequestCollection Class
    #if (!OPCUA_EXCLUDE_RepublishRequest)
    /// <summary>
    /// A collection of RepublishRequest objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfRepublishRequest", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "RepublishRequest")]
    public class RepublishRequestCollection : List<RepublishRequest>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection with default values.
        /// </summary>
        public RepublishRequestCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public RepublishRequestCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        public RepublishRequestCollection(IEnumerable<RepublishRequest> collection) : base(collection) {}
        #endregion

        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator RepublishRequestCollection(RepublishRequest[] values)
        {
            if (values != null)
            {
                return new RepublishRequestCollection(values);
            }

            return new RepublishRequestCollection();
        }

        /// <summary>
        /// Converts a collectiion to an array.
        /// </summary>
        public static explicit operator RepublishRequest[](RepublishRequestCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            RepublishRequestCollection clone = new RepublishRequestCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((RepublishRequest)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region RepublishResponseCollection Class
    #if (!OPCUA_EXCLUDE_RepublishResponse)
    /// <summary>
    /// A collection of RepublishResponse objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfRepublishResponse", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "RepublishResponse")]
    public class RepublishResponseCollection : List<RepublishResponse>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection with default values.
        /// </summary>
        public RepublishResponseCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public RepublishResponseCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        public RepublishResponseCollection(IEnumerable<RepublishResponse> collection) : base(collection) {}
        #endregion

        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator RepublishResponseCollection(RepublishResponse[] values)
        {
            if (values != null)
            {
                return new RepublishResponseCollection(values);
            }

            return new RepublishResponseCollection();
        }

        /// <summary>
        /// Converts a collectiion to an array.
        /// </summary>
        public static explicit operator RepublishResponse[](RepublishResponseCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            RepublishResponseCollection clone = new RepublishResponseCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((RepublishResponse)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region RequestHeaderCollection Class
    #if (!OPCUA_EXCLUDE_RequestHeader)
    /// <summary>
    /// A collection of RequestHeader objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfRequestHeader", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "RequestHeader")]
    public class RequestHeaderCollection : List<RequestHeader>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection with default values.
        /// </summary>
        public RequestHeaderCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public RequestHeaderCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        public RequestHeaderCollection(IEnumerable<RequestHeader> collection) : base(collection) {}
        #endregion

        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator RequestHeaderCollection(RequestHeader[] values)
        {
            if (values != null)
            {
                return new RequestHeaderCollection(values);
            }

            return new RequestHeaderCollection();
        }

        /// <summary>
        /// Converts a collectiion to an array.
        /// </summary>
        public static explicit operator RequestHeader[](RequestHeaderCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            RequestHeaderCollection clone = new RequestHeaderCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((RequestHeader)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region ResponseHeaderCollection Class
    #if (!OPCUA_EXCLUDE_ResponseHeader)
    /// <summary>
    /// A collection of ResponseHeader objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfResponseHeader", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "ResponseHeader")]
    public class ResponseHeaderCollection : List<ResponseHeader>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection with default values.
        /// </summary>
        public ResponseHeaderCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public ResponseHeaderCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        public ResponseHeaderCollection(IEnumerable<ResponseHeader> collection) : base(collection) {}
        #endregion

        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator ResponseHeaderCollection(ResponseHeader[] values)
        {
            if (values != null)
            {
                return new ResponseHeaderCollection(values);
            }

            return new ResponseHeaderCollection();
        }

        /// <summary>
        /// Converts a collectiion to an array.
        /// </summary>
        public static explicit operator ResponseHeader[](ResponseHeaderCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            ResponseHeaderCollection clone = new ResponseHeaderCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((ResponseHeader)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion
}
