using System.Reflection;
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Domain.Enumerations;
using PrintEntry = Evritor.Reviewer.Domain.PrintEntry;

namespace Evritor.Reviewer.Data
{
    /// <summary>
    /// Print settings, the shared print header image and the record of printed batches, between
    /// the domain models and their stored form.
    /// </summary>
    public class PrintingData : IPrintingData
    {
        /// <summary>
        /// The group id of the settings every group without its own starts from.
        /// </summary>
        private const string DefaultGroupId = "Default";

        /// <summary>
        /// The property lists are read once per type. Settings are copied between PrintOptions and
        /// PrintingOptions by matching names, so a property with no namesake on the other side is
        /// skipped on both copies.
        /// </summary>
        private static readonly PropertyInfo[] DomainProperties = typeof(PrintOptions).GetProperties();
        private static readonly Dictionary<string, PropertyInfo> StoredProperties =
            typeof(PrintingOptions).GetProperties().ToDictionary(x => x.Name);

        private readonly IElasticPrintingData _elasticPrintingData;
        private readonly IElasticGlobalOptionsData _elasticGlobalOptionsData;

        public PrintingData(IElasticPrintingData elasticPrintingData, IElasticGlobalOptionsData elasticGlobalOptionsData)
        {
            _elasticPrintingData = elasticPrintingData;
            _elasticGlobalOptionsData = elasticGlobalOptionsData;
        }

        /// <summary>
        /// Stores the header image every print shows, replacing the one stored before.
        /// </summary>
        public async Task SetPrintHeaderImage(PrintHeaderImage printHeaderImage)
        {
            if (printHeaderImage == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            var image = new UserImage
            {
                UserName = printHeaderImage.UserName,
                Data = printHeaderImage.EncodedImage,
                Timestamp = printHeaderImage.Uploaded
            };

            // Only one header image is kept. Value tells whether it exists, and Key is the stored
            // id the update overwrites.
            var existing = await _elasticPrintingData.UserImageExists().ConfigureAwait(false);
            if (existing.Value)
            {
                await _elasticPrintingData.UpdateUserImage(image, existing.Key).ConfigureAwait(false);
            }
            else
            {
                await _elasticPrintingData.AddUserImage(image).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The group's print settings, or null when the group has none of its own.
        /// </summary>
        public async Task<PrintOptions> GetPrintingOptions(string groupId)
        {
            var stored = await _elasticPrintingData.GetPrintingOptions(groupId).ConfigureAwait(false);
            // A group with no stored settings gives null, not an empty PrintOptions.
            return stored == null ? null : ToDomain(stored);
        }

        /// <summary>
        /// Writes the group's print settings over those it has, or adds them.
        /// </summary>
        public async Task SetPrintingOptions(PrintOptions printOptions)
        {
            if (printOptions == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            // Each save stamps a new UTC TimeStamp, even if no setting changed.
            var stored = ToStored(printOptions);
            var id = await _elasticPrintingData.GetPrintingOptionsId(printOptions.GroupId).ConfigureAwait(false);
            // A null or empty id means the group has nothing stored yet, so its first save creates
            // the record.
            if (string.IsNullOrEmpty(id))
            {
                await _elasticPrintingData.CreatePrintingOptions(stored).ConfigureAwait(false);
            }
            else
            {
                await _elasticPrintingData.UpdatePrintingOptions(stored, id).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Makes sure the "Default" print settings exist and list what later versions added: every
        /// message type and the print detail features of the global options.
        /// </summary>
        public async Task CreateOrUpdateExistingDefaultPrintOptionsIfOutOfDate()
        {
            var current = await GetPrintingOptions(DefaultGroupId).ConfigureAwait(false);
            var globalOptions = await _elasticGlobalOptionsData.GetGlobalOptions().ConfigureAwait(false);
            // Without global options no print detail features are added, and a new default falls
            // back to "en".
            var features = globalOptions?.PrintDetailFeatures ?? new List<KeyValuePair<string, bool>>();

            if (current == null)
            {
                await SetPrintingOptions(new PrintOptions
                {
                    DefaultOption = true,
                    GroupId = DefaultGroupId,
                    ChartTitle = string.Empty,
                    UserFolder = string.Empty,
                    IncludeChart = true,
                    IncludeMessages = true,
                    MessageTypes = GetAllMessageTypes(),
                    SelectedChannels = new List<string>(),
                    HiddenScales = new List<string>(),
                    PaperSize = PaperSize.A4,
                    PrinterName = string.Empty,
                    Language = globalOptions?.OutputLanguage ?? "en",
                    PrintDetailSettings = features.ToList()
                }).ConfigureAwait(false);
                return;
            }

            var changed = false;
            // The message types are filled in only when the list is null or empty. A list that has
            // entries is kept as it is, even when it lacks newer message types.
            if (current.MessageTypes == null || current.MessageTypes.Count == 0)
            {
                current.MessageTypes = GetAllMessageTypes();
                changed = true;
            }

            // Entries the default already has keep their own on/off value. Only keys it lacks are
            // added, with the value from the global options. The filter is evaluated lazily
            // against the growing list, so a key listed twice in the features is added once.
            current.PrintDetailSettings ??= new List<KeyValuePair<string, bool>>();
            foreach (var feature in features.Where(f => current.PrintDetailSettings.All(s => s.Key != f.Key)))
            {
                current.PrintDetailSettings.Add(feature);
                changed = true;
            }

            // The settings are written back only when something was added, so an up-to-date
            // default is not stamped again.
            if (changed)
            {
                await SetPrintingOptions(current).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Records that the batch was printed to filePath now; a batch printed before keeps one
        /// record, updated.
        /// </summary>
        public async Task CreatePrintEntry(string groupId, string batchId, string batchName, DateTime batchEnd, string filePath)
        {
            // The entry time is local, while the settings TimeStamp is stored as UTC.
            var created = DateTime.Now;
            // A group and batch pair has at most one entry, and printing again overwrites its path
            // and time.
            var id = await _elasticPrintingData.GetPrintEntryId(groupId, batchId).ConfigureAwait(false);
            if (string.IsNullOrEmpty(id))
            {
                await _elasticPrintingData.CreatePrintEntry(groupId, batchId, batchName, batchEnd, filePath, created).ConfigureAwait(false);
            }
            else
            {
                await _elasticPrintingData.UpdatePrintEntry(id, groupId, batchId, batchName, batchEnd, filePath, created).ConfigureAwait(false);
            }
        }

        public async Task<List<PrintEntry>> GetPrintEntriesByGroupId(string groupId, DateTime start, DateTime end)
        {
            return ToDomain(await _elasticPrintingData.GetPrintEntriesByGroupId(groupId, start, end).ConfigureAwait(false));
        }

        public async Task<List<PrintEntry>> GetPrintEntriesByGroupIdAndBatchId(string groupId, List<string> batchIdList, DateTime start, DateTime end)
        {
            var result = new List<PrintEntry>();
            // A null batch list gives an empty result. Each batch id is a separate query, and the
            // results are appended in list order.
            foreach (var batchId in batchIdList ?? new List<string>())
            {
                result.AddRange(ToDomain(await _elasticPrintingData.GetPrintEntriesByGroupIdAndBatchId(groupId, batchId, start, end).ConfigureAwait(false)));
            }
            return result;
        }

        public async Task<List<PrintEntry>> GetPrintEntriesByBatchId(string groupId, DateTime groupStart, DateTime start, DateTime end)
        {
            return ToDomain(await _elasticPrintingData.GetPrintEntriesByBatchId(groupId, groupStart, start, end).ConfigureAwait(false));
        }

        public List<MessageType> GetAllMessageTypes()
        {
            // The values come in declaration order, all of them, including any added later to
            // MessageType.
            return Enum.GetValues(typeof(MessageType)).Cast<MessageType>().ToList();
        }

        private static List<PrintEntry> ToDomain(IEnumerable<ElasticSearch.DataModels.PrintEntry> entries)
        {
            // A null result gives an empty list. FileName is the last segment of FilePath, e.g.
            // "reports\b1.pdf" gives "b1.pdf".
            return (entries ?? Enumerable.Empty<ElasticSearch.DataModels.PrintEntry>()).Select(x => new PrintEntry
            {
                Created = x.Created,
                FilePath = x.FilePath,
                GroupId = x.GroupId,
                BatchId = x.BatchId,
                BatchName = x.BatchName,
                BatchEnd = x.BatchEnd,
                FileName = Path.GetFileName(x.FilePath)
            }).ToList();
        }

        /// <summary>
        /// Every setting is copied under its own name; the print details are PrintDetailSettings
        /// in the domain and PrintDetailFeatures when stored.
        /// </summary>
        private static PrintOptions ToDomain(PrintingOptions stored)
        {
            var options = new PrintOptions();
            foreach (var property in DomainProperties)
            {
                // A domain property is set only when it has a setter and the stored type has a
                // property of the same name. The two properties must have assignable types, or
                // SetValue throws.
                if (property.CanWrite && StoredProperties.TryGetValue(property.Name, out var source))
                {
                    property.SetValue(options, source.GetValue(stored));
                }
            }
            // The names differ, so the reflection copy misses this pair. The same list instance is
            // passed, not a copy.
            options.PrintDetailSettings = stored.PrintDetailFeatures;
            return options;
        }

        private static PrintingOptions ToStored(PrintOptions options)
        {
            var stored = new PrintingOptions { TimeStamp = DateTime.Now.ToUniversalTime() };
            foreach (var property in DomainProperties)
            {
                // Here the stored property needs the setter. Domain properties are read whether or
                // not they can be written.
                if (StoredProperties.TryGetValue(property.Name, out var target) && target.CanWrite)
                {
                    target.SetValue(stored, property.GetValue(options));
                }
            }
            stored.PrintDetailFeatures = options.PrintDetailSettings;
            return stored;
        }
    }
}
