/*
 * Reads and writes the stored global options document through IElasticGlobalOptionsData, including
 * its syslog settings. Reading the options also normalises them. The print-detail feature flags
 * are matched against the public fields of PrintDetailFeatures and the AuditorAddon license
 * feature, then sorted by key. The document is written back when entries were removed, when
 * PrintDeviation was added, or when the spreadsheet row count is zero. Saving options first
 * recomputes the static GlobalDateFormats strings from the country code and time-zone flag, then
 * stores the converted model. The syslog methods read or replace only the SyslogConfig part of the
 * same document, and SMTP status is taken from the identity options store.
 */
#region Using Directives

using AspNetCore.Identity.ElasticSearch;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Data;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Services.Interfaces;
using NextGen.LicenseManager.Api.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Brick = NextGen.LicenseManager.Api.Services.Brick;

#endregion

namespace Evritor.Reviewer.Services
{
    public class GlobalOptionsService : IGlobalOptionsService
    {
        private readonly IElasticGlobalOptionsData _elasticGlobalOptionsData;
        /// <summary>
        /// Read only by GetSyslogConfig, to report whether SMTP is configured.
        /// </summary>
        private ElasticIdentityOptionsStore<ReviewerUser, ReviewerRole> _elasticIdentityOptionsStore;

        public GlobalOptionsService(
            IElasticGlobalOptionsData elasticGlobalOptionsData,
            ElasticIdentityOptionsStore<ReviewerUser, ReviewerRole> elasticIdentityOptionsStore)
        {
            _elasticGlobalOptionsData = elasticGlobalOptionsData;
            _elasticIdentityOptionsStore = elasticIdentityOptionsStore;
        }
        
        public async Task<GlobalOptions> GetGlobalOptions()
        {
            var options = await _elasticGlobalOptionsData.GetGlobalOptions().ConfigureAwait(false);

            if (options == null)
            {
                // With nothing stored yet, an empty document is used so the feature reconciliation
                // below still runs on it.
                options = new Data.ElasticSearch.DataModels.GlobalOptions(string.Empty);
            }

            // The public fields of PrintDetailFeatures define the valid feature keys; the
            // dictionary maps each field name to itself.
            var fields = typeof(PrintDetailFeatures).GetFields();
            var reviewerFeatures = fields.ToDictionary(x => x.Name, x => x.Name);

            // add newly added features
            options.PrintDetailFeatures ??= [];

            foreach (var item in reviewerFeatures)
            {
                // Missing keys are added as enabled. These additions are not counted in
                // notUsedFeaturesCount, so a new key alone does not cause a save below.
                if (!options.PrintDetailFeatures.Any(x => x.Key == item.Key))
                {
                    options.PrintDetailFeatures.Add(new KeyValuePair<string, bool>(item.Key, true));
                }
            }

            // remove not used features
            int notUsedFeaturesCount = options.PrintDetailFeatures.RemoveAll(x => !reviewerFeatures.Any(y => y.Key == x.Key));

            // remove PrintDeviation if not licensed
            if (!Brick.Features.Any(x => x.Code == ReviewerFeatures.AuditorAddon))
            {
                // Brick.Features holds the licensed feature codes. Without AuditorAddon the
                // PrintDeviation entry is dropped and counted, so the trimmed list gets persisted.
                notUsedFeaturesCount += options.PrintDetailFeatures.RemoveAll(x => x.Key == "PrintDeviation");
            }
            else if (!options.PrintDetailFeatures.Any(x => x.Key == "PrintDeviation"))
            {
                // When licensed but absent, PrintDeviation is added as enabled and counted as a
                // change so that it is saved.
                options.PrintDetailFeatures.Add(new KeyValuePair<string, bool> ("PrintDeviation", true));
                notUsedFeaturesCount += 1;
            }

            // physically re-order keys
            options.PrintDetailFeatures = options.PrintDetailFeatures.OrderBy(x => x.Key).ToList();

            // Example: a stored document with NumSpreadsheetRows 0 and nothing removed is saved
            // once with 30 rows and the key-sorted list. On the next read the count is 30 and
            // nothing is removed, so no write happens.
            if (notUsedFeaturesCount > 0 || options.NumSpreadsheetRows == 0)
            {
                if (options.NumSpreadsheetRows == 0) 
                {
                    options.NumSpreadsheetRows = 30; 
                }

                await _elasticGlobalOptionsData.SetGlobalOptions(options).ConfigureAwait(false);
            }

            // The stored model is converted to the domain GlobalOptions before returning.
            return options?.ToDataModel();
        }

        /// <summary>
        /// A null argument reapplies the stored options, or defaults if none exist. The date
        /// formats are recomputed and the same values are written back.
        /// </summary>
        public async Task SetGlobalOptions(GlobalOptions? globalOptions)
        {
            if (globalOptions == null)
            {
                var globalOptionsFromStore = await _elasticGlobalOptionsData.GetGlobalOptions().ConfigureAwait(false);

                if (globalOptionsFromStore == null)
                {
                    // First-run defaults: country UK, output language from the current browser
                    // language or "en", and 30 spreadsheet rows.
                    globalOptions = new GlobalOptions
                    {
                        CountryCode = "UK",
                        OutputLanguage = BrowserLanguage.CurrentBrowserLanguage ?? "en",
                        NumSpreadsheetRows = 30
                    };
                }
                else
                {
                    globalOptions = globalOptionsFromStore.ToDataModel();

                    if (globalOptions == null)
                    {
                        // Reached when a stored document exists but its conversion yields null.
                        throw new Exception("No global opts found");
                    }                    
                }
            }

            // update all date formats
            GlobalDateFormats.LongFormat = DateFormatStrings.LongFormat(globalOptions.CountryCode, globalOptions.ShowTimeZone);
            // Each assignment updates a static member of GlobalDateFormats, so it affects every
            // later reader in the process even before the save finishes. This one passes false for
            // the time-zone flag instead of ShowTimeZone.
            GlobalDateFormats.LongFormatWithoutTimezoneNos = DateFormatStrings.LongFormatNosNoTimezone(globalOptions.CountryCode, false);
            GlobalDateFormats.LongFormatNoMs = DateFormatStrings.LongFormatNoMs(globalOptions.CountryCode, globalOptions.ShowTimeZone);
            GlobalDateFormats.LongFormatWithMs = DateFormatStrings.LongFormatWithMs(globalOptions.CountryCode, globalOptions.ShowTimeZone);
            GlobalDateFormats.ShortDateFormat = DateFormatStrings.ShortDateFormat(globalOptions.CountryCode);
            GlobalDateFormats.TimesFormat = DateFormatStrings.TimesFormat(globalOptions.CountryCode);
            GlobalDateFormats.TimesFormatShortWithAMPM = DateFormatStrings.TimesFormatShortWithAMPM(globalOptions.CountryCode);

            // The whole stored document is replaced with the converted options.
            var esOptions = globalOptions.ToElasticModel();
            await _elasticGlobalOptionsData.SetGlobalOptions(esOptions).ConfigureAwait(false);
        }

        public async Task<Data.ElasticSearch.DataModels.SyslogConfig> GetSyslogConfig()
        {
            var storedOptions = await _elasticGlobalOptionsData.GetGlobalOptions().ConfigureAwait(false);
            // Loaded on both paths below so that SmtpSettingIsOk always reflects the current SMTP
            // settings.
            var currentConfig = await _elasticIdentityOptionsStore.GetAsync().ConfigureAwait(false);

            if (storedOptions == null || storedOptions.SyslogConfig == null)
            {
                if (storedOptions == null)
                {
                    // Creates an empty stored document; the default syslog settings returned below
                    // are not saved.
                    await _elasticGlobalOptionsData.SetGlobalOptions(new Data.ElasticSearch.DataModels.GlobalOptions(""));
                }
                
                // SmtpSettingIsOk is true only when SMTP settings exist, are enabled and are
                // valid.
                return new Data.ElasticSearch.DataModels.SyslogConfig
                {
                    ApplicationName = "Evritor Data Reviewer",
                    Facility = SyslogNet.Client.Facility.LocalUse0,
                    Formatter = Data.ElasticSearch.DataModels.SyslogFormat.RFC5424,
                    FramingType = Data.ElasticSearch.DataModels.FramingType.OCTET_COUNTING,
                    Protocol = Data.ElasticSearch.DataModels.SyslogProtocols.Udp,
                    Port = 514, // In Syslog, 514 is the standard UDP port and 6514 is the standard TCP port. 
                    Encoding = Data.ElasticSearch.DataModels.SyslogEncoding.UTF8,
                    SmtpSettingIsOk = currentConfig.Smtp != null && currentConfig.Smtp.Enable && currentConfig.Smtp.ConfigIsValid
                };
            }
                       
            // we do not need to update the current config that is readonly in this case
            storedOptions.SyslogConfig.SmtpSettingIsOk = currentConfig.Smtp != null && currentConfig.Smtp.Enable && currentConfig.Smtp.ConfigIsValid;

            // SmtpSettingIsOk is set on the loaded object only and is not written back.
            return storedOptions.SyslogConfig;
        }

        /// <summary>
        /// Read-modify-write: only SyslogConfig is replaced, and the other stored options are kept.
        /// </summary>
        public async Task SetSyslogConfig(Data.ElasticSearch.DataModels.SyslogConfig syslogConfig)
        {
            var currentGlobalOptions = await _elasticGlobalOptionsData.GetGlobalOptions().ConfigureAwait(false);
            currentGlobalOptions.SyslogConfig = syslogConfig;
            await _elasticGlobalOptionsData.SetGlobalOptions(currentGlobalOptions).ConfigureAwait(false);
        }
    }
}
