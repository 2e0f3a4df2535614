using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Xml.Serialization;
using NormeTra.UaBase;

namespace NormeTra.UaBase
{
    #region SetMonitoringModeResponseCollection Class
    #if (!OPCUA_EXCLUDE_SetMonitoringModeResponseCollection)
    /// <summary>
    /// A collection of SetMonitoringModeResponse objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfSetMonitoringModeResponse", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "SetMonitoringModeResponse")]
    public class SetMonitoringModeResponseCollection : List<SetMonitoringModeResponse>, ICloneable
    {         
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public SetMonitoringModeResponseCollection() {}
        
        /// <summary>
        /// Initializes with the specified capacity.
        /// </summary>
        public SetMonitoringModeResponseCollection(int capacity) : base(capacity) {}
        
        /// <summary>
        /// Initializes with the collection of another collection.
        /// </summary>
        public SetMonitoringModeResponseCollection(IEnumerable<SetMonitoringModeResponse> collection) : base(collection) {}
        
        /// <summary>
        /// Converts an array to a collection
        /// </summary>
        /// <param name="values">
        /// The values.
        /// </param>
        public static implicit operator SetMonitoringModeResponseCollection(SetMonitoringModeResponse[] values)
        {
            if (values != null)
            {
                return new SetMonitoringModeResponseCollection(values);
            }
            
            return new SetMonitoringModeResponseCollection(); 
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">
        /// The values.
        /// </param>
        public static explicit operator SetMonitoringModeResponse[](SetMonitoringModeResponseCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        #region ICloneable Members
        
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            SetMonitoringModeResponseCollection clone = new SetMonitoringModeResponseCollection(this.Count);
            
            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((SetMonitoringModeResponse)TypeUtils.Clone(this[ii]));
            }
            
            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region SetPublishingModeRequestCollection Class
    #if (!OPCUA_EXCLUDE_SetPublishingModeRequestCollection)
    /// <summary>
    /// A collection of SetPublishingModeRequest objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfSetPublishingModeRequest", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "SetPublishingModeRequest")]
    public class SetPublishingModeRequestCollection : List<SetPublishingModeRequest>, ICloneable
    {         
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public SetPublishingModeRequestCollection() {}
        
        /// <summary>
        /// Initializes with the specified capacity.
        /// </summary>
        public SetPublishingModeRequestCollection(int capacity) : base(capacity) {}
        
        /// <summary>
        /// Initializes with the collection of another collection.
        /// </summary>
        public SetPublishingModeRequestCollection(IEnumerable<SetPublishingModeRequest> collection) : base(collection) {}
        
        /// <summary>
        /// Converts an array to a collection
        /// </summary>
        /// <param name="values">
        /// The values.
        /// </param>
        public static implicit operator SetPublishingModeRequestCollection(SetPublishingModeRequest[] values)
        {
            if (values != null)
            {
                return new SetPublishingModeRequestCollection(values);
            }
            
            return new SetPublishingModeRequestCollection(); 
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">
        /// The values.
        /// </param>
        public static explicit operator SetPublishingModeRequest[](SetPublishingModeRequestCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        #region ICloneable Members
        
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            SetPublishingModeRequestCollection clone = new SetPublishingModeRequestCollection(this.Count);
            
            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((SetPublishingModeRequest)TypeUtils.Clone(this[ii]));
            }
            
            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region SetPublishingModeResponseCollection Class
    #if (!OPCUA_EXCLUDE_SetPublishingModeResponseCollection)
    /// <summary>
    /// A collection of SetPublishingModeResponse objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfSetPublishingModeResponse", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "SetPublishingModeResponse")]
    public class SetPublishingModeResponseCollection : List<SetPublishingModeResponse>, ICloneable
    {         
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public SetPublishingModeResponseCollection() {}
        
        /// <summary>
        /// Initializes with the specified capacity.
        /// </summary>
        public SetPublishingModeResponseCollection(int capacity) : base(capacity) {}
        
        /// <summary>
        /// Initializes with the collection of another collection.
        /// </summary>
        public SetPublishingModeResponseCollection(IEnumerable<SetPublishingModeResponse> collection) : base(collection) {}
        
        /// <summary>
        /// Converts an array to a collection
        /// </summary>
        /// <param name="values">
        /// The values.
        /// </param>
        public static implicit operator SetPublishingModeResponseCollection(SetPublishingModeResponse[] values)
        {
            if (values != null)
            {
                return new SetPublishingModeResponseCollection(values);
            }
            
            return new SetPublishingModeResponseCollection(); 
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">
        /// The values.
        /// </param>
        public static explicit operator SetPublishingModeResponse[](SetPublishingModeResponseCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        #region ICloneable Members
        
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            SetPublishingModeResponseCollection clone = new SetPublishingModeResponseCollection(this.Count);
            
            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((SetPublishingModeResponse)TypeUtils.Clone(this[ii]));
            }
            
            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region SetTriggeringRequestCollection Class
    #if (!OPCUA_EXCLUDE_SetTriggeringRequestCollection)
    /// <summary>
    /// A collection of SetTriggeringRequest objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfSetTriggeringRequest", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "SetTriggeringRequest")]
    public class SetTriggeringRequestCollection : List<SetTriggeringRequest>, ICloneable
    {         
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public SetTriggeringRequestCollection() {}
        
        /// <summary>
        /// Initializes with the specified capacity.
        /// </summary>
        public SetTriggeringRequestCollection(int capacity) : base(capacity) {}
        
        /// <summary>
        /// Initializes with the collection of another collection.
        /// </summary>
        public SetTriggeringRequestCollection(IEnumerable<SetTriggeringRequest> collection) : base(collection) {}
        
        /// <summary>
        /// Converts an array to a collection
        /// </summary>
        /// <param name="values">
        /// The values.
        /// </param>
        public static implicit operator SetTriggeringRequestCollection(SetTriggeringRequest[] values)
        {
            if (values != null)
            {
                return new SetTriggeringRequestCollection(values);
            }
            
            return new SetTriggeringRequestCollection(); 
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">
        /// The values.
        /// </param>
        public static explicit operator SetTriggeringRequest[](SetTriggeringRequestCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        #region ICloneable Members
        
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            SetTriggeringRequestCollection clone = new SetTriggeringRequestCollection(this.Count);
            
            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((SetTriggeringRequest)TypeUtils.Clone(this[ii]));
            }
            
            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region SetTriggeringResponseCollection Class
    #if (!OPCUA_EXCLUDE_SetTriggeringResponseCollection)
    /// <summary>
    /// A collection of SetTriggeringResponse objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfSetTriggeringResponse", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "SetTriggeringResponse")]
    public class SetTriggeringResponseCollection : List<SetTriggeringResponse>, ICloneable
    {         
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public SetTriggeringResponseCollection() {}
        
        /// <summary>
        /// Initializes with the specified capacity.
        /// </summary>
        public SetTriggeringResponseCollection(int capacity) : base(capacity) {}
        
        /// <summary>
        /// Initializes with the collection of another collection.
        /// </summary>
        public SetTriggeringResponseCollection(IEnumerable<SetTriggeringResponse> collection) : base(collection) {}
        
        /// <summary>
        /// Converts an array to a collection
        /// </summary>
        /// <param name="values">
        /// The values.
        /// </param>
        public static implicit operator SetTriggeringResponseCollection(SetTriggeringResponse[] values)
        {
            if (values != null)
            {
                return new SetTriggeringResponseCollection(values);
            }
            
            return new SetTriggeringResponseCollection(); 
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">
        /// The values.
        /// </param>
        public static explicit operator SetTriggeringResponse[](SetTriggeringResponseCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        #region ICloneable Members
        
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            SetTriggeringResponseCollection clone = new SetTriggeringResponseCollection(this.Count);
            
            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((SetTriggeringResponse)TypeUtils.Clone(this[ii]));
            }
            
            return clone;
        }
        #endregion
    }
    #endif
    #endregion
}
