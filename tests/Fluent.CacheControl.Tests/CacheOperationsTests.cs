/*
 * xUnit tests that use CacheOperations the way a caller would. Each test works under its own
 * client name and checks what Get, Delete and GetPackage return after Add or AddAsync writes.
 * AddAsync writes are checked through Eventually, which polls a condition instead of sleeping for
 * a fixed time.
 */
using Fluent.ProcessCommunication;
using System;
using System.Diagnostics;
using System.Threading;
using Xunit;

namespace Fluent.CacheControl.Tests
{
    public class CacheOperationsTests
    {
        /// <summary>
        /// Holds an int, a string and a decimal, so the tests can check that several field types
        /// survive the cache. HashExtensionTests reuses this class.
        /// </summary>
        public class Order
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public decimal Total { get; set; }
        }

        /// <summary>
        /// Init opens the channel that the client's operations reach. The no-server test leaves
        /// this step out, and that is why its Add times out.
        /// </summary>
        private static CacheOperations Open(string client)
        {
            var cache = new CacheOperations(client);
            cache.Init();
            return cache;
        }

        // AddAsync não aguarda o servidor: verifica de novo até a condição valer, por até 10 segundos.
        private static bool Eventually(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                // The 10-second limit makes a write that never lands fail the assertion instead of
                // hanging the test run.
                if (watch.ElapsedMilliseconds > 10 * 1000)
                    return false;
                Thread.Sleep(50);
            }
            return true;
        }

        [Fact]
        public void InitOpensAChannelThatEveryCacheOperationsOfTheClientReaches()
        {
            Open("tests-init").Add("key", "content", TimeSpan.FromMinutes(1));
            // A second CacheOperations for the same client is never initialised, yet it still
            // reads the key.
            Assert.Equal("content", new CacheOperations("tests-init").Get<string>("key"));

            // A name made only of whitespace counts as empty. Assert.Throws matches the exact
            // Exception type, not subclasses.
            var blank = Assert.Throws<Exception>(() => new CacheOperations(" ").Init());
            Assert.Equal("Não foi possível abrir um canal de comunicação, pois o nome do cliente está vazio.", blank.Message);
        }

        [Fact]
        public void AddStoresTheContentAndOverwritesTheSameKey()
        {
            var cache = Open("tests-add");
            var added = cache.Add("order", new Order { Id = 1, Name = "first", Total = 9.5m }, TimeSpan.FromMinutes(1));
            Assert.Equal(eOperationReturn.SUCCESS, added.Result);
            var order = cache.Get<Order>("order");
            Assert.Equal((1, "first", 9.5m), (order.Id, order.Name, order.Total));

            cache.Add("order", new Order { Id = 2, Name = "second" }, TimeSpan.FromMinutes(1));
            Assert.Equal("second", cache.Get<Order>("order").Name);
        }

        [Fact]
        public void AddWithNoServerForTheClientTimesOut()
        {
            var added = new CacheOperations("tests-no-server").Add("key", "content", TimeSpan.FromMinutes(1));
            Assert.Equal(eOperationReturn.TIMEOUT, added.Result);
        }

        [Fact]
        public void AddAsyncIsReadableAMomentLater()
        {
            var cache = Open("tests-addasync");
            cache.AddAsync("key", "content", TimeSpan.FromMinutes(1));
            Assert.True(Eventually(() => cache.Get<string>("key") == "content"));
        }

        [Fact]
        public void GetGivesTheContentAsTheTypeAskedForAndNullWhenMissingOrExpired()
        {
            var cache = Open("tests-get");
            cache.Add("number", 42, TimeSpan.FromMinutes(1));
            cache.Add("short", "content", TimeSpan.FromSeconds(1));
            Assert.Equal(42, cache.Get<int>("number"));
            // The non-generic Get converts the stored 42 to the requested long, so the result is
            // 42L.
            Assert.Equal(42L, cache.Get(typeof(long), "number"));
            Assert.Equal("content", cache.Get<string>("short"));
            Assert.Null(cache.Get<string>("never-added"));

            // A 1.5-second sleep outlasts the one-second lifetime of "short", while "number" still
            // has a minute left.
            Thread.Sleep(1500);
            Assert.Null(cache.Get<string>("short"));
        }

        [Fact]
        public void DeleteRemovesTheItem()
        {
            var cache = Open("tests-delete");
            cache.Add("key", "content", TimeSpan.FromMinutes(1));
            Assert.Equal(eOperationReturn.SUCCESS, cache.Delete("key").Result);
            Assert.Null(cache.Get<string>("key"));
        }

        [Fact]
        public void GetPackageRunsFuncOnceWhileFreshAndRenewsInTheBackgroundWhenStale()
        {
            var cache = Open("tests-package");
            var timeout = TimeSpan.FromSeconds(2);
            var runs = 0;
            Func<string> renew = () =>
            {
                // A renovação demora, para que a chamada que a dispara mostre que não a aguarda.
                if (++runs > 1)
                    Thread.Sleep(500);
                return "v" + runs;
            };

            // No package is stored yet, so renew runs (runs = 1) and v1 comes back at once.
            // Eventually waits for the write before the next call.
            Assert.Equal("v1", cache.GetPackage("package", timeout, renew));
            Assert.True(Eventually(() => cache.Get<CacheTimeOutPackage<string>>("package") != null));
            Assert.Equal("v1", cache.GetPackage("package", timeout, renew));
            Assert.Equal(1, runs);

            Thread.Sleep(timeout);
            // After 2 seconds the package is stale. The call still returns v1 immediately, and
            // renew runs again in the background to produce v2.
            Assert.Equal("v1", cache.GetPackage("package", timeout, renew));
            Assert.True(Eventually(() => cache.Get<CacheTimeOutPackage<string>>("package").Content == "v2"));
            Assert.Equal("v2", cache.GetPackage("package", timeout, renew));
            Assert.Equal(2, runs);
        }

        [Fact]
        public void GetPackageHandsItsParametersToFunc()
        {
            var cache = Open("tests-package-parameters");
            // A single extra argument reaches the function as a plain object. Several arguments
            // arrive as one object array, which this test reads by index.
            Assert.Equal("got 7", cache.GetPackage("one", TimeSpan.FromMinutes(1), (object param) => "got " + param, 7));
            Assert.Equal("a+b", cache.GetPackage("many", TimeSpan.FromMinutes(1), (object[] param) => param[0] + "+" + param[1], "a", "b"));
        }
    }
}
