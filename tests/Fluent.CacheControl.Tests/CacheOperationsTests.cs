using Fluent.CacheControl;
using System;
using System.Diagnostics;
using System.Threading;
using Xunit;

namespace Fluent.CacheControl.Tests
{
    public class CacheOperationsTests
    {
        private static CacheOperations Open(string client)
        {
            var cache = new CacheOperations(client);
            cache.Init();
            return cache;
        }

        // AddAsync não aguarda o servidor: lê de novo até o item chegar, por até 10 segundos.
        private static T Eventually<T>(Func<T> read) where T : class
        {
            var watch = Stopwatch.StartNew();
            T value;
            while ((value = read()) == null && watch.ElapsedMilliseconds < 10 * 1000)
                Thread.Sleep(50);
            return value;
        }

        [Fact]
        public void AddAsyncIsReadableAMomentLater()
        {
            var cache = Open("tests-addasync");
            cache.AddAsync("key", "content", TimeSpan.FromMinutes(1));
            Assert.Equal("content", Eventually(() => cache.Get<string>("key")));
        }
    }
}
