namespace Evritor.Reviewer.Domain.Constants
{
    /// <summary>
    /// Names of the annotation permissions as the security policy lists them; they are the role
    /// names the annotation routes require and the policies their audit entries name.
    /// </summary>
    public static class ReviewerRights
    {
        public const string CanAnnotate = "canannotate";
        public const string CanApprove = "canapprove";
        public const string CanReview = "canreview";
        public const string CanAnnotatefail = "canannotatefail";
        public const string CanRelease = "canrelease";
    }
}
