/*
 * Builds a NavigationModel over empty Moq mocks, whose members return defaults, and checks that
 * CanShowBatch then reports false.
 */
using Common.BatchProcessing.Models;
using Common.Core.Interfaces.Filters;
using Common.Infrastructure.ApplicationEnvironment;
using Moq;
using Xunit;

namespace Tests.CommonBatchProcessing
{
    public class NavigationModelTests
    {
        [Fact]
        public void Batch_IsNotOffered_WithoutTheLicensedPermission()
        {
            var navigation = new NavigationModel(Mock.Of<IPathsProvider>(), Mock.Of<IFiltersInfo>());

            Assert.False(navigation.CanShowBatch());
        }
    }
}
