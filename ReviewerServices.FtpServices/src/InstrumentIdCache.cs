/*
 * Keeps a file-name-to-instrument-id mapping in a named System.Runtime.Caching MemoryCache whose
 * memory limits and polling interval come from the constants below.
 */
using System;
using System.Collections.Specialized;
using System.Runtime.Caching;

namespace ReviewerServices.FtpServices
{
    public class InstrumentIdCache : IInstrumentIdCache, IDisposable
    {
        private readonly MemoryCache cache;

        /// <summary>
        /// Passed to MemoryCache as config strings: entries are trimmed above 500 MB or 4 percent
        /// of physical memory, checked hourly.
        /// </summary>
        private const string CacheMemoryLimitMegabytes = "500";
        private const string PhysicalMemoryLimitPercentage = "4";
        private const string PollingInterval = "01:00:00";

        public InstrumentIdCache()
        {
            NameValueCollection config = new NameValueCollection
            {
                {
                    "cacheMemoryLimitMegabytes", CacheMemoryLimitMegabytes
                },
                {
                    "physicalMemoryLimitPercentage", PhysicalMemoryLimitPercentage
                },
                {
                    "pollingInterval", PollingInterval
                }
            };

            cache = new MemoryCache("InstrumentId", config);
        }

        public string GetFromCache(string fileName)
        {
            // A name never stored, or since evicted, yields null.
            return cache[fileName] as string;
        }

        public void SetInCache(string fileName, string instrumentId)
        {
            // Replaces any earlier id stored under the same name.
            cache[fileName] = instrumentId;
        }


        private bool disposedValue = false;

        protected virtual void Dispose(bool disposing)
        {
            // Only flags disposal; later calls find the flag set and do nothing.
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }


        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
