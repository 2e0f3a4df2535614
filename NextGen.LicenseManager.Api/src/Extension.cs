using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace NextGen.LicenseManager.Api
{
    public static class Extension
    {
        /// <summary>
        /// Falls back to the member name when the enum value carries no Description attribute.
        /// </summary>
        public static string GetDescription(Enum value)
        {
            var memberInfo = value.GetType().GetMember(value.ToString()).FirstOrDefault();
            return memberInfo?.GetCustomAttribute(typeof(DescriptionAttribute)) is DescriptionAttribute attribute 
                ? attribute.Description : value.ToString();
        }
    }
}
