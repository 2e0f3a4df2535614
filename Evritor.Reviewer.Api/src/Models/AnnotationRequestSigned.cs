using Evritor.Reviewer.Api.Models.Validation;
using Evritor.Reviewer.Common.Signature;

namespace Evritor.Reviewer.Api.Models
{
    /// <summary>
    /// Signed request carrying a new annotation as its payload.
    /// </summary>
    public class AnnotationRequestSigned : SignatureValidation
    {
        [PayloadObject]
        public AnnotationRequest AnnotationRequest { get; set; }
    }

    /// <summary>
    /// An annotation as the browser sends it; the controller fills the signers before it is stored.
    /// </summary>
    public class AnnotationRequest : Domain.Annotation
    {
        internal Domain.Annotation ToDomainModel()
        {
            return new Domain.Annotation
            {
                GroupId = GroupId,
                BatchId = BatchId,
                GroupIds = GroupIds,
                AnnotationText = AnnotationText,
                Content = Content,
                Created = Created,
                CreatedBy = CreatedBy,
                SignedBy = SignedBy,
                AuthorizedBy = AuthorizedBy,
                AnnotationType = AnnotationType,
                AssociatedBatchName = AssociatedBatchName
            };
        }
    }
}
