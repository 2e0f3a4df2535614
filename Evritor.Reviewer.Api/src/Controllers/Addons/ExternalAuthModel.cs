/*
 * Plain data holder pairing a provider key with a display name.
 */
using System;

namespace Evritor.Reviewer.Api.Controllers.Addons
{
    public class ExternalAuthModel
    {
        public String ProviderKey { get; set; }
        public String DisplayName { get; set; }
    }
}
