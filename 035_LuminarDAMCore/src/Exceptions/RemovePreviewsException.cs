/*
 * Wraps a failure removing previews from the database, keeping the cause inner.
 */
namespace Luminar.DAM.Core.Exceptions;

using System;

public class RemovePreviewsException : Exception
{
    public RemovePreviewsException(Exception innerException)
        : base("Error to remove previews from database", innerException)
    { }
}
