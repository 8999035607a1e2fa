namespace Common.Infrastructure.Enums
{
    public enum OptionalDataTypes
    {
        /// <summary>
        /// Explicit values keep each kind's id fixed if members are reordered.
        /// </summary>
        None = 0,
        ArrayReal = 1,
        Image = 2,
        ArrayParameter = 3,
        String = 4,
        NamedString = 5,
        ColorModifycationsMask = 6,
        Gradient = 7,
        Luts = 8,
        Multichannel = 9,
        Scalars = 10,

        /// <summary>
        /// The same types under the names the editor core and the engine's documents use.
        /// </summary>
        TextureParameter = Image,
        MPParameterOptionalDataNumbersArrayType = ArrayReal,
        MPParameterOptionalDataStringType = String,
        MPParameterOptionalDataNDataType = Image
    }
}
