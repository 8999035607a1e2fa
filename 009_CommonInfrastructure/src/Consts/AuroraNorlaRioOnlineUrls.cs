/*
 * Replaces its base's four virtual commerce links (buy, first trial, activation, purchase) and
 * inherits everything else; Buy and Purchase share one link.
 */
namespace Common.Infrastructure.Consts
{
    public class AuroraNorlaRioOnlineUrls : AuroraOnlineUrls
    {
        #region Overrides

        public override string Buy => "http://links.vendor.example/CT";

        public override string OnFirstTrial => "http://links.vendor.example/CT?c_url=1";

        public override string OnActivated => "http://links.vendor.example/CT?c_url=2";

        public override string Purchase => "http://links.vendor.example/CT";

        #endregion
    }
}
