namespace Luminar5.Core.Effects.EffectsGroups.DataModels
{
    public enum TabIdentifierEnum
    {
        Essentials,
            
        Creative,

        Portrait,

        Pro,

        //It is custom group identifier. Does not exist in Effects Groups json.
        LocalMaskingGroup,

        Canvas,

        History,

        /// <summary>
        /// Deprecated effects group
        /// </summary>
        Deprecated

    }
}
