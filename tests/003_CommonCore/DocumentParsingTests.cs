/*
 * Builds document archives on disk and checks that DocumentManager.DeserializeDocument reads their
 * information, image and history. WriteDocument zips an XML Info.plist with any named entries, and
 * Step supplies the binary plist of one history step's layers. Info and InfoFactory give the
 * parser a plain object to fill through DocumentInfoParseHelper. Parsing uses a CacheManager over
 * CoreTestEnvironment's paths, so Ensure runs first to set up the shared container and settings.
 */
using System.IO;
using System.IO.Compression;
using Common.Core.Interfaces;
using Common.Core.Interfaces.History;
using Common.Core.Managers;
using Common.Core.Models.Document;
using Common.Infrastructure.Enums;
using MiplWrapper;
using PListNet;
using PListNet.Nodes;
using Xunit;

namespace Tests.CommonCore
{
    public class DocumentParsingTests
    {
        private sealed class Info : IDocumentInfo
        {
            public string CFBundleIdentifier { get; set; }
            public string CFBundleInfoDictionaryVersion { get; set; }
            public string CFBundleName { get; set; }
            public string CFBundlePackageType { get; set; }
            public string CFBundleShortVersionString { get; set; }
            public string CFBundleVersion { get; set; }
            public string MPMainBundleIdentifier { get; set; }
            public string DocumentVersion { get; set; }
        }

        private sealed class InfoFactory : IDocumentInfoFactory<Info>
        {
            public Info CreateDocumentInfo(DictionaryNode node) => DocumentInfoParseHelper.SetDocumentInfo(node, new Info());
        }

        /// <summary>
        /// Serialises a node to bytes in the given plist format: XML for Info.plist and binary for
        /// history steps.
        /// </summary>
        private static byte[] Plist(PNode node, PListFormat format)
        {
            using var stream = new MemoryStream();
            PList.Save(node, stream, format);
            return stream.ToArray();
        }

        /// <summary>
        /// One Background layer whose TexturePath names an image path, which the test then expects
        /// to be mapped to the extracted image.
        /// </summary>
        private static DictionaryNode Step(string texture) => new DictionaryNode
        {
            { "ActiveLayerIndex", new IntegerNode(0) },
            { "Layers", new ArrayNode { new DictionaryNode { { "Name", new StringNode("Background") }, { "TexturePath", new StringNode(texture) } } } }
        };

        private static string WriteDocument(DictionaryNode root, params (string Name, byte[] Content)[] files)
        {
            // A random name under Root, so tests never collide on an archive.
            var path = Path.Combine(CoreTestEnvironment.Root, Path.GetRandomFileName() + ".doc");
            using var archive = ZipFile.Open(path, ZipArchiveMode.Create);
            // Each entry stream is disposed before the next entry is created, because a zip
            // archive in create mode allows only one open entry at a time.
            void Add(string name, byte[] content)
            {
                using var entry = archive.CreateEntry(name).Open();
                entry.Write(content);
            }

            Add("Contents/Info.plist", Plist(root, PListFormat.Xml));
            foreach (var (name, content) in files)
            {
                Add(name, content);
            }

            return path;
        }

        [Fact]
        public void DeserializeDocument_ReadsInformationImageAndHistorySteps()
        {
            CoreTestEnvironment.Ensure();
            // MPHistoryDict names two steps by uuid and makes level 1 current. It caches the
            // original image path under a.png, the resource file written below.
            var root = new DictionaryNode
            {
                { "CFBundleName", new StringNode("documentbundle") },
                { "MPdeleteOrigResources", new BooleanNode(false) },
                { "MPOriginalImagePath", new StringNode("C:/photos/a.png") },
                {
                    "MPHistoryDict", new DictionaryNode
                    {
                        { "cachedTexturesDict", new DictionaryNode { { "C:/photos/a.png", new StringNode("a.png") } } },
                        { "currentLevelOfHistory", new IntegerNode(1) },
                        {
                            "historyDicts", new ArrayNode
                            {
                                new DictionaryNode
                                {
                                    { "uuid", new StringNode("first") },
                                    { "actionName", new StringNode("Crop: Apply") },
                                    { "additionalInfo", new StringNode("tool data") },
                                    { "kMPHistoryDictionaryOrientationKey", new IntegerNode(6) }
                                },
                                new DictionaryNode { { "uuid", new StringNode("second") } }
                            }
                        }
                    }
                }
            };
            // Each step's entry is named after its uuid under Contents/History, and the texture
            // goes under Resources as a.png. Its three bytes identify it when read back.
            var document = WriteDocument(root,
                ("Contents/History/first.history", Plist(Step("C:/photos/a.png"), PListFormat.Binary)),
                ("Contents/History/second.history", Plist(Step("C:/photos/a.png"), PListFormat.Binary)),
                ("Contents/History/Resources/a.png", new byte[] { 1, 2, 3 }));
            var cacheManager = new CacheManager(CoreTestEnvironment.Paths);

            var result = new DocumentManager().DeserializeDocument(document, cacheManager, new InfoFactory());

            Assert.True(result.IsSuccess);
            Assert.Equal("documentbundle", result.DocumentInfo.CFBundleName);
            // ActiveHistoryStepIndex comes from currentLevelOfHistory, and ImagePath points at the
            // extracted a.png.
            Assert.Equal(1, result.ActiveHistoryStepIndex);
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(result.ImagePath));
            Assert.Collection(result.HistorySteps,
                first =>
                {
                    // The name, data and orientation come from the dictionary before the step. The
                    // first dictionary's actionName, additionalInfo and orientation 6 appear on
                    // the second step, read as kMiplImageOrientationRotate90, while the first step
                    // takes FirstStepName.
                    Assert.True(first.IsFirstStep);
                    Assert.Equal("first", first.Guid);
                    Assert.Equal(ImageDocumentParser.FirstStepName, first.Name);
                },
                second =>
                {
                    Assert.Equal("second", second.Guid);
                    Assert.Equal("Crop: Apply", second.Name);
                    Assert.Equal("tool data", second.Data);
                    Assert.Equal(ImageOrientationEnum.kMiplImageOrientationRotate90, second.ImageOrientation);
                    // The step's texture, by its key and by the resource name the validator adds.
                    Assert.NotEmpty(second.ResourcesInfo.CachedFiles);
                    Assert.All(second.ResourcesInfo.CachedFiles, file => Assert.Equal(result.ImagePath, file));
                });
        }

        [Fact]
        public void DeserializeDocument_ReportsMissingAndBrokenDocuments()
        {
            CoreTestEnvironment.Ensure();
            var manager = new DocumentManager();

            var missing = manager.DeserializeDocument(Path.Combine(CoreTestEnvironment.Root, "none.doc"), new CacheManager(CoreTestEnvironment.Paths), new InfoFactory());
            // A missing file gives ErrorPath. An archive whose MPHistoryDict is a string rather
            // than a dictionary gives ParseError.
            var broken = manager.DeserializeDocument(WriteDocument(new DictionaryNode { { "MPHistoryDict", new StringNode("not a dictionary") } }),
                new CacheManager(CoreTestEnvironment.Paths), new InfoFactory());

            Assert.Equal(DocumentErrorsEnum.ErrorPath, missing.ErrorCode);
            Assert.False(missing.IsSuccess);
            Assert.Equal(DocumentErrorsEnum.ParseError, broken.ErrorCode);
        }
    }
}
