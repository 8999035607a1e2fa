using System;

namespace Luminar.GuidedTutorial.Services;

/// <summary>
/// A tutorial's resources could not be downloaded; tells whether the connection was lost.
/// </summary>
public class GuidedTutorialDownloadException : Exception
{
    public GuidedTutorialDownloadException(bool isNoInternetConnection, Exception innerException = null)
        : base("Guided tutorial resources could not be downloaded.", innerException)
    {
        IsNoInternetConnection = isNoInternetConnection;
    }

    public bool IsNoInternetConnection { get; }
}
