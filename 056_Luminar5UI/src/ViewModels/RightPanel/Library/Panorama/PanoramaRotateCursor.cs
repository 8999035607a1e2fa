/*
 * Loads a rotation cursor file named after the enum's integer value (for example, the value 3
 * gives cursor3.cur) and keeps it for the Cursor property.
 */
using Common.Cursors.Helpers;
using Common.Infrastructure.Interfaces.Cursors;
using System;
using Common.Infrastructure.Enums.Cursors;

namespace Luminar5.UI.ViewModels.RightPanel.Library.Panorama;

public class PanoramaRotateCursor : IDynamicCursor
{
    private IDisposable _currentCursor;

    #region Implementation of IDynamicCursor

    public IDisposable Cursor => _currentCursor;

    public void SetCurrentCursor(RotateEnum rotate)
    {
        var cursor = (int)rotate;
        _currentCursor = CursorHelper.Instance.GetRotateCursor($"cursor{cursor}.cur");
    }

    #endregion
}
