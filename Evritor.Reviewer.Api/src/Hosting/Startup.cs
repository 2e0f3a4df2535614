using System;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using AspNetCore.Identity.ElasticSearch;
using AspNetCore.Identity.ElasticSearch.Token;
using Evritor.Reviewer.Api.Controllers.Addons;
using Evritor.Reviewer.Api.Extensions;
using Evritor.Reviewer.Api.Hosting.Authentication;
using Evritor.Reviewer.Api.Hosting.Email;
using Evritor.Reviewer.Api.Hosting.OpcUa;
using Evritor.Reviewer.Api.Hosting.ScheduledTasks;
using Evritor.Reviewer.Api.Models.Binding;
using Evritor.Reviewer.Api.Models.Validation;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Common.ApiToClientService;
using Evritor.Reviewer.Common.EsMigration;
using Evritor.Reviewer.Data;
using Evritor.Reviewer.OpcUa;
using Evritor.Reviewer.OpcUa.Interfaces;
using Evritor.Reviewer.Services;
using Evritor.Reviewer.Services.Hubs;
using Evritor.Reviewer.Services.Interfaces;
using Evritor.Reviewer.Services.Scheduler.Jobs;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.IdentityModel.Tokens;
using Nest;
using Newtonsoft.Json;
using NextGen.LicenseManager.Api.Controllers;
using NextGen.LicenseManager.Api.Extensions;
using Quartz;
using Quartz.Impl;
using Quartz.Simpl;
using Serilog;
using JwtConstants = AspNetCore.Identity.ElasticSearch.Token.JwtConstants;

namespace Evritor.Reviewer.Api.Hosting
{
  /// <summary>
  /// Builds the web service: its services, the two authentication schemes, the API controllers,
  /// the SignalR hubs and the background services, and the request pipeline in front of them.
  /// </summary>
  public class Startup
  {
    /// <summary>
    /// Set once the host begins to stop; background work that polls it then ends. A new host
    /// (a restart) clears it.
    /// </summary>
    public static bool Abort;

    /// <summary>
    /// Paths of the hubs: the browser's at /AlerterHub, the data-collection service's at
    /// AppConstants.HUB_NAME (/PrintHub). A browser's hub connection carries its token in the
    /// access_token query value.
    /// </summary>
    public const string AlerterHubPath = "/AlerterHub";
    public const string PrintHubPath = AppConstants.HUB_NAME;

    private readonly IConfigurationRoot _configuration;

    public Startup(Microsoft.Extensions.Configuration.IConfiguration configuration)
    {
      _configuration = configuration as IConfigurationRoot ?? new ConfigurationBuilder().AddConfiguration(configuration).Build();
      Abort = false;
    }

    public void ConfigureServices(IServiceCollection services)
    {
      services.AddConfiguration(_configuration);

      // Elasticsearch and the identity stores kept in it
      services.AddSingleton<IElasticClient>(new ElasticClient(new ConnectionSettings(new Uri(_configuration["Data:ESLocation"]))));
      services.Configure<ElasticOptions>(options => options.DataPath = _configuration["Data:DataPath"]);
      services.AddElasticSearchIdentity<ReviewerUser, ReviewerRole>();
      services.AddIdentityCore<ReviewerUser>()
        .AddRoles<ReviewerRole>()
        .AddSignInManager();

      services.AddReviewerServices(_configuration);
      services.AddTransient<IRevisionService, RevisionService>();
      services.AddTransient<IUsersFoldersService, UsersFoldersService>();
      services.AddTransient<ISecurityAddonService, SecurityAddonService>();
      services.AddTransient<IReviewerMailSender, EmailSender>();
      services.AddTransient<IOpcUaServerConfigService, OpcUaServerConfigService>();
      services.AddSingleton<ISchedulerFactory>(new StdSchedulerFactory());
      // The services answer the data-collection service over its PrintHub connection, unless the
      // host was built with a link of its own.
      services.AddSingleton<IApiToClientConnection>(provider => ReviewerWebHostBuilder.InterThreadService
        ?? new ApiToClientSignalR<PrintHub>(provider.GetRequiredService<IHubContext<PrintHub>>()));

      // The OPC UA server is one instance, both the service the controllers call and a hosted service.
      services.AddSingleton(_configuration.GetSection("OpcUaServer").Get<OpcUaServerSettings>() ?? new OpcUaServerSettings());
      services.AddSingleton<OpcUaService>();
      services.AddSingleton<IOpcUaService>(provider => provider.GetRequiredService<OpcUaService>());
      services.AddHostedService(provider => provider.GetRequiredService<OpcUaService>());
      services.AddHostedService<SyslogQueueService>();

      AddAuthentication(services);

      services.AddAntiforgery();
      services.AddControllers(options =>
        {
          options.Filters.Add(new ValidationFilter());
          options.ModelBinderProviders.Insert(0, new ComplexQueryBinding.BinderProvider());
          options.ModelBinderProviders.Insert(0, new CurrentUserBinding.BinderProvider());
        })
        .AddNewtonsoftJson(options => options.SerializerSettings.ReferenceLoopHandling = ReferenceLoopHandling.Ignore)
        .ConfigureApplicationPartManager(manager =>
        {
          // The controllers are in this library and in the licence manager's, which the host
          // program does not name itself.
          foreach (var assembly in new[] { typeof(Startup).Assembly, typeof(LicenseController).Assembly })
          {
            if (!manager.ApplicationParts.OfType<AssemblyPart>().Any(x => x.Assembly == assembly))
            {
              manager.ApplicationParts.Add(new AssemblyPart(assembly));
            }
          }
        });
      services.AddSignalR();
    }

    public void Configure(IApplicationBuilder app, IHostApplicationLifetime lifetime)
    {
      lifetime.ApplicationStopping.Register(() => Abort = true);

      CreateIdentityIndex(app.ApplicationServices);
      PrepareStore(app.ApplicationServices).GetAwaiter().GetResult();

      app.UseMiddleware<ErrorHandlingMiddleware>();
      app.UseLicenseManagerStaticFiles();
      app.UseReviewerStaticFiles(app.ApplicationServices.GetRequiredService<Services.Interfaces.IConfiguration>().RootFolder);
      app.UseRouting();
      app.UseAuthentication();
      app.UseAuthorization();
      app.UseEndpoints(endpoints =>
      {
        endpoints.MapControllers();
        endpoints.MapHub<AlerterHub>(AlerterHubPath);
        endpoints.MapHub<PrintHub>(PrintHubPath);
      });

      // The scheduler runs with the host: its jobs are built with their constructor services, and
      // the Initialize job schedules the stored ones.
      var scheduler = app.ApplicationServices.GetRequiredService<ISchedulerFactory>().GetScheduler().GetAwaiter().GetResult();
      scheduler.JobFactory = new MicrosoftDependencyInjectionJobFactory(app.ApplicationServices, Microsoft.Extensions.Options.Options.Create(new QuartzOptions()));
      scheduler.ScheduleJob(JobBuilder.Create<Initialize>().Build(), TriggerBuilder.Create().StartNow().Build()).GetAwaiter().GetResult();
      scheduler.Start().GetAwaiter().GetResult();
      lifetime.ApplicationStopping.Register(() => scheduler.Shutdown().GetAwaiter().GetResult());

      // Files dropped into the import folder are picked up from now on.
      app.ApplicationServices.GetRequiredService<IInBoxService>().Start();
    }

    /// <summary>
    /// Bearer: the tokens TokenGenerator signs with a key made once per process, refused once
    /// revoked; each accepted request is noted on the user's session. SharedSecret: the
    /// data-collection service on the same machine.
    /// </summary>
    private static void AddAuthentication(IServiceCollection services)
    {
      if (string.IsNullOrEmpty(JwtConstants.GetSK()))
      {
        JwtConstants.SetSK(Utils.GetUniqueString(64));
      }

      services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme)
        .AddJwtBearer(options =>
        {
          options.RequireHttpsMetadata = false;
          options.TokenValidationParameters = new TokenValidationParameters
          {
            ValidateIssuerSigningKey = true,
            IssuerSigningKey = new SymmetricSecurityKey(Encoding.ASCII.GetBytes(JwtConstants.GetSK())),
            ValidIssuer = JwtConstants.Issuer,
            ValidAudience = JwtConstants.Audience,
            ValidateLifetime = true,
            ClockSkew = TimeSpan.Zero
          };
          options.Events = new JwtBearerEvents
          {
            OnMessageReceived = context =>
            {
              string token = context.Request.Query["access_token"];
              if (!string.IsNullOrEmpty(token)
                && (context.Request.Path.StartsWithSegments(AlerterHubPath) || context.Request.Path.StartsWithSegments(PrintHubPath)))
              {
                context.Token = token;
              }
              return Task.CompletedTask;
            },
            OnTokenValidated = context =>
            {
              var tokenId = context.Principal.FindFirst(JwtRegisteredClaimNames.Jti)?.Value;
              if (tokenId != null && ReviewerWebHostBuilder.RevokedTokens != null && ReviewerWebHostBuilder.RevokedTokens.ContainsKey(tokenId))
              {
                context.Fail("Token revoked");
                return Task.CompletedTask;
              }

              var userName = context.Principal.Identity?.Name;
              if (userName != null && ReviewerWebHostBuilder.Sessions != null)
              {
                lock (ReviewerWebHostBuilder.Sessions)
                {
                  var session = ReviewerWebHostBuilder.Sessions.LastOrDefault(x => x.UserName == userName);
                  if (session != null)
                  {
                    session.LastActionAt = DateTime.Now;
                    session.LastAction = context.Request.Method + " " + context.Request.Path;
                  }
                }
              }
              return Task.CompletedTask;
            }
          };
        })
        .AddSharedSecret();
      services.AddAuthorization();
    }

    /// <summary>
    /// What the first start puts in place where it is missing: a role per built-in permission, the
    /// built-in groups with their default policy, the auto-login account (in the Admin group, with
    /// the default hash SetupController looks for) and the "Default" print options, which groups
    /// without options of their own use.
    /// </summary>
    private static async Task PrepareStore(IServiceProvider provider)
    {
      try
      {
        using (var scope = provider.CreateScope())
        {
          var roleManager = scope.ServiceProvider.GetRequiredService<RoleManager<ReviewerRole>>();
          var roles = roleManager.Roles.ToList();
          foreach (var permission in DefaultSecurityPolicy.DefaultBuiltInPermissions.Select(x => x.ToLowerInvariant()).Where(x => !roles.Any(r => r.Name == x)))
          {
            var role = new ReviewerRole { Name = permission };
            await roleManager.CreateAsync(role).ConfigureAwait(false);
            roles.Add(role);
          }

          var groupStore = scope.ServiceProvider.GetRequiredService<ElasticRoleGroupStore<ReviewerUser, ReviewerRole>>();
          var groups = groupStore.Groups.ToList();
          foreach (var name in DefaultSecurityPolicy.DefaultBuiltInUserTypes.Where(x => !groups.Any(g => g.Name == x)))
          {
            var policy = DefaultSecurityPolicy.DefaultBuiltInPolicy(name);
            var group = new ElasticUserRoleGroup(name) { BuiltIn = true, Roles = roles.Where(r => policy.Contains(r.Name)).ToList<ElasticRole>() };
            await groupStore.SetAsync(group).ConfigureAwait(false);
            groups.Add(group);
          }

          var userManager = scope.ServiceProvider.GetRequiredService<UserManager<ReviewerUser>>();
          if (!userManager.Users.Any(x => x.IsAutologin))
          {
            await userManager.CreateAsync(new ReviewerUser
            {
              UserName = AppConstants.BUILTIN_AUTOLOGIN_ACCOUNT,
              IsAutologin = true,
              PasswordHash = "AQAAAAIAAYagAAAAENThNqHT1WCJQWlo1Qd3XomFdUVK5APurnMypt/nar6iy3HClf9kcgWWFgMdX28LJQ==",
              Groups = groups.Where(x => x.Name == BuiltInUserTypes.Admin).ToList()
            }).ConfigureAwait(false);
          }

          await scope.ServiceProvider.GetRequiredService<IPrinting>().CreateOrUpdateExistingDefaultPrintOptionsIfOutOfDate().ConfigureAwait(false);
        }
      }
      catch (Exception e)
      {
        Log.Logger.Error(e, "Unable to prepare the store");
      }
    }

    /// <summary>
    /// The identity index is created with the mappings of its documents; their kind (DocType) is
    /// text with the "keyword" sub-field that the stores' term queries name (docType.keyword).
    /// Without Elasticsearch the service still starts, and the stores report the failure when they
    /// are used.
    /// </summary>
    private static void CreateIdentityIndex(IServiceProvider provider)
    {
      var client = provider.GetRequiredService<IElasticClient>();
      var index = provider.GetRequiredService<Microsoft.Extensions.Options.IOptions<ElasticOptions>>().Value.Index;
      try
      {
        if (!client.Indices.Exists(index).Exists)
        {
          var response = client.Indices.Create(index, c => c.Map<ReviewerUser>(m => m.AutoMap()
            .Properties(p => p.Text(t => t.Name(n => n.DocType).Fields(f => f.Keyword(k => k.Name("keyword")))))));
          if (!response.IsValid)
          {
            Log.Logger.Error("Unable to create the index {Index}: {Error}", index, response.ServerError?.ToString() ?? response.OriginalException?.Message);
          }
        }
      }
      catch (Exception e)
      {
        Log.Logger.Error("Unable to reach Elasticsearch at {Uri}: {Message}", client.ConnectionSettings.ConnectionPool.Nodes.FirstOrDefault()?.Uri, e.Message);
      }
    }
  }
}
