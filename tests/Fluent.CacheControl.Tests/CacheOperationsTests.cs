using Fluent.ProcessCommunication;
using System;
using System.Diagnostics;
using System.Threading;
using Xunit;

namespace Fluent.CacheControl.Tests
{
    public class CacheOperationsTests
    {
        public class Order
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public decimal Total { get; set; }
        }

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
        public void DeleteRemovesTheItem()
        {
            var cache = Open("tests-delete");
            cache.Add("key", "content", TimeSpan.FromMinutes(1));
            Assert.Equal(eOperationReturn.SUCCESS, cache.Delete("key").Result);
            Assert.Null(cache.Get<string>("key"));
        }
    }
}
