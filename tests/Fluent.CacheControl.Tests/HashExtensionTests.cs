/*
 * Checks that Hash follows content. Two distinct Orders with equal fields hash alike, and changing
 * only Id changes the hash, so object identity plays no part.
 */
using Fluent.CacheControl.Extensions;
using Xunit;

namespace Fluent.CacheControl.Tests
{
    public class HashExtensionTests
    {
        [Fact]
        public void HashIsEqualForEqualContentAndDiffersForOtherContent()
        {
            var order = new CacheOperationsTests.Order { Id = 1, Name = "first" };
            Assert.Equal(order.Hash(), new CacheOperationsTests.Order { Id = 1, Name = "first" }.Hash());
            Assert.NotEqual(order.Hash(), new CacheOperationsTests.Order { Id = 2, Name = "first" }.Hash());
        }
    }
}
