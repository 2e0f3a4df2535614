using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.Text;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A Qualified Name DataType
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class QualifiedName : IComparable, IFormattable, ICloneable
    {
        /// <summary>
        /// Default constructor for QualifiedName class
        /// </summary>
        public QualifiedName()
        {
            
        }

        /// <summary>
        /// Parameterized constructor for QualifiedName class
        /// </summary>
        public QualifiedName(string name)
        {
            Name = name;
            NamespaceIndex = 0;
        }

        /// <summary>
        /// Parameterized constructor for QualifiedName class
        /// </summary>
        public QualifiedName(string name, ushort namespaceIndex)
        {
            Name = name;
            NamespaceIndex = namespaceIndex;
        }
  
        /// <summary>
        /// The index for a namespace.
        /// </summary>
        [DataMember(Name="NamespaceIndex", Order=1)]
        public ushort NamespaceIndex { get; private set; }
  
        /// <summary>
        /// The local part of the name.
        /// </summary>
        [DataMember(Name="Name", Order=2)]
        public string Name { get; private set; }

        /// <summary>
        /// An invalid name.
        /// </summary>
        public static readonly QualifiedName Null = new QualifiedName();

        /// <summary>
        /// Compares the contents for equality
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (Object.ReferenceEquals(obj, this)) return true;
            // A string argument is compared as a name in namespace 0. QualifiedName("x") equals
            // "x", while QualifiedName("x", 2) does not.
            string nonAbsoluteName = obj as string;
            ushort namespaceIndex = 0;
            if (nonAbsoluteName == null)
            {
                QualifiedName name = obj as QualifiedName;
                if (name == null) return false;
                nonAbsoluteName = name.Name;
                namespaceIndex = name.NamespaceIndex;
            }
            if (NamespaceIndex != namespaceIndex)
            {
                return false;
            }
            // A null name and an empty name count as equal here.
            if (String.IsNullOrEmpty(Name))
            {
                if (!String.IsNullOrEmpty(nonAbsoluteName))
                {
                    return false;
                }
            }
            else if (Name != nonAbsoluteName) return false;
            return true;
        }

        /// <summary>
        /// Returns the hash code for the object.
        /// </summary>
        public override int GetHashCode()
        {
            int hashCode = NamespaceIndex;
            // A null name leaves the hash equal to the namespace index.
            if (Name != null) hashCode = hashCode ^ Name.GetHashCode();
            return hashCode;
        }

        /// <summary>
        /// Compares two QualifiedNames.
        /// </summary>
        /// <param name="obj">The object to Compare.</param>
        /// <returns>Returns Zero if both the objects have a same value.</returns>
        public int CompareTo(object obj)
        {
            // Any instance sorts after null. An argument that is neither a string nor a
            // QualifiedName throws ArgumentException.
            if (obj == null) return 1;
            if (Object.ReferenceEquals(obj, this)) return 0;
            string nonAbsoluteName = obj as string;
            ushort namespaceIndex = 0;
            if (nonAbsoluteName == null)
            {
                QualifiedName name = obj as QualifiedName;
                if (obj as QualifiedName == null)
                {
                    throw new ArgumentException("obj is not the same type as this instance.");
                }
                nonAbsoluteName = name.Name;
                namespaceIndex = name.NamespaceIndex;
            }
            if (NamespaceIndex != namespaceIndex)
            {
                // The namespace index decides order first. The difference of two ushort values
                // always fits in an int, so the subtraction cannot overflow.
                return (int)NamespaceIndex - namespaceIndex;
            }

            // A null or empty name sorts before any non-empty name in the same namespace.
            // Non-empty names are ordered by string CompareTo, which uses the current culture.
            if (String.IsNullOrEmpty(Name))
            {
                if (!String.IsNullOrEmpty(nonAbsoluteName))
                {
                    return -1;
                }
            }
            else
            {
                int result = Name.CompareTo(nonAbsoluteName);
                if (result != 0)
                {
                    return result;
                }
            }

            return 0;
        }

        #region ICloneable Members
        /// <summary>
        /// Makes a deep copy of the object
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
        #endregion

        #region IFormattable Members
        /// <summary>
        /// Converts the value of an object to its equivalent string representation using the specified format and culture-specific format information.
        /// </summary>
        public override string ToString()
        {
            return ToString(null, null);
        }

        /// <summary>
        /// Converts the value of an object to its equivalent string representation using the specified format and culture-specific format information.
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            // Any non-empty format string throws, and formatProvider is not used.
            if (!String.IsNullOrEmpty(format))
            {
                throw new FormatException(); // do not support any formatting options at this time.
            }
   
            return Format();
        }

        /// <summary>
        /// Renders the object as a string.
        /// </summary>
        public string Format()
        {
            StringBuilder buffer = new StringBuilder();
            Format(buffer);
            return buffer.ToString();
        }

        /// <summary>
        /// Renders the object to a string builder.
        /// </summary>
        public void Format(StringBuilder buffer)
        {
            // Index 0 is omitted, so ("Temp", 0) renders as "Temp" and ("Temp", 2) as "2:Temp".
            // Parse reads the latter back as index 2 and name "Temp".
            if (NamespaceIndex > 0)
            {
                buffer.Append(NamespaceIndex);
                buffer.Append(":");
            }
            
            buffer.Append(Name);
        }
        #endregion
        
        /// <summary>
        /// Returns true a QualifiedName is null.
        /// </summary>
        /// <param name="qname">Parameter QualifiedName of the field</param>
        /// <returns>Returns true or false based on the check of QualifiedName</returns>
        public static bool IsNull(QualifiedName qname)
        {
            // Only index 0 with a null or empty name counts as null. Parsing "5:" gives index 5
            // with an empty name, which is not null.
            if (qname == null || (qname.NamespaceIndex == 0 && String.IsNullOrEmpty(qname.Name))) return true;
            return false;
        }

        /// <summary>
        /// Parses the string and returns a QualifiedName.
        /// </summary>
        /// <param name="text">Parameter Text of the field</param>
        /// <returns>Returns the Qualified Name</returns>
        public static QualifiedName Parse(string text)
        {
            return Parse(text, null, null);
        }

        /// <summary>
        /// Parses the string and returns a QualifiedName.
        /// </summary>
        /// <param name="text">Parameter text of the field</param>
        /// <param name="sourceTable">Parameter source table of the field</param>
        /// <param name="targetTable">Parameter target table of the field</param>
        /// <returns>Returns the qualified name</returns>
        public static QualifiedName Parse(string text, StringTable sourceTable, StringTable targetTable)
        {
            // nulls are returned as the default value.
            if (String.IsNullOrEmpty(text))
            {
                // Every null or empty input returns the one shared Null instance. Its setters are
                // private, so it cannot be altered through this reference.
                return QualifiedName.Null;
            }

            ushort namespaceIndex = 0;
            int start = -1;

            for (int ii = 0; ii < text.Length; ii++) 
            {
                char ch = text[ii];

                if (ch == ':')
                {
                    // Only the first colon splits the text, and later colons stay in the name.
                    // "2:a:b" gives index 2 and name "a:b", while "3:" gives index 3 with an empty
                    // name.
                    start = ii + 1;
                    break;
                }

                // Only digits before the first colon build the index, and any other character
                // there is skipped, so "a1b2:x" gives index 12. The ushort casts keep the value
                // within 0..65535, so longer digit runs wrap modulo 65536.
                if (Char.IsDigit(ch))
                {
                    namespaceIndex = (ushort)(namespaceIndex*10);
                    namespaceIndex += (ushort)(ch - '0');
                }
            }
            
            // handle case when missing a namespace
            if (start == -1)
            {
                // Without a colon the whole text becomes the name in namespace 0, and any digits
                // seen are discarded.
                return new QualifiedName(text);
            }
            
            // if a source/target string tables are provided then remap the index.
            if (sourceTable != null && targetTable != null && namespaceIndex < sourceTable.Count)
            {
                // The parsed index is a position in the source table and is replaced by the
                // position of the same string in the target table. If that string is missing from
                // the target, or the index is past the end of the source table, the parsed index
                // is kept.
                int index = targetTable.IndexOf(sourceTable[namespaceIndex]);

                if (index >= 0)
                {
                    namespaceIndex = (ushort)index;
                }
            }
            
            // create a new qualified name.
            return new QualifiedName(text.Substring(start), namespaceIndex);
        }

        /// <summary>
        /// Determines whether the specified QualifiedName instances are considered equal.
        /// </summary>
        /// <param name="qn1">First instance of the QualifiedName.</param>
        /// <param name="qn2">Second instance of the QualifiedName.</param>
        /// <returns>Returns true or False based on the instance of the object</returns>
        public static bool operator==(QualifiedName qn1, QualifiedName qn2)
        {
            // checks if one is null.
            if (ReferenceEquals(qn1, qn2))
            {
                return true;
            }
            
            // Only qn1 needs a null check. A null qn2 with a non-null qn1 reaches Equals, which
            // returns false for null.
            if (((object)qn1) == null)
            {
                return false;
            }
            
            // need this to avoid recursion.
            return qn1.Equals(qn2);
        }

        /// <summary>
        /// Determines whether the specified QualifiedName instances are not considered equal.
        /// </summary>
        /// <param name="qn1">First instance of the QualifiedName.</param>
        /// <param name="qn2">Second instance of the QualifiedName.</param>
        /// <returns>Returns true or False based on the instance of the object</returns>
        public static bool operator!=(QualifiedName qn1, QualifiedName qn2)
        {
            // checks if one is null.
            if (ReferenceEquals(qn1, qn2))
            {
                return false;
            }

            if (((object)qn1) == null)
            {
                return true;
            }

            // need this to avoid recursion.
            return !qn1.Equals(qn2);
        }
        
        /// <summary>
        /// Converts a string to a qualified name.
        /// </summary>
        /// <param name="qname">The qualified name.</param>
        /// <returns>Returns a new qualified name</returns>
        public static implicit operator QualifiedName(string qname)
        {
            // Unlike Parse, this conversion does not split on a colon: "2:x" becomes the name
            // "2:x" in namespace 0.
            return new QualifiedName(qname);
        }
    }

    #region QualifiedNameCollection Class
    /// <summary>
    /// A collection of QualifiedName DataType.
    /// </summary>
    [CollectionDataContract(Name = "ListOfQualifiedName", Namespace = Namespaces.OpcUaXsd, ItemName = "QualifiedName")]
    public class QualifiedNameCollection : List<QualifiedName>, ICloneable
    {
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public QualifiedNameCollection() {}
        
        /// <summary>
        /// Initalizes the collection with the specified values.
        /// </summary>
        /// <param name="values"></param>
        public QualifiedNameCollection(IEnumerable<QualifiedName> values) : base(values) {}

        /// <summary>
        /// Initializes the collection with the specified initial capacity.
        /// </summary>
        /// <param name="capacity">Parameter Capacity of the field</param>
        public QualifiedNameCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">Parameter Values of the field</param>
        /// <returns>Returns new collectio by copying values in array</returns>
        public static implicit operator QualifiedNameCollection(QualifiedName[] values)
        {
            // A null array converts to an empty collection, and the array operator below turns a
            // null collection into an empty array. Neither direction yields null.
            if (values != null)
            {
                return new QualifiedNameCollection(values);
            }
            
            return new QualifiedNameCollection();
        }

        /// <summary>
        /// Converts the collection to an array.
        /// </summary>
        /// <param name="values">Parameter Values of the field</param>
        /// <returns>Returns array from collection</returns>
        public static explicit operator QualifiedName[](QualifiedNameCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }
            
            return new QualifiedName[0];
        }
        
        /// <summary>	
        /// Creates a deep copy of the collection.	
        /// </summary>	
        public object Clone()	
        {	
            return new QualifiedNameCollection(this);	
        }	
    }
    #endregion
}
