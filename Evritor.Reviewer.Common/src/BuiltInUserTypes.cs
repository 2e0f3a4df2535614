namespace Evritor.Reviewer.Common
{
    /// <summary>
    /// The built-in user groups, one public field each, named as the group is. Each has its
    /// default permissions in DefaultSecurityPolicy.DefaultBuiltInPolicy, and a stored group whose
    /// name matches a field is marked built in.
    /// </summary>
    public static class BuiltInUserTypes
    {
        public const string User = nameof(User);
        public const string Quality = nameof(Quality);
        public const string Engineer = nameof(Engineer);
        public const string Admin = nameof(Admin);
    }
}
