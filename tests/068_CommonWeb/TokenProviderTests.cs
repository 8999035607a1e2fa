/*
 * The token provider asks the license checker for a token once and caches it. It asks again only
 * on refresh or when the checker reports a change of user. It also appends a URL-encoded token to
 * a page address.
 */
using System;
using Common.Web.Helpers;
using Common.Web.Licensing;
using Moq;
using Xunit;

namespace Tests.CommonWeb
{
    /// <summary>
    /// The web pages' token: the signed-in account's, kept until it is refreshed or another account
    /// signs in, and carried in the page's address.
    /// </summary>
    public class TokenProviderTests
    {
        [Fact]
        public async System.Threading.Tasks.Task TokenIsKeptUntilRefreshedOrTheAccountChanges()
        {
            var account = new Mock<ILicenseChecker>();
            account.Setup(checker => checker.GetUserToken()).Returns("first");
            var provider = new TokenProvider(account.Object);

            Assert.Equal("first", await provider.GetTokenAsync());
            account.Setup(checker => checker.GetUserToken()).Returns("second");
            // The checker now returns another token, yet the cached first one is still returned.
            Assert.Equal("first", await provider.GetTokenAsync());
            // Refreshing asks the checker again and replaces the cached token.
            Assert.Equal("second", await provider.RefreshTokenAsync());

            account.Setup(checker => checker.GetUserToken()).Returns((string)null);
            // UserChanged clears the cache, so the null token now returned by the checker is
            // passed through.
            account.Raise(checker => checker.UserChanged += null, "other");
            Assert.Null(await provider.GetTokenAsync());
        }

        [Fact]
        public void PersonalizedUrlAddsTheTokenToThePageQuery()
        {
            var provider = new TokenProvider(Mock.Of<ILicenseChecker>());

            // The plus sign is encoded as %2B, and "?" starts the query when the address has none.
            Assert.Equal("https://page.example/a?token=x%2By", provider.GetPersonalizedUrl("https://page.example/a", "x+y"));
            // When the address already has a query, the token is added after "&".
            Assert.Equal("https://page.example/a?b=1&token=t", provider.GetPersonalizedUrl("https://page.example/a?b=1", "t"));
        }
    }
}
