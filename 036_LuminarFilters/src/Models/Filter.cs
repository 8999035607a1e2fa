namespace Luminar.Filters.Models
{
    /// <summary>
    /// The names of filters' parameters, as the effects name them.
    /// </summary>
    public static class Filter
    {
        /// <summary>
        /// The sky gradient's parameters, which its presets set.
        /// </summary>
        public static class GradualFilter
        {
            public const string Amount = nameof(Amount);
            public const string SkyExposure = nameof(SkyExposure);
            public const string Temperature = nameof(Temperature);
            public const string Tint = nameof(Tint);
            public const string DawnAmount = nameof(DawnAmount);
            public const string DawnSize = nameof(DawnSize);
            public const string DawnTemperature = nameof(DawnTemperature);
            public const string DawnTint = nameof(DawnTint);
            public const string DawnExpAmount = nameof(DawnExpAmount);
            public const string SceneShade = nameof(SceneShade);
            public const string Feathering = nameof(Feathering);
        }
    }
}
