#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Collections;

#endregion

namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection of CreateSessionRequest objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfCreateSessionRequest", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "CreateSessionRequest")]
    public class CreateSessionRequestCollection : List<CreateSessionRequest>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public CreateSessionRequestCollection()
        {
        }

        /// <summary>
        /// Initializes the collection with a size.
        /// </summary>
        public CreateSessionRequestCollection(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// Initializes the collection with an IEnumerable.
        /// </summary>
        public CreateSessionRequestCollection(IEnumerable<CreateSessionRequest> collection) : base(collection)
        {
        }
        #endregion
        
        #region Public Methods
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator CreateSessionRequestCollection(CreateSessionRequest[] values)
        {
            // A null array yields an empty collection, never null, so callers can enumerate the
            // result without a null check.
            if (values != null)
            {
                return new CreateSessionRequestCollection(values);
            }

            return new CreateSessionRequestCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator CreateSessionRequest[](CreateSessionRequestCollection values)
        {
            // Unlike the implicit conversion, this direction keeps null: a null collection becomes
            // a null array rather than an empty one, so a round trip from null array to collection
            // and back gives an empty array, not null.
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
            // Presizing to Count avoids regrowth while copying; a collection of zero items yields
            // an empty clone.
            CreateSessionRequestCollection clone = new CreateSessionRequestCollection(Count);
            
            for (int ii = 0; ii < Count; ii++)
            {
                // Each element is copied through TypeUtils.Clone and cast back, so the clone does
                // not share item instances with this collection; the cast assumes that call
                // returns the same element type.
                clone.Add((CreateSessionRequest)TypeUtils.Clone(this[ii]));
            }
            
            return clone;
        }
        #endregion
    }

    /// <summary>
    /// A collection of CreateSessionResponse objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfCreateSessionResponse", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "CreateSessionResponse")]
    public class CreateSessionResponseCollection : List<CreateSessionResponse>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public CreateSessionResponseCollection()
        {
        }

        /// <summary>
        /// Initializes the collection with a size.
        /// </summary>
        public CreateSessionResponseCollection(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// Initializes the collection with an IEnumerable.
        /// </summary>
        public CreateSessionResponseCollection(IEnumerable<CreateSessionResponse> collection) : base(collection)
        {
        }
        #endregion
        
        #region Public Methods
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator CreateSessionResponseCollection(CreateSessionResponse[] values)
        {
            // A null array yields an empty collection, never null, so callers can enumerate the
            // result without a null check.
            if (values != null)
            {
                return new CreateSessionResponseCollection(values);
            }

            return new CreateSessionResponseCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator CreateSessionResponse[](CreateSessionResponseCollection values)
        {
            // A null collection becomes a null array rather than an empty one, so this direction
            // is not the inverse of the implicit conversion for null.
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
            CreateSessionResponseCollection clone = new CreateSessionResponseCollection(Count);
            
            for (int ii = 0; ii < Count; ii++)
            {
                // Each element is copied through TypeUtils.Clone and cast back, so the clone does
                // not share item instances with this collection.
                clone.Add((CreateSessionResponse)TypeUtils.Clone(this[ii]));
            }
            
            return clone;
        }
        #endregion
    }

    /// <summary>
    /// A collection of CreateSubscriptionRequest objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfCreateSubscriptionRequest", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "CreateSubscriptionRequest")]
    public class CreateSubscriptionRequestCollection : List<CreateSubscriptionRequest>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public CreateSubscriptionRequestCollection()
        {
        }

        /// <summary>
        /// Initializes the collection with a size.
        /// </summary>
        public CreateSubscriptionRequestCollection(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// Initializes the collection with an IEnumerable.
        /// </summary>
        public CreateSubscriptionRequestCollection(IEnumerable<CreateSubscriptionRequest> collection) : base(collection)
        {
        }
        #endregion
        
        #region Public Methods
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator CreateSubscriptionRequestCollection(CreateSubscriptionRequest[] values)
        {
            // A null array yields an empty collection, never null, so callers can enumerate the
            // result without a null check.
            if (values != null)
            {
                return new CreateSubscriptionRequestCollection(values);
            }

            return new CreateSubscriptionRequestCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator CreateSubscriptionRequest[](CreateSubscriptionRequestCollection values)
        {
            // A null collection becomes a null array rather than an empty one, so this direction
            // is not the inverse of the implicit conversion for null.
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
            CreateSubscriptionRequestCollection clone = new CreateSubscriptionRequestCollection(Count);
            
            for (int ii = 0; ii < Count; ii++)
            {
                // Each element is copied through TypeUtils.Clone and cast back, so the clone does
                // not share item instances with this collection.
                clone.Add((CreateSubscriptionRequest)TypeUtils.Clone(this[ii]));
            }
            
            return clone;
        }
        #endregion
    }
}
