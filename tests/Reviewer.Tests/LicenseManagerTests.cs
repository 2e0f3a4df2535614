using NextGen.LicenseManager.Api.Services;
using Xunit;

namespace Reviewer.Tests;

public class LicenseManagerTests
{
    [Fact]
    public async Task RefusedActivationLeavesTheProductUnlicensed()
    {
        // The code is one the activation call refuses, so the test runs without any licence.
        var service = new LicenseService();

        var result = await service.ActivateLicense("REVIEWER-TEST-CODE");

        Assert.True(result.Error);
        // A refusal reports its own status, never ACT_OK and never an empty one.
        Assert.NotEqual("ACT_OK", result.ErrorStatus);
        Assert.False(string.IsNullOrEmpty(result.ErrorStatus));

        // A failed activation stores no code, and the licence lists the five features, none of them on.
        var licence = service.GetLicense();
        Assert.False(licence.LicenseActive);
        Assert.NotEqual("REVIEWER-TEST-CODE", licence.ActivationCode);
        Assert.Equal(new[] { "AP", "ET", "FO", "RP", "UA" }, licence.Features.Select(f => f.Code));
        Assert.DoesNotContain(licence.Features, f => f.Status);

        // A refusal must also leave Brick disabled with no features.
        Assert.Equal(Brick.ReviewerMode.Disabled, Brick.Mode);
        Assert.Empty(Brick.Features);
    }
}
