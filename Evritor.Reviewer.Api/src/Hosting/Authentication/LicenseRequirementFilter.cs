/*
 * Gates controller actions on licensed features. Each attribute makes MVC create
 * LicenseRequirementFilter with a comma-separated list of feature codes as its constructor
 * argument. The filter allows the request if any listed code is among Brick.Features, and
 * otherwise sets a Forbid result.
 */
using Evritor.Reviewer.Common;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using NextGen.LicenseManager.Api.Services;

namespace Evritor.Reviewer.Api.Hosting.Authentication;

internal class AuditorAddonRequirementAttribute : TypeFilterAttribute
{
	public AuditorAddonRequirementAttribute() : base(typeof(LicenseRequirementFilter))
	{
		Arguments = new object[] { ReviewerFeatures.AuditorAddon };
	}
}

internal class EnterpriseRequirementAttribute : TypeFilterAttribute
{
	public EnterpriseRequirementAttribute() : base(typeof(LicenseRequirementFilter))
	{
		Arguments = new object[] { ReviewerFeatures.EvritorDataReviewerEnterprise };
	}
}

internal class LicenseRequirementAttribute : TypeFilterAttribute
{
	public LicenseRequirementAttribute(string licenceType) : base(typeof(LicenseRequirementFilter))
	{
		Arguments = new object[] { licenceType };
	}
}

public class LicenseRequirementFilter : IAuthorizationFilter
{
	private readonly string _licenceType;

	public LicenseRequirementFilter(string licenceType)
	{
		_licenceType = licenceType;
	}

	public void OnAuthorization(AuthorizationFilterContext context)
	{
		if (context == null)
		{
			throw new ArgumentNullException($"no context");
		}

		// Spaces are removed only on the listed side, and case is ignored on both: a listed "
		// Auditor Addon" matches a feature code "AuditorAddon" but not one spelled "Auditor
		// Addon".
		var licences = _licenceType.Split(',');
		var match = false;

		foreach (var licence in licences)
		{
			if (Brick.Features.Any(x => x.Code.ToUpper() == licence.Replace(" ", string.Empty).ToUpper()))
			{
				match = true;
				break;
			}
		}

		if (!match)
		{
			context.Result = new ForbidResult();
		}
	}
}
