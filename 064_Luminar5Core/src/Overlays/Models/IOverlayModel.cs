/*
 * One overlay: its identity, texture file and preview, and the opacity, blend mode and scale mode
 * it is applied with. DeleteWithDialog is the public way to delete it.
 */
using Common.Core.Interfaces;
using System.IO.Abstractions;
using System.Windows.Media.Imaging;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Interfaces.Managers;

namespace Luminar5.Core.Overlays.Models;

public interface IOverlayModel
{
    Guid Guid { get; }

    string LocalizedName { get; }

    OverlayType Type { get; }

    BitmapSource TexturePreview { get; }

    IFileInfo FileInfo { get; }

    float Opacity { get; }

    IMiplBlendMode BlendMode { get; }

    ScaleMode ScaleMode { get; }

    ICacheManager CurrentCacheManager { get; }

    void ShowInExplorer();

    void DeleteWithDialog();

    event Action UpdateOverlaysLocks;
    /// <summary>
    /// Internal, so deleting without a dialog is possible only inside this assembly.
    /// </summary>
    internal void Delete();
}
