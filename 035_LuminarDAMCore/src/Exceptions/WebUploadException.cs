namespace Luminar.DAM.Core.Exceptions;

using System;

/// <summary>
/// Wraps a failure to upload photos to a web service, keeping the cause as the inner exception.
/// </summary>
public class WebUploadException : Exception
{
    public WebUploadException(string message, Exception innerException)
        : base(message, innerException)
    { }
}
