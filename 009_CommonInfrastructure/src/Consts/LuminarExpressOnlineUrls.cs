namespace Common.Infrastructure.Consts
{
    /// <summary>
    /// Express Luminar 3 edition: it swaps the update endpoints and the load-image links only.
    /// </summary>
    public class LuminarExpressOnlineUrls : Luminar3OnlineUrls
    {
        #region Overrides

        public override string UpdateServer => "https://luminar2018express.updates.vendor.example";
        public override string UpdateInstaller => "Luminar_Express_Setup.exe";
        /// <summary>
        /// This is the same short link that OnlineUrlsBase uses, with c_url=3, for
        /// LoadImageSeldazaInLuminar.
        /// </summary>
        public override string LoadImageTutorial => "http://links.vendor.example/Cr";
        public override string LoadImageUserGuide => "http://links.vendor.example/Cr?c_url=1";
        public override string LoadImageMorePresets => "http://links.vendor.example/Cr?c_url=2";

        #endregion
    }
}
