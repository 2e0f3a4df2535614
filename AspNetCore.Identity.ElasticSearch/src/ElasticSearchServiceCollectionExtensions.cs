/*
 * Registers the Elasticsearch identity stores, user confirmation, default token provider and
 * password validator as singletons in the dependency container. Each concrete store is registered
 * once. The Identity interfaces resolve to those same instances rather than creating new ones.
 */
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using System;


namespace AspNetCore.Identity.ElasticSearch
{
    public static class ElasticSearchServiceCollectionExtensions
    {
        public static IServiceCollection AddElasticSearchIdentity<TUser, TRole>(this IServiceCollection services)
            where TUser : ElasticUser
            where TRole : ElasticRole
        {
            services.AddSingleton<IUserConfirmation<TUser>, ElasticUserConfirmator<TUser>>();
            services.AddSingleton<ElasticIdentityOptionsStore<TUser, TRole>>();
            services.AddSingleton<ElasticUserStore<TUser, TRole>>();
            services.AddSingleton<ElasticRoleStore<TUser, TRole>>();
            services.AddSingleton<ElasticUserHistoryStore<TUser, TRole>>();
            services.AddSingleton<ElasticRoleGroupStore<TUser, TRole>>();
            services.AddSingleton<ElasticSiteStore<TUser, TRole>>();

            // Resolving through the concrete registration means IRoleStore and IRoleClaimStore
            // share one ElasticRoleStore instance with any code that injects the concrete type.
            services.AddSingleton<IUserStore<TUser>>(sp => sp.GetRequiredService<ElasticUserStore<TUser, TRole>>());
            services.AddSingleton<IRoleStore<TRole>>(sp => sp.GetRequiredService<ElasticRoleStore<TUser, TRole>>());
            services.AddSingleton<IRoleClaimStore<TRole>>(sp => sp.GetRequiredService<ElasticRoleStore<TUser, TRole>>());

            var builder = new IdentityBuilder(typeof(TUser), typeof(TRole), services);

            // Tokens from data-protection token providers, including the Default provider added
            // below, expire two hours after they are issued.
            services.Configure<DataProtectionTokenProviderOptions>(options =>
            {
                options.TokenLifespan = TimeSpan.FromHours(2);
            });

            builder.AddTokenProvider("Default", typeof(DataProtectorTokenProvider<TUser>));

            // The validator reads its rules from the singleton options store, so it is built by
            // hand with that dependency.
            services.AddSingleton<IPasswordValidator<TUser>>(sp => new ElasticPasswordValidator<TUser, TRole>(sp.GetRequiredService<ElasticIdentityOptionsStore<TUser, TRole>>()));

            return services;
        }

    }
}
