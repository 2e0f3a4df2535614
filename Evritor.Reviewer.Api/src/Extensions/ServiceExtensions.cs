/*
 * Registers the reviewer API's services with the dependency-injection container and exposes its
 * configuration to them. AddReviewerServices maps each interface to one implementation, mostly as
 * transient (a new instance on every resolution) and with a few singletons shared for the
 * application's lifetime. It builds the import factory from delegates that resolve the file
 * importers and data consumers only when called. AddConfiguration wraps the configuration root in
 * a single ApiConfiguration and registers that one object under two interfaces. Both are extension
 * methods called on the service collection at startup, before the provider is built.
 */
using Evritor.Data.Pkd;
using Evritor.Data.Uhh;
using Evritor.Reviewer.Api.Hosting;
using Evritor.Reviewer.Api.Hosting.Authentication;
using Evritor.Reviewer.Data;
using Evritor.Reviewer.Data.Events;
using Evritor.Reviewer.Data.ElasticSearch;
using Evritor.Reviewer.Data.ElasticSearch.DataConsumers;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.Services;
using Evritor.Reviewer.Services.Interfaces;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Evritor.Reviewer.Services.ExportFormatting.Html.Interfaces;
using Evritor.Reviewer.Services.ExportFormatting.Html;
using Evritor.Reviewer.Services.ExportFormatting.Interfaces;
using Evritor.Reviewer.Services.ExportFormatting;

namespace Evritor.Reviewer.Api.Extensions
{
  public static class ServiceExtensions
  {
    /// <summary>
    /// Each interface here is registered once. If the same interface is registered again later, the
    /// container resolves the last registration.
    /// </summary>
    public static void AddReviewerServices(this IServiceCollection services, Microsoft.Extensions.Configuration.IConfiguration config)
    {
      // A singleton is created once per provider and shared by every request, so any state it
      // keeps persists between requests and is reached from concurrent calls.
      services.AddSingleton<IInBoxService, InBoxService>();
      services.AddSingleton<IHttpContextAccessor, HttpContextAccessor>();
      services.AddSingleton<ILicense, LicenseManager>();
      // Transient services get a fresh instance on each injection, so two consumers in the same
      // request do not share one instance.
      services.AddTransient<IUserData, UserData>();
      services.AddTransient<IUserProfile, UserProfile>();
      services.AddTransient<IAnnotations, Services.Annotations>();
      services.AddTransient<IChannelSamples, ChannelSamples>();
      services.AddTransient<IExports, Exports>();
      services.AddTransient<IFileStorage, FileStorage>();
      services.AddTransient<IGroupSamples, GroupSamples>();
      services.AddTransient<IGroups, Groups>();
      services.AddTransient<IImports, Imports>();
      services.AddTransient<IPrinters, Printers>();
      services.AddTransient<IPrinting, Printing>();
      services.AddTransient<IGlobalOptionsService, GlobalOptionsService>();
      services.AddTransient<ITranslations, Translations>();
      services.AddTransient<IServiceUser, ServiceUser>();
      services.AddTransient<INotificationService, NotificationService>();
      services.AddTransient<IInstrumentConfigService, InstrumentConfigService>();
      services.AddTransient<IScheduledReportsService, ScheduledReportsService>();
      services.AddTransient<ICsvFormatter, CsvFormatter>();
      // The PDF formatter is the only formatter kept as a singleton. The other formatters are
      // transient, so one PDF formatter instance serves every export.
      services.AddSingleton<IPdfFormatter, PdfFormatter>();
      services.AddTransient<IHtmlFormatter, HtmlFormatter>();
      services.AddTransient<IHtmlTableFormatter, HtmlTableFormatter>();
      services.AddTransient<ISvgChartFormatter, SvgChartFormatter>();
      services.AddTransient<ISvgReportChartFormatter, SvgReportChartFormatter>();
      services.AddTransient<IChannelData, ChannelData>();
      services.AddTransient<IGroupData, GroupData>();
      services.AddTransient<IGroupSampleData, GroupSampleData>();
      services.AddTransient<IChannelPropertiesService, ChannelPropertiesService>();
      services.AddTransient<IImportData, ImportData>();
      services.AddTransient<IMessageData, MessageData>();
      services.AddTransient<IPrinterData, PrinterData>();
      services.AddTransient<IPrintingData, PrintingData>();
      services.AddTransient<IOpcUaConfigData, OpcUaConfigData>();
      // The indexing service is shared application-wide, while the Elastic data classes below are
      // created per resolution.
      services.AddSingleton<IElasticIndexing, ElasticIndexing>();
      services.AddTransient<IElasticBatchData, ElasticBatchData>();
      services.AddTransient<IElasticGroupData, ElasticGroupData>();
      services.AddTransient<IElasticGroupSampleData, ElasticGroupSampleData>();
      services.AddTransient<IElasticChannelPropertiesData, ElasticChannelPropertiesData>();
      services.AddTransient<IElasticImportData, ElasticImportData>();
      services.AddTransient<IElasticMessageData, ElasticMessageData>();
      services.AddTransient<IElasticPrinterData, ElasticPrinterData>();
      services.AddTransient<IElasticPrintingData, ElasticPrintingData>();
      services.AddTransient<IElasticUserData, ElasticUserData>();
      services.AddTransient<IElasticServiceUserData, ElasticServiceUserData>();
      services.AddTransient<IElasticGlobalOptionsData, ElasticGlobalOptionsData>();
      services.AddTransient<IElasticOpcUaConfigData, ElasticOpcUaConfigData>();
      // The import factory below resolves these four registrations through its delegates, so
      // changing their interface or implementation changes what every import uses.
      services.AddTransient<IPkdDataConsumer, PkdElasticConsumer>();
      services.AddTransient<IUhhDataConsumer, UhhElasticConsumer>();
      services.AddTransient<IPkdFileImporter, PkdFileImporter>();
      services.AddTransient<IUhhFileImporter, UhhFileImporter>();
      services.AddTransient<ISSLConfig, SSLConfig>();
      services.AddSingleton<IWebHostEvent, WebHostEvent>();
      // The factory is built by hand from four resolving delegates, so each import gets fresh
      // importers and consumers; GetService returns null for an unregistered one, so the four
      // registrations it uses must stay in place.
      services.AddTransient<ImportServiceFactory, ImportServiceFactory>(
          provider => new ImportServiceFactory(
              () => provider.GetService<IUhhFileImporter>(),
              () => provider.GetService<IPkdFileImporter>(),
              () => provider.GetService<IUhhDataConsumer>(),
              () => provider.GetService<IPkdDataConsumer>()));
      services.AddTransient<ILoginService, LoginService>();
      // A single scheduler instance lives for the whole application, so scheduled work is driven
      // from one place.
      services.AddSingleton<ISchedulerService, SchedulerService>();
      services.AddSingleton<ISyslogService, SyslogService>();
    }

    /// <summary>
    /// One ApiConfiguration is built from the configuration root and registered under both
    /// IDataConfiguration and the services' IConfiguration. Both interfaces therefore resolve to
    /// the same object and read the same settings.
    /// </summary>
    public static void AddConfiguration(this IServiceCollection services, IConfigurationRoot configuration)
    {
      ApiConfiguration apiConfiguration = new ApiConfiguration(configuration);
      services.AddSingleton<IDataConfiguration>(apiConfiguration);
      services.AddSingleton<Services.Interfaces.IConfiguration>((Services.Interfaces.IConfiguration) apiConfiguration);
    }
  }
}
