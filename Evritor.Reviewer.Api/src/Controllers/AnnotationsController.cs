using System;
using System.Threading.Tasks;
using AspNetCore.Identity.ElasticSearch;
using Microsoft.AspNetCore.Authorization;
using Evritor.Reviewer.Api.Controllers.Addons;
using Evritor.Reviewer.Api.Extensions;
using Evritor.Reviewer.Data;
using Evritor.Reviewer.Domain.Constants;
using Evritor.Reviewer.Domain.Enumerations;
using Evritor.Reviewer.Services.Enumerations;
using Evritor.Reviewer.Services.Interfaces;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Evritor.Reviewer.Api.Models;

namespace Evritor.Reviewer.Api.Controllers
{ 
    [Authorize]
    public class AnnotationsController : ReviewerController
    {
        /// <summary>
        /// Receives every annotation that passes the type check, as a domain model.
        /// </summary>
        private readonly IAnnotations _annotations;
        private readonly IGroups _groups;
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly ISecurityAddonService _securityAddonService;
        private readonly ElasticUserHistoryStore<ReviewerUser, ReviewerRole> _elasticUserHistoryStore;
        private readonly UserManager<ReviewerUser> _userManager;
        /// <summary>
        /// Supplies the localized "signed by" and "authorised by" labels that AppendSignatures
        /// writes into the annotation content.
        /// </summary>
        private readonly ITranslations _translations;

        public AnnotationsController(IAnnotations annotations, IGroups groups, UserManager<ReviewerUser> userManager, IHttpContextAccessor httpContextAccessor, ElasticUserHistoryStore<ReviewerUser, 
            ReviewerRole> elasticUserHistoryStore, ISecurityAddonService securityAddonService, ITranslations translations)
        {
            _annotations = annotations;
            _groups = groups;
            _userManager = userManager;
            _httpContextAccessor = httpContextAccessor;
            _elasticUserHistoryStore = elasticUserHistoryStore;
            _securityAddonService = securityAddonService;
            _translations = translations;
        }

        [HttpPost]
        [Route("api/annotations/annotate")]
        [Authorize(Roles = ReviewerRights.CanAnnotate)]
        [MustFeature(ReviewerRights.CanAnnotate, ElasticUserHistoryType.UserChange, "Create new annotation")]
        public async Task<IActionResult> CreateAnnotationAnnotate([FromBody] AnnotationRequestSigned annotationSigned)
        {
            // AppendSignatures changes annotationSigned itself and returns that same object, so
            // refinedAnnotationSigned and annotationSigned are one instance.
            var refinedAnnotationSigned = AppendSignatures(annotationSigned);
            var annotationRequest = refinedAnnotationSigned.AnnotationRequest;
            // Each endpoint accepts only its own kind, so a caller with CanAnnotate cannot post an
            // approval through this route; a mismatch throws before CreateAnnotation is reached.
            if (annotationRequest.AnnotationType != AnnotationType.Annotate)
            {
                throw new Exception("Invalid request");
            }
         
            await _annotations.CreateAnnotation(annotationRequest.ToDomainModel()).ConfigureAwait(false);
            // CreateAnnotation has already been awaited here, so the model's IsValid only decides
            // between a 200 and a validation-failure response.
            return OkIfValid(annotationSigned);
        }

        [HttpPost]
        [Route("api/annotations/approve")]
        [Authorize(Roles = ReviewerRights.CanApprove)]
        [MustFeature(ReviewerRights.CanApprove, ElasticUserHistoryType.UserChange, "Create new approve annotation")]
        public async Task<IActionResult> CreateAnnotationApprove([FromBody] AnnotationRequestSigned annotationSigned)
        {
            var refinedAnnotationSigned = AppendSignatures(annotationSigned);
            var annotationRequest = refinedAnnotationSigned.AnnotationRequest;

            // Approvals must say Approved; any other type ends the request with an exception.
            if (annotationRequest.AnnotationType != AnnotationType.Approved)
            {
                throw new Exception("Invalid request");
            }
            await _annotations.CreateAnnotation(annotationRequest.ToDomainModel()).ConfigureAwait(false);
            return OkIfValid(annotationSigned);
        }

        [HttpPost]
        [Route("api/annotations/release")]
        [Authorize(Roles = ReviewerRights.CanRelease)]
        [MustFeature(ReviewerRights.CanRelease, ElasticUserHistoryType.UserChange, "Create new release annotation")]
        public async Task<IActionResult> CreateAnnotationRelease([FromBody] AnnotationRequestSigned annotationSigned)
        {
            var refinedAnnotationSigned = AppendSignatures(annotationSigned);
            var annotationRequest = refinedAnnotationSigned.AnnotationRequest;
            // Only Released requests reach CreateAnnotation through this route.
            if (annotationRequest.AnnotationType != AnnotationType.Released)
            {
                throw new Exception("Invalid request");
            }
            await _annotations.CreateAnnotation(annotationRequest.ToDomainModel()).ConfigureAwait(false);
            return OkIfValid(annotationSigned);
        }
        [HttpPost]
        [Route("api/annotations/review")]
        [Authorize(Roles = ReviewerRights.CanReview)]
        [MustFeature(ReviewerRights.CanReview, ElasticUserHistoryType.UserChange, "Create new review annotation")]
        public async Task<IActionResult> CreateAnnotationReview([FromBody] AnnotationRequestSigned annotationSigned)
        {
            var refinedAnnotationSigned = AppendSignatures(annotationSigned);
            var annotationRequest = refinedAnnotationSigned.AnnotationRequest;
            // Only Reviewed requests reach CreateAnnotation through this route.
            if (annotationRequest.AnnotationType != AnnotationType.Reviewed)
            {
                throw new Exception("Invalid request");
            }
            await _annotations.CreateAnnotation(annotationRequest.ToDomainModel()).ConfigureAwait(false);
            return OkIfValid(annotationSigned);
        }
        [HttpPost]
        [Route("api/annotations/fail")]
        [Authorize(Roles = ReviewerRights.CanAnnotatefail)]
        [MustFeature(ReviewerRights.CanAnnotatefail, ElasticUserHistoryType.UserChange, "Create new review annotation")]
        public async Task<IActionResult> CreateAnnotationFail([FromBody] AnnotationRequestSigned annotationSigned)
        {
            var refinedAnnotationSigned = AppendSignatures(annotationSigned);
            var annotationRequest = refinedAnnotationSigned.AnnotationRequest;
            // Only Fail requests reach CreateAnnotation through this route, which needs
            // CanAnnotatefail.
            if (annotationRequest.AnnotationType != AnnotationType.Fail)
            {
                throw new Exception("Invalid request");
            }
            await _annotations.CreateAnnotation(annotationRequest.ToDomainModel()).ConfigureAwait(false);
            return OkIfValid(annotationSigned);
        }

        private AnnotationRequestSigned AppendSignatures(AnnotationRequestSigned request)
        {
            // Copies the content before anything is appended, so AnnotationText keeps the text
            // exactly as the caller sent it.
            request.AnnotationRequest.AnnotationText = request.AnnotationRequest.Content;
            // Signatures and Signatures.Signature are dereferenced without checks, so both must be
            // present; only the inner Signature value decides whether anything is appended.
            if (request.Signatures.Signature.Signature != null)
            {
                // With content "ok", label L and signer S, Content becomes "ok, L:S".
                request.AnnotationRequest.Content += ", " + _translations.Translate(TranslationKey.SignedBy, "none") + ":" +
                                                     request.Signatures.Signature.SignedBy;
                request.AnnotationRequest.SignedBy = request.Signatures.Signature.SignedBy;
                // An authorisation is recorded only for a signed request; without a signature it
                // is ignored even when present.
                if (request.Signatures.Authorisation != null)
                {
                    // Continuing the example with authoriser A and label M, Content becomes "ok,
                    // L:S, M:A".
                    request.AnnotationRequest.Content += ", " + _translations.Translate(TranslationKey.AuthorisedBy, "none") + ":" +
                                                     request.Signatures.Authorisation.SignedBy;
                    request.AnnotationRequest.AuthorizedBy = request.Signatures.Authorisation.SignedBy;
                }
            }
            return request;
        }

        
    }
}
