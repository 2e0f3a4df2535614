using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

using NormeTra.UaBase;

namespace NormeTra.UaBase
{
    #region UserIdentityToken Class
    #if (!OPCUA_EXCLUDE_UserIdentityToken)
    /// <summary>
    /// A token representing a user identity.
    /// </summary>
    [DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
    public class UserIdentityToken : IEncodeable, ICloneable
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public UserIdentityToken()
        {
            Initialize();
        }

        /// <summary>
        /// Called when the object is constructed during deserialization.
        /// </summary>
        [OnDeserializing]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }

        /// <summary>
        /// Sets private members to default values.
        /// </summary>
        private void Initialize()
        {
            m_policyId = null;
        }
        #endregion
        #region Public Properties
        /// <summary>
        /// The user identity policy that the server requires.
        /// </summary>
        [DataMember(Name="PolicyId", IsRequired=false, Order=1)]
        public string PolicyId
        {
            get { return m_policyId;  }
            set { m_policyId = value; }
        }
        #endregion

        #region IEncodeable Members
        /// <summary>
        /// The id of the type encoded in the NodeId format for binary or text.
        /// </summary>
        public virtual ExpandedNodeId TypeId => DataTypeIds.UserIdentityToken;

        /// <summary>
        /// The id used to identify the NodeId the encoder supplied by the serialization layer.
        /// </summary>
        public virtual ExpandedNodeId BinaryEncodingId => NodeId.Null;

        /// <summary>
        /// The id of the XML encoding of the object.
        /// </summary>
        public virtual ExpandedNodeId XmlEncodingId => NodeId.Null;

        /// <summary>
        /// Encodes the object with the encoder.
        /// </summary>
        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

            encoder.WriteString("PolicyId", PolicyId);

            encoder.PopNamespace();
        }

        /// <summary>
        /// Decodes the object with the decoder.
        /// </summary>
        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");
            PolicyId = decoder.ReadString("PolicyId");
            decoder.PopNamespace();
        }

        /// <summary>
        /// Determines whether the specified object is equal.
        /// </summary>
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            UserIdentityToken value = encodeable as UserIdentityToken;

            if (value == null)
            {
                return false;
            }

            if (!TypeUtils.IsEqual(m_policyId, value.m_policyId)) return false;

            return true;
        }

        /// <summary>
        /// Creates a deep copy of the object.
        /// </summary>
        public virtual object Clone()
        {
            UserIdentityToken clone = (UserIdentityToken)base.MemberwiseClone();
            clone.m_policyId = (string)TypeUtils.Clone(m_policyId);
            return clone;
        }
        #endregion

        #region Security Members
        /// <summary>
        /// Arbitrary data attached to the token by the application.
        /// </summary>
        public object UserData { get; set; }

        /// <summary>
        /// Encrypts the token. The base token has nothing to encrypt.
        /// </summary>
        public virtual void Encrypt(ISecurityProvider provider, ICertificate certificate, byte[] receiverNonce, string securityPolicyUri)
        {
        }

        /// <summary>
        /// Decrypts the token. The base token has nothing to decrypt.
        /// </summary>
        public virtual void Decrypt(ISecurityProvider provider, ICertificate certificate, byte[] receiverNonce, string securityPolicyUri)
        {
        }

        /// <summary>
        /// Signs the data. The base token returns an empty signature.
        /// </summary>
        public virtual SignatureData Sign(ISecurityProvider provider, byte[] dataToSign, string securityPolicyUri)
        {
            return new SignatureData();
        }

        /// <summary>
        /// Verifies the signature. The base token accepts any signature.
        /// </summary>
        public virtual bool Verify(ISecurityProvider provider, byte[] dataToVerify, SignatureData signatureData, string securityPolicyUri)
        {
            return true;
        }
        #endregion

        #region Private Fields
        private string m_policyId;
        #endregion
    }
    #endif
    #endregion

    #region UserIdentityTokenCollection Class
    #if (!OPCUA_EXCLUDE_UserIdentityTokenCollection)
    /// <summary>
    /// A collection of UserIdentityToken objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfUserIdentityToken", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "UserIdentityToken")]
    public class UserIdentityTokenCollection : List<UserIdentityToken>, ICloneable
    {
        #region Public Methods
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public UserIdentityTokenCollection() {}
        
        /// <summary>
        /// Initializes an empty collection with initial capacity.
        /// </summary>
        public UserIdentityTokenCollection(int capacity) : base(capacity) { }

        /// <summary>
        /// Initializes the collection from another collection.
        /// </summary>
        public UserIdentityTokenCollection(IEnumerable<UserIdentityToken> collection) : base(collection) { }

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator UserIdentityTokenCollection(UserIdentityToken[] values)
        {
            if (values != null)
            {
                return new UserIdentityTokenCollection(values);
            }

            return new UserIdentityTokenCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator UserIdentityToken[](UserIdentityTokenCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            UserIdentityTokenCollection clone = new UserIdentityTokenCollection(this.Count);

            for (int ii = 0; ii < Count; ii++)
            {
                clone.Add((UserIdentityToken)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region AnonymousIdentityTokenCollection Class
    #if (!OPCUA_EXCLUDE_AnonymousIdentityTokenCollection)
    /// <summary>
    /// A collection of AnonymousIdentityToken objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfAnonymousIdentityToken", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "AnonymousIdentityToken")]
    public class AnonymousIdentityTokenCollection : List<AnonymousIdentityToken>, ICloneable
    {
        #region Public Methods
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public AnonymousIdentityTokenCollection() {}
        
        /// <summary>
        /// Initializes an empty collection with initial capacity.
        /// </summary>
        public AnonymousIdentityTokenCollection(int capacity) : base(capacity) { }

        /// <summary>
        /// Initializes the collection from another collection.
        /// </summary>
        public AnonymousIdentityTokenCollection(IEnumerable<AnonymousIdentityToken> collection) : base(collection) { }

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator AnonymousIdentityTokenCollection(AnonymousIdentityToken[] values)
        {
            if (values != null)
            {
                return new AnonymousIdentityTokenCollection(values);
            }

            return new AnonymousIdentityTokenCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator AnonymousIdentityToken[](AnonymousIdentityTokenCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            AnonymousIdentityTokenCollection clone = new AnonymousIdentityTokenCollection(this.Count);

            for (int ii = 0; ii < Count; ii++)
            {
                clone.Add((AnonymousIdentityToken)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion
}
