using System;
using System.Collections.Specialized;
using System.Runtime.Caching;

namespace Fluent.CacheControl
{
    /// <summary>
    /// Controle de cache em memória.
    /// </summary>
    internal class FluentCacheControl
    {
        /// <summary>
        /// Static, so every instance shares it; the last value passed to the constructor wins.
        /// </summary>
        private static int CacheMemoryLimitMegabytes { get; set; }

        private ObjectCache Cache { get; set; }

        internal FluentCacheControl(int cacheMemoryLimitMegabytes = 1024)
        {
            CacheMemoryLimitMegabytes = cacheMemoryLimitMegabytes;
            Setup();
        }

        private void Setup()
        {
            var config = new NameValueCollection
            {
                {"pollingInterval", Convert.ToString(new TimeSpan(0, 0, 10))},
                {"physicalMemoryLimitPercentage", "0"}, // 0 Caso não queira limite de memória baseado no percentual da máquina
                {"cacheMemoryLimitMegabytes", Convert.ToString(CacheMemoryLimitMegabytes)}
            };
            Cache = new MemoryCache("CustomCache", config);
        }

        public object Get(string key)
        {
            lock (this.Cache)
            {
                var res = this.Cache[key];
                // DBNull.Value is turned into null, so callers see a stored DBNull the same as a
                // missing key.
                return res == DBNull.Value ? null : res;
            }
        }

        public void Remove(string key)
        {
            lock (this.Cache)
            {
                this.Cache.Remove(key);
            }
        }

        public void Add(string key, object obj, TimeSpan timeOut)
        {
            lock (this.Cache)
            {
                // Absolute expiry: the entry is removed after timeOut whether or not it is read.
                var date = DateTimeOffset.Now.AddSeconds(timeOut.TotalSeconds);
                // Set replaces a live entry with the same key, with the new value and expiry.
                this.Cache.Set(key, obj, date);
            }
        }
    }
}
