/*
 * Checks how the load manager picks entries from a dropped file list: the first document, all
 * documents and the preset pack, with nulls and other extensions passed over. It also checks that
 * a non-empty smart-object file set on the shared plugin manager wins over the list.
 */
using System.IO;
using Common.Plugin;
using Luminar.Core.Managers;
using Xunit;

namespace Tests.LuminarCore
{
    public class LoadManagerTests
    {
        [Fact]
        public void DroppedFiles_OpenTheHostsSmartObjectFirst_ElseTheFirstDocument()
        {
            var manager = new LuminarLoadManager();
            // Holds a null and one file of each kind, so every getter has to pass over entries
            // that are not its own.
            var files = new[] { "photo.jpg", null, "edit.lmnr", "later.lmnr", "pack.mplumpack" };

            Assert.Equal("edit.lmnr", manager.GetLoadingFileDocument(files));
            Assert.Equal(new[] { "edit.lmnr", "later.lmnr" }, manager.GetLoadingFilesDocument(files));
            Assert.Equal("pack.mplumpack", manager.GetLoadingFilePresetPack(files));

            // GetTempFileName creates the file empty, so the first check sees a smart object that
            // exists but has no content.
            var smartObject = Path.GetTempFileName();
            try
            {
                PluginManager.Instance.SmartObjectDocumentPath = smartObject;
                // An empty smart object is not opened.
                Assert.Equal("edit.lmnr", manager.GetLoadingFileDocument(files));
                File.WriteAllText(smartObject, "document");
                Assert.Equal(smartObject, manager.GetLoadingFileDocument(files));
            }
            finally
            {
                // PluginManager.Instance outlives this test, so the path is cleared before the
                // file is deleted.
                PluginManager.Instance.SmartObjectDocumentPath = null;
                File.Delete(smartObject);
            }
        }
    }
}
