/*
 * Holds one annotation tied to a group and batch: its text and content, when and by whom it was
 * created, signing and authorizing users, its AnnotationType and the associated batch name.
 */
using Evritor.Reviewer.Domain.Enumerations;
using System;
using System.Collections.Generic;

namespace Evritor.Reviewer.Domain
{
    public class Annotation
    {
        public string GroupId { get; set; } = null!;
        public string BatchId { get; set; } = null!;
        /// <summary>
        /// Starts null like the other reference properties, so code must assign a list before
        /// adding to it.
        /// </summary>
        public List<String> GroupIds { get; set; } = null!;
        public string AnnotationText { get; set; } = null!;
        public string Content { get; set; } = null!;
        public DateTime Created { get; set; }
        public string CreatedBy { get; set; } = null!;
        public string SignedBy { get; set; } = null!;
        public string AuthorizedBy { get; set; } = null!;
        public AnnotationType AnnotationType { get; set; }
        public string AssociatedBatchName { get; set; } = null!;
    }
}
