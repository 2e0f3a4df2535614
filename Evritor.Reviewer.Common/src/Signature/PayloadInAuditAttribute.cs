using System;

namespace Evritor.Reviewer.Common.Signature
{
    /// <summary>
    /// Marks a property whose value is written into the audit entry of a signed action, as
    /// "Description:value".
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class PayloadInAuditAttribute : Attribute
    {
        public PayloadInAuditAttribute(string description)
        {
            Description = description;
        }

        /// <summary>
        /// The label put before the value in the audit text.
        /// </summary>
        public string Description { get; }
    }
}
