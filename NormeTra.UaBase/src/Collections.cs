/*
 * Defines fifteen list types, each a List<T> of one element type, that the DataContractSerializer
 * can read and write as named XML collections and that convert to and from plain arrays. Every
 * class has the same shape: three constructors that pass straight to List<T>, an implicit
 * conversion from an array that turns a null array into an empty list, an explicit conversion back
 * to an array that keeps null as null, and a Clone that builds a new list of the same size by
 * passing each element through TypeUtils.Clone. The classes share no state and need no call order.
 * A round trip from a null array through a collection and back gives an empty array, not null.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The attribute gives the DataContractSerializer the XML name ListOfMonitoringMode, the
    /// namespace it belongs to, and the element name MonitoringMode for each entry. Changing any of
    /// these strings changes the XML this list reads and writes, so data written under the old
    /// names would no longer match.
    /// </summary>
    [CollectionDataContract(Name = "ListOfMonitoringMode", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="MonitoringMode")]
    public class MonitoringModeCollection : List<MonitoringMode>, ICloneable
    {
        #region Public Members
        /// <summary>
        /// Starts empty with the default List&lt;T&gt; capacity; elements are added later through
        /// the inherited List&lt;T&gt; members.
        /// </summary>
        public MonitoringModeCollection() : base()
        {
        }

        /// <summary>
        /// Reserves room for capacity elements so that many Add calls do not regrow the backing
        /// array; List&lt;T&gt; throws ArgumentOutOfRangeException if capacity is negative.
        /// </summary>
        public MonitoringModeCollection(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// Copies the elements of collection in their enumeration order. List&lt;T&gt; throws
        /// ArgumentNullException if collection is null, which is why the array conversion below
        /// checks for null before calling it.
        /// </summary>
        public MonitoringModeCollection(IEnumerable<MonitoringMode> collection) : base(collection)
        {
        }
        
        /// <summary>
        /// Lets an array be assigned where this collection is expected, without a cast. A
        /// three-element array yields a collection with Count 3 in the same order; a null array
        /// yields an empty collection, so the result is never null.
        /// </summary>
        public static implicit operator MonitoringModeCollection(MonitoringMode[] values)
        {
            if (values != null)
            {
                return new MonitoringModeCollection(values);
            }

            return new MonitoringModeCollection();
        }

        /// <summary>
        /// Needs an explicit cast. Unlike the conversion above, a null collection maps back to null
        /// rather than to an empty array.
        /// </summary>
        public static explicit operator MonitoringMode[](MonitoringModeCollection values)
        {
            if (values != null)
            {
                // ToArray copies into a new array, so writing to the returned array leaves this
                // collection unchanged.
                return values.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Satisfies ICloneable, so the result is typed object and callers must cast it back to
        /// MonitoringModeCollection.
        /// </summary>
        public object Clone()
        {
            // Sizing the new list to Count up front means the Add calls below never grow it; for
            // Count 0 the loop is skipped and an empty list is returned.
            MonitoringModeCollection clone = new MonitoringModeCollection(this.Count);

            for (int ii = 0; ii < Count; ii++)
            {
                // Each element goes through TypeUtils.Clone and is cast back; the cast throws
                // InvalidCastException if that call returns an object of another type.
                clone.Add((MonitoringMode)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }

    #region NodeAttributesMask Collection Class
    /// <summary>
    /// A collection of NodeAttributesMask objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfNodeAttributesMask", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="NodeAttributesMask")]
    public class NodeAttributesMaskCollection : List<NodeAttributesMask>, ICloneable
    {
        #region Public Members
        public NodeAttributesMaskCollection() : base()
        {
        }

        public NodeAttributesMaskCollection(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// Accepts any sequence, not only arrays, and copies each element in order.
        /// </summary>
        public NodeAttributesMaskCollection(IEnumerable<NodeAttributesMask> collection) : base(collection)
        {
        }
        
        /// <summary>
        /// Gives null a safe path: a null array yields an empty collection instead of reaching the
        /// constructor above, which would throw.
        /// </summary>
        public static implicit operator NodeAttributesMaskCollection(NodeAttributesMask[] values)
        {
            if (values != null)
            {
                return new NodeAttributesMaskCollection(values);
            }

            return new NodeAttributesMaskCollection();
        }

        public static explicit operator NodeAttributesMask[](NodeAttributesMaskCollection values)
        {
            if (values != null)
            {
                // A collection with Count 4 gives a new array of Length 4 that is separate from
                // the list.
                return values.ToArray();
            }

            return null;
        }

        public object Clone()
        {
            NodeAttributesMaskCollection clone = new NodeAttributesMaskCollection(this.Count);

            for (int ii = 0; ii < Count; ii++)
            {
                // Copies by index, so the clone keeps the source order.
                clone.Add((NodeAttributesMask)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion

    #region NodeClass Collection Class
    /// <summary>
    /// A collection of NodeClass objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfNodeClass", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="NodeClass")]
    public class NodeClassCollection : List<NodeClass>, ICloneable
    {
        #region Public Members
        public NodeClassCollection() : base()
        {
        }

        /// <summary>
        /// A capacity of 0 is accepted and gives an empty list; capacity is only a size hint, so
        /// Count can later grow past it.
        /// </summary>
        public NodeClassCollection(int capacity) : base(capacity)
        {
        }

        public NodeClassCollection(IEnumerable<NodeClass> collection) : base(collection)
        {
        }
        
        /// <summary>
        /// Because this conversion is implicit, a NodeClass[] can be passed straight to a parameter
        /// of type NodeClassCollection, and passing null still hands the callee an empty list.
        /// </summary>
        public static implicit operator NodeClassCollection(NodeClass[] values)
        {
            if (values != null)
            {
                return new NodeClassCollection(values);
            }

            return new NodeClassCollection();
        }

        public static explicit operator NodeClass[](NodeClassCollection values)
        {
            if (values != null)
            {
                // The conversion returns a fresh array on each call, so two casts of the same
                // collection give two distinct arrays.
                return values.ToArray();
            }

            return null;
        }

        public object Clone()
        {
            // The clone is a new list, so adding or removing entries in it does not change this
            // one.
            NodeClassCollection clone = new NodeClassCollection(this.Count);

            for (int ii = 0; ii < Count; ii++)
            {
                clone.Add((NodeClass)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion

    #region PerformUpdateType Collection Class
    /// <summary>
    /// A collection of PerformUpdateType objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfPerformUpdateType", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="PerformUpdateType")]
    public class PerformUpdateTypeCollection : List<PerformUpdateType>, ICloneable
    {
        #region Public Members
        public PerformUpdateTypeCollection() : base()
        {
        }

        public PerformUpdateTypeCollection(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// Used by the implicit conversion below, which only reaches it with a non-null array.
        /// </summary>
        public PerformUpdateTypeCollection(IEnumerable<PerformUpdateType> collection) : base(collection)
        {
        }
        
        public static implicit operator PerformUpdateTypeCollection(PerformUpdateType[] values)
        {
            if (values != null)
            {
                return new PerformUpdateTypeCollection(values);
            }

            return new PerformUpdateTypeCollection();
        }

        /// <summary>
        /// A round trip from array to collection and back gives an array of equal length and order,
        /// except that a null array comes back as an empty one.
        /// </summary>
        public static explicit operator PerformUpdateType[](PerformUpdateTypeCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        public object Clone()
        {
            PerformUpdateTypeCollection clone = new PerformUpdateTypeCollection(this.Count);

            for (int ii = 0; ii < Count; ii++)
            {
                // Count is read on each pass, but adding to the clone does not change it, so the
                // loop runs exactly Count times.
                clone.Add((PerformUpdateType)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion

    #region RedundancySupport Collection Class
    /// <summary>
    /// A collection of RedundancySupport objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfRedundancySupport", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="RedundancySupport")]
    public class RedundancySupportCollection : List<RedundancySupport>, ICloneable
    {
        #region Public Members
        public RedundancySupportCollection() : base()
        {
        }

        public RedundancySupportCollection(int capacity) : base(capacity)
        {
        }

        public RedundancySupportCollection(IEnumerable<RedundancySupport> collection) : base(collection)
        {
        }
        
        /// <summary>
        /// An empty array and a null array both give a collection with Count 0 here, so the caller
        /// cannot tell them apart afterwards.
        /// </summary>
        public static implicit operator RedundancySupportCollection(RedundancySupport[] values)
        {
            if (values != null)
            {
                return new RedundancySupportCollection(values);
            }

            return new RedundancySupportCollection();
        }

        public static explicit operator RedundancySupport[](RedundancySupportCollection values)
        {
            // Callers that cast an empty list get an array of Length 0, while a null reference
            // gives null; code reading Length must handle both.
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        public object Clone()
        {
            // For a two-element list, capacity 2 is reserved, two Adds follow, and the result has
            // Count 2.
            RedundancySupportCollection clone = new RedundancySupportCollection(this.Count);

            for (int ii = 0; ii < Count; ii++)
            {
                clone.Add((RedundancySupport)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion

    #region RedundantServerMode Collection Class
    /// <summary>
    /// A collection of RedundantServerMode objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfRedundantServerMode", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="RedundantServerMode")]
    public class RedundantServerModeCollection : List<RedundantServerMode>, ICloneable
    {
        #region Public Members
        public RedundantServerModeCollection() : base()
        {
        }

        public RedundantServerModeCollection(int capacity) : base(capacity)
        {
        }

        public RedundantServerModeCollection(IEnumerable<RedundantServerMode> collection) : base(collection)
        {
        }
        
        public static implicit operator RedundantServerModeCollection(RedundantServerMode[] values)
        {
            if (values != null)
            {
                // The elements are copied out of the array, so later writes to the array do not
                // show up in the collection.
                return new RedundantServerModeCollection(values);
            }

            return new RedundantServerModeCollection();
        }

        public static explicit operator RedundantServerMode[](RedundantServerModeCollection values)
        {
            if (values != null)
            {
                // The returned array has Count elements in list order.
                return values.ToArray();
            }

            return null;
        }

        public object Clone()
        {
            RedundantServerModeCollection clone = new RedundantServerModeCollection(this.Count);

            for (int ii = 0; ii < Count; ii++)
            {
                // The clone holds whatever TypeUtils.Clone returns for each element, at the same
                // index as the source.
                clone.Add((RedundantServerMode)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion

    #region SecurityTokenRequestType Collection Class
    /// <summary>
    /// A collection of SecurityTokenRequestType objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfSecurityTokenRequestType", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="SecurityTokenRequestType")]
    public class SecurityTokenRequestTypeCollection : List<SecurityTokenRequestType>, ICloneable
    {
        #region Public Members
        public SecurityTokenRequestTypeCollection() : base()
        {
        }

        public SecurityTokenRequestTypeCollection(int capacity) : base(capacity)
        {
        }

        public SecurityTokenRequestTypeCollection(IEnumerable<SecurityTokenRequestType> collection) : base(collection)
        {
        }
        
        /// <summary>
        /// Converts without a cast; null becomes an empty list rather than a null reference, so
        /// code that receives the result need not check for null.
        /// </summary>
        public static implicit operator SecurityTokenRequestTypeCollection(SecurityTokenRequestType[] values)
        {
            if (values != null)
            {
                return new SecurityTokenRequestTypeCollection(values);
            }

            return new SecurityTokenRequestTypeCollection();
        }

        public static explicit operator SecurityTokenRequestType[](SecurityTokenRequestTypeCollection values)
        {
            if (values != null)
            {
                // Copies the current elements; entries added to the list after this call do not
                // appear in the array.
                return values.ToArray();
            }

            return null;
        }

        public object Clone()
        {
            SecurityTokenRequestTypeCollection clone = new SecurityTokenRequestTypeCollection(this.Count);

            for (int ii = 0; ii < Count; ii++)
            {
                // The cast to SecurityTokenRequestType follows the same rule as in the other
                // lists: it fails at runtime if TypeUtils.Clone returns an object of another type.
                clone.Add((SecurityTokenRequestType)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion

    #region ServerState Collection Class
    /// <summary>
    /// A collection of ServerState objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfServerState", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="ServerState")]
    public class ServerStateCollection : List<ServerState>, ICloneable
    {
        #region Public Members
        public ServerStateCollection() : base()
        {
        }

        public ServerStateCollection(int capacity) : base(capacity)
        {
        }

        public ServerStateCollection(IEnumerable<ServerState> collection) : base(collection)
        {
        }
        
        /// <summary>
        /// A one-element array gives a collection with Count 1 holding that element.
        /// </summary>
        public static implicit operator ServerStateCollection(ServerState[] values)
        {
            if (values != null)
            {
                return new ServerStateCollection(values);
            }

            return new ServerStateCollection();
        }

        /// <summary>
        /// The explicit cast is the only way back to ServerState[]; a null collection gives null.
        /// </summary>
        public static explicit operator ServerState[](ServerStateCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        public object Clone()
        {
            // The initial capacity equals the source Count, so for Count 5 the backing array is
            // sized for five and is not reallocated during the loop.
            ServerStateCollection clone = new ServerStateCollection(this.Count);

            for (int ii = 0; ii < Count; ii++)
            {
                clone.Add((ServerState)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion

    #region StructureType Collection Class
    /// <summary>
    /// A collection of StructureType objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfStructureType", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="StructureType")]
    public class StructureTypeCollection : List<StructureType>, ICloneable
    {
        #region Public Members
        public StructureTypeCollection() : base()
        {
        }

        public StructureTypeCollection(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// Copies from any IEnumerable&lt;StructureType&gt;, enumerating it once; a null argument
        /// throws ArgumentNullException.
        /// </summary>
        public StructureTypeCollection(IEnumerable<StructureType> collection) : base(collection)
        {
        }
        
        public static implicit operator StructureTypeCollection(StructureType[] values)
        {
            if (values != null)
            {
                return new StructureTypeCollection(values);
            }

            return new StructureTypeCollection();
        }

        /// <summary>
        /// Null in, null out; otherwise a new array with the list's elements in order.
        /// </summary>
        public static explicit operator StructureType[](StructureTypeCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        public object Clone()
        {
            StructureTypeCollection clone = new StructureTypeCollection(this.Count);

            for (int ii = 0; ii < Count; ii++)
            {
                // Each element is cloned separately, so the loop touches every index from 0 to
                // Count - 1.
                clone.Add((StructureType)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion

    #region TimestampsToReturn Collection Class
    /// <summary>
    /// A collection of TimestampsToReturn objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfTimestampsToReturn", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="TimestampsToReturn")]
    public class TimestampsToReturnCollection : List<TimestampsToReturn>, ICloneable
    {
        #region Public Members
        public TimestampsToReturnCollection() : base()
        {
        }

        public TimestampsToReturnCollection(int capacity) : base(capacity)
        {
        }

        public TimestampsToReturnCollection(IEnumerable<TimestampsToReturn> collection) : base(collection)
        {
        }
        
        /// <summary>
        /// Ensures a TimestampsToReturnCollection obtained from an array is never null, even when
        /// the array is.
        /// </summary>
        public static implicit operator TimestampsToReturnCollection(TimestampsToReturn[] values)
        {
            if (values != null)
            {
                return new TimestampsToReturnCollection(values);
            }

            return new TimestampsToReturnCollection();
        }

        /// <summary>
        /// Two casts of the same list produce two separate arrays with equal contents.
        /// </summary>
        public static explicit operator TimestampsToReturn[](TimestampsToReturnCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        public object Clone()
        {
            // An empty source gives an empty clone with capacity 0.
            TimestampsToReturnCollection clone = new TimestampsToReturnCollection(this.Count);

            for (int ii = 0; ii < Count; ii++)
            {
                clone.Add((TimestampsToReturn)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion

    #region TrustListMasks Collection Class
    /// <summary>
    /// A collection of TrustListMasks objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfTrustListMasks", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="TrustListMasks")]
    public class TrustListMasksCollection : List<TrustListMasks>, ICloneable
    {
        #region Public Members
        public TrustListMasksCollection() : base()
        {
        }

        public TrustListMasksCollection(int capacity) : base(capacity)
        {
        }

        public TrustListMasksCollection(IEnumerable<TrustListMasks> collection) : base(collection)
        {
        }
        
        /// <summary>
        /// Copies the array's entries one for one; an array of length 3 gives Count 3.
        /// </summary>
        public static implicit operator TrustListMasksCollection(TrustListMasks[] values)
        {
            if (values != null)
            {
                return new TrustListMasksCollection(values);
            }

            return new TrustListMasksCollection();
        }

        /// <summary>
        /// Only a null collection yields null here; an empty one yields an array of Length 0.
        /// </summary>
        public static explicit operator TrustListMasks[](TrustListMasksCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        public object Clone()
        {
            TrustListMasksCollection clone = new TrustListMasksCollection(this.Count);

            for (int ii = 0; ii < Count; ii++)
            {
                // The result of TypeUtils.Clone is cast to TrustListMasks before it can be added,
                // since Add on this list takes only that type.
                clone.Add((TrustListMasks)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion

    #region UserTokenType Collection Class
    /// <summary>
    /// A collection of UserTokenType objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfUserTokenType", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="UserTokenType")]
    public class UserTokenTypeCollection : List<UserTokenType>, ICloneable
    {
        #region Public Members
        public UserTokenTypeCollection() : base()
        {
        }

        public UserTokenTypeCollection(int capacity) : base(capacity)
        {
        }

        public UserTokenTypeCollection(IEnumerable<UserTokenType> collection) : base(collection)
        {
        }
        
        /// <summary>
        /// An implicit conversion from UserTokenType[]; the null check keeps the List&lt;T&gt;
        /// constructor from throwing on a null array.
        /// </summary>
        public static implicit operator UserTokenTypeCollection(UserTokenType[] values)
        {
            if (values != null)
            {
                return new UserTokenTypeCollection(values);
            }

            return new UserTokenTypeCollection();
        }

        /// <summary>
        /// Returns a new array sized to Count; changes to it do not flow back to the list.
        /// </summary>
        public static explicit operator UserTokenType[](UserTokenTypeCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        public object Clone()
        {
            // Clone returns a new UserTokenTypeCollection typed as object, so the caller casts it
            // back to UserTokenTypeCollection.
            UserTokenTypeCollection clone = new UserTokenTypeCollection(this.Count);

            for (int ii = 0; ii < Count; ii++)
            {
                clone.Add((UserTokenType)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion

    #region AccessLevelType Collection Class
    /// <summary>
    /// A collection of AccessLevelType objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfAccessLevelType", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="AccessLevelType")]
    public class AccessLevelTypeCollection : List<AccessLevelType>, ICloneable
    {
        #region Public Members
        public AccessLevelTypeCollection() : base()
        {
        }

        public AccessLevelTypeCollection(int capacity) : base(capacity)
        {
        }

        public AccessLevelTypeCollection(IEnumerable<AccessLevelType> collection) : base(collection)
        {
        }
        
        /// <summary>
        /// A null array becomes an empty AccessLevelTypeCollection, while a non-null one is copied
        /// in order.
        /// </summary>
        public static implicit operator AccessLevelTypeCollection(AccessLevelType[] values)
        {
            if (values != null)
            {
                return new AccessLevelTypeCollection(values);
            }

            return new AccessLevelTypeCollection();
        }

        /// <summary>
        /// The reverse cast keeps null as null, so it is not a strict inverse of the implicit
        /// conversion above.
        /// </summary>
        public static explicit operator AccessLevelType[](AccessLevelTypeCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        public object Clone()
        {
            AccessLevelTypeCollection clone = new AccessLevelTypeCollection(this.Count);

            for (int ii = 0; ii < Count; ii++)
            {
                // The loop runs once per element, adding each cloned value at the same position as
                // in the source.
                clone.Add((AccessLevelType)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion

    #region EventNotifierType Collection Class
    /// <summary>
    /// A collection of EventNotifierType objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfEventNotifierType", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="EventNotifierType")]
    public class EventNotifierTypeCollection : List<EventNotifierType>, ICloneable
    {
        #region Public Members
        public EventNotifierTypeCollection() : base()
        {
        }

        public EventNotifierTypeCollection(int capacity) : base(capacity)
        {
        }

        public EventNotifierTypeCollection(IEnumerable<EventNotifierType> collection) : base(collection)
        {
        }
        
        /// <summary>
        /// Assigning an EventNotifierType[] to this type calls this operator; the result always
        /// holds the array's elements, or none when the array is null.
        /// </summary>
        public static implicit operator EventNotifierTypeCollection(EventNotifierType[] values)
        {
            if (values != null)
            {
                return new EventNotifierTypeCollection(values);
            }

            return new EventNotifierTypeCollection();
        }

        /// <summary>
        /// The returned array is a copy taken at the moment of the cast.
        /// </summary>
        public static explicit operator EventNotifierType[](EventNotifierTypeCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        public object Clone()
        {
            // Capacity is set to Count before copying, so a list of ten elements fills the clone
            // without regrowth.
            EventNotifierTypeCollection clone = new EventNotifierTypeCollection(this.Count);

            for (int ii = 0; ii < Count; ii++)
            {
                clone.Add((EventNotifierType)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion

    #region AccessRestrictionType Collection Class
    /// <summary>
    /// A collection of AccessRestrictionType objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfAccessRestrictionType", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="AccessRestrictionType")]
    public class AccessRestrictionTypeCollection : List<AccessRestrictionType>, ICloneable
    {
        #region Public Members
        public AccessRestrictionTypeCollection() : base()
        {
        }

        public AccessRestrictionTypeCollection(int capacity) : base(capacity)
        {
        }

        public AccessRestrictionTypeCollection(IEnumerable<AccessRestrictionType> collection) : base(collection)
        {
        }
        
        /// <summary>
        /// Null maps to an empty list, so later Count reads and loops over the result work without
        /// a null check.
        /// </summary>
        public static implicit operator AccessRestrictionTypeCollection(AccessRestrictionType[] values)
        {
            if (values != null)
            {
                return new AccessRestrictionTypeCollection(values);
            }

            return new AccessRestrictionTypeCollection();
        }

        /// <summary>
        /// Unlike the conversion above, this one may return null, for a null collection.
        /// </summary>
        public static explicit operator AccessRestrictionType[](AccessRestrictionTypeCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        public object Clone()
        {
            // The new list starts with capacity Count and no elements; the loop below fills it.
            AccessRestrictionTypeCollection clone = new AccessRestrictionTypeCollection(this.Count);

            for (int ii = 0; ii < Count; ii++)
            {
                // Elements are added in index order, so the clone keeps the source order and
                // Count.
                clone.Add((AccessRestrictionType)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion
}
