namespace AspNetCore.Identity.ElasticSearch
{
    /// <summary>
    /// Members have no explicit numbers, so inserting or reordering one shifts every later value.
    /// </summary>
    public enum ElasticUserHistoryType
    {
        Notification,
        Other,
        AccountCreation,
        EmailValidation,
        PasswordReset,
        PasswordChange,
        Login,
        Logout,
        Token,
        Administration,
        PrintConfigChange,
        Annotation,
        RoleManagement,
        ServerManagement,
        UserSignature,
        PointProperties,
        Reporting
    }
}
