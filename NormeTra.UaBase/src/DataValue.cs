using System;
using System.Text;
using System.Linq;
using System.Security.AccessControl;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Globalization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A value with an associated timestamp, and quality.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUa)]
    public class DataValue : IFormattable, ICloneable
    {
        #region Constructors
        /// <summary>
        /// A value with a status, a source timestamp and a server timestamp, serialized in the
        /// member order 1 to 6.
        /// </summary>
        public DataValue()
        {
        }

        /// <summary>
        /// Initializes the data value with a value and the current time.
        /// </summary>  
        public DataValue(Variant value)
        {
            WrappedValue = value;
            // Stamps the server time in UTC when the value is created. The source timestamp stays
            // unset.
            ServerTimestamp = DateTime.UtcNow;
        }

        /// <summary>
        /// Initializes the data value with a value and timestamps.
        /// </summary>
        public DataValue(Variant value, DateTime sourceTimestamp)
        {
            WrappedValue = value;
            SourceTimestamp = sourceTimestamp;
            ServerTimestamp = DateTime.UtcNow;
        }

        /// <summary>
        /// Initializes the data value with a status code and the current time.
        /// </summary>
        public DataValue(StatusCode statusCode)
        {
            // No value is set, so the wrapped value keeps its default.
            StatusCode = statusCode;            
            ServerTimestamp = DateTime.UtcNow;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets the value associated with the value.
        /// </summary>
        public object Value
        {
            get { return WrappedValue.Value; }
            // Wraps any object in a new Variant, passing null as the second constructor argument.
            set { WrappedValue = new Variant(value, null); }
        }

        /// <summary>
        /// Gets or sets the value associated with the value.
        /// </summary>
        [DataMember(Name = "Value", Order = 1, IsRequired = false)]
        public Variant WrappedValue
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the quality describing the value.
        /// </summary>
        [DataMember(Order = 2, IsRequired = false)]
        public StatusCode StatusCode
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the source timestamp associated with the value.
        /// </summary>
        [DataMember(Order = 3, IsRequired = false)]
        public DateTime SourceTimestamp
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the additional source resolution associated with the value.
        /// </summary>
        [DataMember(Order = 4, IsRequired = false)]
        public ushort SourcePicoseconds
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the server timestamp associated with the value.
        /// </summary>
        [DataMember(Order = 5, IsRequired = false)]
        public DateTime ServerTimestamp
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the additional server resolution associated with the value.
        /// </summary>
        [DataMember(Order = 6, IsRequired = false)]
        public ushort ServerPicoseconds
        {
            get;
            set;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Sets the timestamps as required.
        /// </summary>
        public void ApplyTimestampFilter(TimestampsToReturn timestampsToReturn)
        {
            // Both keeps every timestamp. Source clears the server timestamp, Server clears the
            // source timestamp, and any other option clears both. A cleared timestamp becomes
            // MinValue with 0 picoseconds.
            if (timestampsToReturn != TimestampsToReturn.Both)
            {
                if (timestampsToReturn != TimestampsToReturn.Source)
                {
                    SourceTimestamp = DateTime.MinValue;
                    SourcePicoseconds = 0;
                }

                if (timestampsToReturn != TimestampsToReturn.Server)
                {
                    ServerTimestamp = DateTime.MinValue;
                    ServerPicoseconds = 0;
                }
            }
        }
        #endregion

        #region Overridden Methods
        /// <summary>
        /// Returns true if the objects are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (Object.ReferenceEquals(this, obj)) return true;

            DataValue value = obj as DataValue;

            if (value == null) return false;

            if (StatusCode != value.StatusCode) return false;
            if (ServerTimestamp != value.ServerTimestamp) return false;
            if (SourceTimestamp != value.SourceTimestamp) return false;
            if (ServerPicoseconds != value.ServerPicoseconds) return false;
            if (SourcePicoseconds != value.SourcePicoseconds) return false;
            // The Variant is compared last, after the cheaper scalar checks.
            if (!WrappedValue.Equals(value.WrappedValue)) return false;

            return true;
        }

        /// <summary>
        /// Returns a hashcode for the object.
        /// </summary>
        public override int GetHashCode()
        {
            // The picosecond fields are left out. That is allowed, since values that are equal
            // still hash equally.
            return WrappedValue.GetHashCode() ^ StatusCode.GetHashCode() ^ ServerTimestamp.GetHashCode() ^ SourceTimestamp.GetHashCode();
        }

        /// <summary>
        /// Returns the value is the correct type.
        /// </summary>
        public T GetValue<T>(T defaultValue)
        {
            // A bad status always yields the default, whatever value is stored.
            if (StatusCode.IsBad(StatusCode))
            {
                return defaultValue;
            }

            return WrappedValue.GetValue<T>(defaultValue);
        }
        #endregion

        #region ICloneable Methods
        /// <summary>
        /// Creates a deep copy of the value.
        /// </summary>
        public object Clone()
        {
            // The memberwise copy duplicates the scalar fields. Only the Variant needs its own
            // deep clone.
            DataValue clone = (DataValue)MemberwiseClone();
            clone.WrappedValue = (Variant)WrappedValue.Clone();
            return clone;
        }
        #endregion

        #region Overridden Methods
        /// <summary>
        /// Returns a string representation of the argument.
        /// </summary>
        public override string ToString()
        {
            return ToString(null, null);
        }

        /// <summary>
        /// Returns a string representation of the value.
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (!string.IsNullOrEmpty(format)) 
            {
                throw new FormatException();
            }

            return Format();
        }

        /// <summary>
        /// Formats the value as a string.
        /// </summary>
        public string Format()
        { 
            StringBuilder buffer = new StringBuilder();
            Format(buffer);
            return buffer.ToString();
        }

        /// <summary>
        /// Formats the value into the specified buffer. 
        /// </summary>
        public void Format(StringBuilder buffer)
        {
            // The status is shown in brackets only when it is not Good. The value itself is left
            // out when the status is bad.
            if (StatusCode != StatusCode.Good)
            {
                buffer.Append("[");
                buffer.AppendFormat(CultureInfo.InvariantCulture, "{0}", StatusCode);
                buffer.Append("]");
            }

            if (!StatusCode.IsBad(StatusCode))
            {            
                buffer.AppendFormat(CultureInfo.InvariantCulture, "{0}", WrappedValue);
            }
        }
        #endregion
    };
}
