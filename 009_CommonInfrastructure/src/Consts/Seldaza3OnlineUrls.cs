/*
 * Adds only a plugin purchase link to the shared OnlineUrlsBase links.
 */
using Common.Infrastructure.Interfaces;

namespace Common.Infrastructure.Consts
{
    public class Seldaza3OnlineUrls : OnlineUrlsBase, IOnlineUrlsMinimal
    {
        public string BuyFromPlugin => "http://links.vendor.example/CG?c_url=1";
    }
}
