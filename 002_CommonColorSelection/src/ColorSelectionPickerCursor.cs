/*
 * Exposes the shared picker cursor as a dynamic cursor for color selection.
 */
using System;
using Common.Cursors.Helpers;
using Common.Infrastructure.Interfaces.Cursors;

namespace Common.ColorSelection;

public class ColorSelectionPickerCursor : IDynamicCursor
{
    public IDisposable Cursor { get; } = CursorHelper.Instance.Picker;
}
