using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Newtonsoft.Json;
using NormeTra.UaBase;

#pragma warning disable 1591               // Disable warning CS1591: Missing XML comment for publicly visible type or member name
namespace Evritor.Reviewer
{
    #region ReviewerBatch Class
    /// <summary>
    /// A collection of ReviewerBatch objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfReviewerBatch", Namespace = "http://evritor.com/reviewer/", ItemName = "ReviewerBatch")]
    public class ReviewerBatchCollection : List<ReviewerBatch>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public ReviewerBatchCollection() { }

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public ReviewerBatchCollection(int capacity) : base(capacity) { }

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public ReviewerBatchCollection(IEnumerable<ReviewerBatch> collection) : base(collection) { }
        #endregion

        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values.</param>
        public static implicit operator ReviewerBatchCollection(ReviewerBatch[] values)
        {
            // A null array becomes an empty collection, never null, so callers can enumerate the
            // result without a null check.
            if (values != null)
            {
                // The list copies the array's element references into its own storage, so adding
                // to or removing from the collection later leaves the source array unchanged.
                return new ReviewerBatchCollection(values);
            }

            // Converting null one way and back is not a round trip: the explicit operator turns
            // null into null, but this branch turns null into an empty list.
            return new ReviewerBatchCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values.</param>
        public static explicit operator ReviewerBatch[](ReviewerBatchCollection values)
        {
            // Null stays null here, unlike the implicit operator, which turns a null array into an
            // empty collection.
            if (values != null)
            {
                // ToArray gives a new array of the same element references, so changes to the
                // array's slots do not reach the collection.
                return values.ToArray();
            }

            return null;
        }
        #endregion

        #region ICloneable Methods
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // Sizing to Count means the list never has to grow while the loop adds elements. An
            // empty source gives an empty clone.
            ReviewerBatchCollection clone = new ReviewerBatchCollection(this.Count);

            // Elements are copied in index order, so the clone keeps the source's ordering.
            for (int ii = 0; ii < this.Count; ii++)
            {
                // The copy is only as deep as TypeUtils.Clone makes each element. The cast throws
                // InvalidCastException if it returns an object that is not a ReviewerBatch.
                clone.Add((ReviewerBatch)TypeUtils.Clone(this[ii]));
            }

            // The result is returned as object to satisfy ICloneable, so callers must cast it back
            // to ReviewerBatchCollection.
            return clone;
        }
        #endregion
    }
    #endregion

    #region ReviewerBatchField Class
    /// <summary>
    /// A collection of ReviewerBatchField objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfReviewerBatchField", Namespace = "http://evritor.com/reviewer/", ItemName = "ReviewerBatchField")]
    public class ReviewerBatchFieldCollection : List<ReviewerBatchField>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public ReviewerBatchFieldCollection() { }

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public ReviewerBatchFieldCollection(int capacity) : base(capacity) { }

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public ReviewerBatchFieldCollection(IEnumerable<ReviewerBatchField> collection) : base(collection) { }
        #endregion

        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values.</param>
        public static implicit operator ReviewerBatchFieldCollection(ReviewerBatchField[] values)
        {
            // A null array maps to an empty collection rather than to null.
            if (values != null)
            {
                return new ReviewerBatchFieldCollection(values);
            }

            // This is the null case. Code that needs to tell "absent" from "empty" cannot use this
            // operator.
            return new ReviewerBatchFieldCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values.</param>
        public static explicit operator ReviewerBatchField[](ReviewerBatchFieldCollection values)
        {
            // Null passes through as null, unlike the implicit conversion in the other direction.
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
        #endregion

        #region ICloneable Methods
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            ReviewerBatchFieldCollection clone = new ReviewerBatchFieldCollection(this.Count);

            // Each element is cloned on its own, so the clone and the source share no element
            // references where TypeUtils.Clone makes new ones.
            for (int ii = 0; ii < this.Count; ii++)
            {
                // The cast to ReviewerBatchField throws if the cloned object has another type.
                clone.Add((ReviewerBatchField)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion

    #region ReviewerBatchPhase Class
    /// <summary>
    /// A collection of ReviewerBatchPhase objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfReviewerBatchPhase", Namespace = "http://evritor.com/reviewer/", ItemName = "ReviewerBatchPhase")]
    public class ReviewerBatchPhaseCollection : List<ReviewerBatchPhase>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public ReviewerBatchPhaseCollection() { }

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public ReviewerBatchPhaseCollection(int capacity) : base(capacity) { }

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public ReviewerBatchPhaseCollection(IEnumerable<ReviewerBatchPhase> collection) : base(collection) { }
        #endregion

        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values.</param>
        public static implicit operator ReviewerBatchPhaseCollection(ReviewerBatchPhase[] values)
        {
            // A null array yields an empty collection, never null.
            if (values != null)
            {
                return new ReviewerBatchPhaseCollection(values);
            }

            // This is the null case, and it differs from the explicit operator, which keeps null
            // as null.
            return new ReviewerBatchPhaseCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values.</param>
        public static explicit operator ReviewerBatchPhase[](ReviewerBatchPhaseCollection values)
        {
            // Null maps to null here, so the conversion is asymmetric with the implicit one.
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
        #endregion

        #region ICloneable Methods
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            ReviewerBatchPhaseCollection clone = new ReviewerBatchPhaseCollection(this.Count);

            // The order of the copied phases matches the source order.
            for (int ii = 0; ii < this.Count; ii++)
            {
                // The copy is only as deep as TypeUtils.Clone makes each ReviewerBatchPhase.
                clone.Add((ReviewerBatchPhase)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion

    #region ReviewerBatchStatus Class
    /// <summary>
    /// A collection of ReviewerBatchStatus objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfReviewerBatchStatus", Namespace = "http://evritor.com/reviewer/", ItemName = "ReviewerBatchStatus")]
    public class ReviewerBatchStatusCollection : List<ReviewerBatchStatus>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public ReviewerBatchStatusCollection() { }

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public ReviewerBatchStatusCollection(int capacity) : base(capacity) { }

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public ReviewerBatchStatusCollection(IEnumerable<ReviewerBatchStatus> collection) : base(collection) { }
        #endregion

        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values.</param>
        public static implicit operator ReviewerBatchStatusCollection(ReviewerBatchStatus[] values)
        {
            // A null array yields an empty collection, never null.
            if (values != null)
            {
                return new ReviewerBatchStatusCollection(values);
            }

            return new ReviewerBatchStatusCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values.</param>
        public static explicit operator ReviewerBatchStatus[](ReviewerBatchStatusCollection values)
        {
            // Null maps to null, unlike the implicit operator.
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
        #endregion

        #region ICloneable Methods
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            ReviewerBatchStatusCollection clone = new ReviewerBatchStatusCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // The cast throws InvalidCastException if TypeUtils.Clone returns something other
                // than a ReviewerBatchStatus.
                clone.Add((ReviewerBatchStatus)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion

    #region ReviewerChannelABBlock Class
    /// <summary>
    /// A collection of ReviewerChannelABBlock objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfReviewerChannelABBlock", Namespace = "http://evritor.com/reviewer/", ItemName = "ReviewerChannelABBlock")]
    public class ReviewerChannelABBlockCollection : List<ReviewerChannelABBlock>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public ReviewerChannelABBlockCollection() { }

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public ReviewerChannelABBlockCollection(int capacity) : base(capacity) { }

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public ReviewerChannelABBlockCollection(IEnumerable<ReviewerChannelABBlock> collection) : base(collection) { }
        #endregion

        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values.</param>
        public static implicit operator ReviewerChannelABBlockCollection(ReviewerChannelABBlock[] values)
        {
            // A null array yields an empty collection, never null.
            if (values != null)
            {
                return new ReviewerChannelABBlockCollection(values);
            }

            return new ReviewerChannelABBlockCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values.</param>
        public static explicit operator ReviewerChannelABBlock[](ReviewerChannelABBlockCollection values)
        {
            if (values != null)
            {
                // The new array shares element references with the collection, so it is a shallow
                // copy.
                return values.ToArray();
            }

            return null;
        }
        #endregion

        #region ICloneable Methods
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            ReviewerChannelABBlockCollection clone = new ReviewerChannelABBlockCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // Each block is copied through TypeUtils.Clone, and the copy is only as deep as
                // that call makes it.
                clone.Add((ReviewerChannelABBlock)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion

    #region ReviewerChannelConfig Class
    /// <summary>
    /// A collection of ReviewerChannelConfig objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfReviewerChannelConfig", Namespace = "http://evritor.com/reviewer/", ItemName = "ReviewerChannelConfig")]
    public class ReviewerChannelConfigCollection : List<ReviewerChannelConfig>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public ReviewerChannelConfigCollection() { }

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public ReviewerChannelConfigCollection(int capacity) : base(capacity) { }

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public ReviewerChannelConfigCollection(IEnumerable<ReviewerChannelConfig> collection) : base(collection) { }
        #endregion

        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values.</param>
        public static implicit operator ReviewerChannelConfigCollection(ReviewerChannelConfig[] values)
        {
            // A null array yields an empty collection, never null.
            if (values != null)
            {
                return new ReviewerChannelConfigCollection(values);
            }

            return new ReviewerChannelConfigCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values.</param>
        public static explicit operator ReviewerChannelConfig[](ReviewerChannelConfigCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            // Null input gives null output, not an empty array.
            return null;
        }
        #endregion

        #region ICloneable Methods
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            ReviewerChannelConfigCollection clone = new ReviewerChannelConfigCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // Each config is copied through TypeUtils.Clone, and the copy is only as deep as
                // that call makes it.
                clone.Add((ReviewerChannelConfig)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion

    #region ReviewerChannelSample Class
    /// <summary>
    /// A collection of ReviewerChannelSample objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfReviewerChannelSample", Namespace = "http://evritor.com/reviewer/", ItemName = "ReviewerChannelSample")]
    public class ReviewerChannelSampleCollection : List<ReviewerChannelSample>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public ReviewerChannelSampleCollection() { }

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public ReviewerChannelSampleCollection(int capacity) : base(capacity) { }

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public ReviewerChannelSampleCollection(IEnumerable<ReviewerChannelSample> collection) : base(collection) { }
        #endregion

        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values.</param>
        public static implicit operator ReviewerChannelSampleCollection(ReviewerChannelSample[] values)
        {
            // A null array yields an empty collection, never null.
            if (values != null)
            {
                return new ReviewerChannelSampleCollection(values);
            }

            return new ReviewerChannelSampleCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values.</param>
        public static explicit operator ReviewerChannelSample[](ReviewerChannelSampleCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            // Null input gives null output, not an empty array.
            return null;
        }
        #endregion

        #region ICloneable Methods
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // Presizing to Count avoids reallocation while the loop adds each sample.
            ReviewerChannelSampleCollection clone = new ReviewerChannelSampleCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // Each sample is copied through TypeUtils.Clone, and the cast throws if the result
                // is not a ReviewerChannelSample.
                clone.Add((ReviewerChannelSample)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion
}
#pragma warning restore 1591               // Restore warning CS1591: Missing XML comment for publicly visible type or member name
