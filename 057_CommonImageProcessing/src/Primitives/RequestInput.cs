namespace Common.ImageProcessing.Primitives;

/// <summary>
/// Input of a generative request, handed out through RequestGenerated.
/// </summary>
public readonly struct RequestInput
{
    public RequestInput(byte[] data, byte[] mask, string prompt, float size, bool isValid)
    {
        Data = data;
        Mask = mask;
        Prompt = prompt;
        Size = size;
        IsValid = isValid;
    }

    /// <summary>
    /// The image part sent, encoded.
    /// </summary>
    public byte[] Data { get; }

    /// <summary>
    /// The mask of the area to generate, encoded.
    /// </summary>
    public byte[] Mask { get; }

    public string Prompt { get; }

    /// <summary>
    /// The side of the square part sent, in image pixels.
    /// </summary>
    public float Size { get; }

    /// <summary>
    /// False when the mask holds nothing to generate.
    /// </summary>
    public bool IsValid { get; }
}
