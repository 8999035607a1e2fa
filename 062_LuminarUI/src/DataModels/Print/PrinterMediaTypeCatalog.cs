/*
 * Immutable list of media types, each an integer code paired with a name, plus a default code; a
 * null list becomes empty.
 */
using System;
using System.Collections.Generic;

namespace Luminar.UI.DataModels.Print;

public class PrinterMediaTypeCatalog
{
    /// <summary>
    /// Shared placeholder with no media types and a default code of zero.
    /// </summary>
    public static PrinterMediaTypeCatalog Empty { get; } = new PrinterMediaTypeCatalog(Array.Empty<KeyValuePair<int, string>>(), 0);

    public IReadOnlyList<KeyValuePair<int, string>> MediaTypes { get; }
    public int DefaultMediaType { get; }

    public PrinterMediaTypeCatalog(IReadOnlyList<KeyValuePair<int, string>> mediaTypes, int defaultMediaType)
    {
        MediaTypes = mediaTypes ?? Array.Empty<KeyValuePair<int, string>>();
        DefaultMediaType = defaultMediaType;
    }
}
