namespace Common.ImageProcessing.Primitives;

/// <summary>
/// Computing device to use for processing: GPU, CPU, AUTO (GPU, CPU fallback), or NONE (usually accelerated function)
/// </summary>
public enum Device
{
    /// <summary>
    /// Use the GPU for processing
    /// </summary>
    GPU,
    /// <summary>
    /// Use the CPU for processing
    /// </summary>
    CPU,

    /// <summary>
    /// Automatically decide whether to use the GPU or CPU
    /// </summary>
    AUTO,

    /// <summary>
    /// Do not use the processing device, used for functions
    /// which are usually accelerated
    /// </summary>
    NONE,
}
