/*
 * Wraps a failure while updating a preview date, keeping the cause inner.
 */
namespace Luminar.DAM.Core.Exceptions;

using System;

public class UpdatePreviewDateException : Exception
{
    public UpdatePreviewDateException(Exception innerException)
        : base("UpdatePreviewDate exception", innerException)
    { }
}
