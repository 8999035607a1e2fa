/*
 * Exports the current editor document through the host plugin's export. When the plugin manager
 * holds a smart object document path, it also saves the document to that path after the export
 * finishes.
 */
using Common.Core.Models.Files;
using Luminar.Core.Containers;
#pragma warning disable 4014

namespace Luminar.Core.Models.Files
{
    using System;
    using System.Windows;
    using Common.ExportDialog.Models;
    using Common.Plugin;

    public class LuminarExportToPluginModel : ExportToPluginModel
    {
        private readonly LuminarContainer _container;

        public LuminarExportToPluginModel(LuminarContainer container)
        {
            _container = container;
        }

        /// <summary>
        /// Being async void, this gives callers no task to await, and Execute can return before the
        /// plugin export and the save have finished.
        /// </summary>
        public override async void Execute()
        {
            var document = _container.CurrentImageDocument;
            // Without the older document (the composer's editor sets none), the handler bound to
            // the command exports the image.
            if (document == null)
            {
                base.Execute();
            }
            else
            {
                var provider = new LuminarExportInformationProvider(document);
                var dialog = new ExportDialogModel(null);

                await dialog.ExportImagePlugin(provider, false);

                if (!String.IsNullOrEmpty(PluginManager.Instance.SmartObjectDocumentPath))
                {
                    _container.DocumentManager.SaveDocumentPluginSmart(PluginManager.Instance.SmartObjectDocumentPath, document);
                }
            }
        }
    }
}
