/*
 * Runs an external image plugin on the current image. The image is first exported through a new
 * ExportDialogModel to a TIFF file. The plugin manager then loads that file as a bitmap frame,
 * applies the named plugin and writes the result back to the same path, and the file is then
 * loaded with a TextureLoader. All three steps share one file path, so they must run in this
 * order. A null frame from the plugin stops the chain before the file is overwritten or loaded
 * again.
 */
using Common.Core.Interfaces;
using Common.LoadImage.Models;
using Common.Localizer.Helpers;
using Common.Plugin;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace Common.ExportDialog.Models
{
  public class ExtraPluginModel
  {
    private ExportDialogModel _exportDialogModel;

    #region Commands

    private readonly IExportInformationProvider _infoProvider;
    protected readonly IPluginManager _pluginManager;

    public Func<bool> RequestOverwrite;

    #endregion // Commands

    #region Life-cycle

    public ExtraPluginModel(IExportInformationProvider infoProvider)
    {
      _infoProvider = infoProvider ?? throw new ArgumentNullException(nameof(infoProvider));
      _exportDialogModel = new ExportDialogModel(null);
      _pluginManager = PluginManager.Instance;
    }

    #endregion // Life-cycle

    public async Task ExportToExtraPlugin(string pluginTitle, string pluginPath, CancellationToken cancellationToken)
    {
      if (_infoProvider == null)
      {
        return;
      }

      // Returns early when the plugin manager reports true for this plugin title, before any file
      // is written.
      if (_pluginManager.HandleNotInstalledPrimaryPlugin(pluginTitle))
      {
        return;
      }

      _exportDialogModel = new ExportDialogModel(null);
      // ConfigureAwait(true) resumes on the captured context, so the plugin and loader calls that
      // follow run there.
      string tiffImagePath = await _exportDialogModel.ExportImagePlugin(_infoProvider, true).ConfigureAwait(true);

      if (ApplyPsPlugin(tiffImagePath, pluginTitle, pluginPath))
      {
        AddImageLayerAfterCurrent(tiffImagePath, pluginTitle, cancellationToken);
      }
    }

    #region Apply Plugin

    private bool ApplyPsPlugin(string path, string pluginTitle, string pluginPath)
    {
      BitmapFrame originalFrame = _pluginManager.GetTiffBitmapFrame(path);
      BitmapFrame newFrame = _pluginManager.ApplyExtraPsPlugin(originalFrame, path, pluginTitle, pluginPath);

      // A null frame means the plugin gave no result, and the exported TIFF on disk is left
      // unchanged.
      if (newFrame == null)
      {
        return false;
      }

      _pluginManager.SaveTiffBitmapFrame(newFrame, path);

      return true;
    }

    private void AddImageLayerAfterCurrent(string path, string pluginTitle, CancellationToken cancellationToken)
    {
      if (_infoProvider == null)
      {
        return;
      }

      TextureLoader textureLoader = new TextureLoader();
      textureLoader.LoadImage(path, cancellationToken, true, false);

      if (textureLoader.Image == null)
      {
        return;
      }

      string pluginName = string.Format(TranslatorExtension.Translate("{0} layer"), pluginTitle.TrimEnd(new[]{'.'}));
    }

    #endregion // Apply Plugin
  }
}
