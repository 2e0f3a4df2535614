using AspNetCore.Identity.ElasticSearch;
using Evritor.Reviewer.Common.EsMigration;
using Microsoft.AspNetCore.Identity;
using Elasticsearch.Net;
using Nest;
using Xunit;

namespace Reviewer.Tests;

public class IdentityStoreTests
{
    // The Elasticsearch stand-in that .ci/run starts; REVIEWER_ES_URL points elsewhere for a local run.
    private static readonly Uri EsUrl = new Uri(Environment.GetEnvironmentVariable("REVIEWER_ES_URL") ?? "http://127.0.0.1:9200");

    /// <summary>
    /// Every test gets its own index, so documents from other tests or runs are never found.
    /// </summary>
    private static (IElasticClient, ElasticOptions) NewIndex()
    {
        var client = new ElasticClient(new ConnectionSettings(EsUrl));
        return (client, new ElasticOptions { Index = "identity-test-" + Guid.NewGuid().ToString("N") });
    }

    [Fact]
    public async Task CreatedUserIsFoundByIdNameAndEmail()
    {
        var (client, options) = NewIndex();
        var store = new ElasticUserStore<ElasticUser, ElasticRole>(client, options);
        // Mixed-case name and email, so the lookups below can be made in upper case.
        var user = new ElasticUser { UserName = "Operator.One", Email = new ElasticConfirmation("Operator.One@Example.com") };

        await store.CreateAsync(user);

        // UserManager hands the store upper-case names; they match whatever the case.
        var byName = await store.FindByNameAsync("OPERATOR.ONE");
        Assert.NotNull(byName);
        Assert.Equal(user.Id, byName.Id);
        Assert.Equal("Operator.One", byName.UserName);
        Assert.Equal(user.Id, (await store.FindByIdAsync(user.Id)).Id);
        Assert.Equal(user.Id, (await store.FindByEmailAsync("OPERATOR.ONE@EXAMPLE.COM")).Id);
        // An unknown name gives null, not an exception.
        Assert.Null(await store.FindByNameAsync("OPERATOR.TWO"));
    }

    [Fact]
    public async Task IdentitySettingsAreStoredOnceAndFoundAgain()
    {
        var (client, options) = NewIndex();
        // The IdentityOptions passed in are used only as the defaults for the first read.
        var store = new ElasticIdentityOptionsStore<ElasticUser, ElasticRole>(client, options, new IdentityOptions());

        // The first read stores the defaults; later reads find that same document by its kind.
        var first = await store.GetAsync();
        var second = await store.GetAsync();

        Assert.False(string.IsNullOrEmpty(first.Id));
        Assert.Equal(first.Id, second.Id);
        // The stored settings require 12 characters, more than the 6 of IdentityOptions' own
        // default.
        Assert.Equal(12, second.Password.RequiredLength);
        // Only one settings document exists, so the second read stored nothing.
        Assert.Equal(1, (await client.CountAsync<ElasticIdentityOptions>(c => c.Index(options.Index))).Count);
    }

    [Fact]
    public async Task UserRolesComeFromTheGroupDocumentAndCanBeSwitchedOff()
    {
        var (client, options) = NewIndex();
        var store = new ElasticUserStore<ElasticUser, ElasticRole>(client, options);
        var groups = new ElasticRoleGroupStore<ElasticUser, ElasticRole>(client, options);

        // The group is stored with canprint only.
        var group = new ElasticUserRoleGroup("Quality") { Roles = new List<ElasticRole> { new ElasticRole { Name = "canprint" } } };
        await groups.SetAsync(group);
        // The user keeps its own copy of the group, without the roles added to the group later.
        var user = new ElasticUser { UserName = "quality.user", Groups = new List<ElasticUserRoleGroup> { new ElasticUserRoleGroup("Quality") { Id = group.Id } } };
        await store.CreateAsync(user);
        group.Roles.Add(new ElasticRole { Name = "canmanageuserviews" });
        await groups.SetAsync(group);

        // Role names are compared without case. The roles come from the stored group at check
        // time, so the role added later counts.
        Assert.True(await store.IsInRoleAsync(user, "CANMANAGEUSERVIEWS"));
        Assert.Equal(new[] { "canmanageuserviews", "canprint" }, (await store.GetRolesAsync(user)).OrderBy(x => x));

        // The removal is made on the user object only, and UpdateAsync stores it.
        await store.RemoveFromRoleAsync(user, "CANPRINT");
        await store.UpdateAsync(user);

        var stored = await store.FindByIdAsync(user.Id);
        // Read back from the store: the user no longer has canprint even though the group still
        // does.
        Assert.False(await store.IsInRoleAsync(stored, "CANPRINT"));
        Assert.Equal(new[] { "canmanageuserviews" }, await store.GetRolesAsync(stored));
    }
}
