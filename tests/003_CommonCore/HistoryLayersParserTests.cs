/*
 * Round-trips a ParsedDocumentState through HistoryLayersParser: Serialize turns it and an image
 * size into a root dictionary node plus a crop node, and Deserialize reads the root back into a
 * state that the tests compare with the input. The first test checks layers, crop, orientation and
 * a CreationInfo platform of "Win"; the second checks a hidden first layer and the default
 * orientation.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Common.Core.DataModels;
using Common.Core.DataModels.History;
using Common.Core.Models.History;
using Common.Infrastructure.Common;
using Common.Infrastructure.Enums;
using MiplWrapper;
using PListNet.Nodes;
using Xunit;

namespace Tests.CommonCore
{
    public class HistoryLayersParserTests
    {
        /// <summary>
        /// Builds a layer whose node carries only Name and Hidden; each call draws fresh mask and
        /// layer GUIDs, so a MaskGuid that matches after the round trip can only have come from the
        /// serialized data.
        /// </summary>
        private static HistoryLayerInfo Layer(string name, string texture = null, bool hidden = false) => new HistoryLayerInfo
        {
            Node = new DictionaryNode { { "Name", new StringNode(name) }, { "Hidden", new BooleanNode(hidden) } },
            TexturePath = texture,
            MaskGuid = Guid.NewGuid(),
            ID = Guid.NewGuid()
        };

        [Fact]
        public void SerializedStep_ReadsBackLayersCropAndOrientation()
        {
            CoreTestEnvironment.Ensure();
            var crop = new CropAdjustment { CropSize = new Size(400, 300), CropLocation = new Point(100, 50), CropAngle = 2.5 };
            var state = new ParsedDocumentState
            {
                CurrentLayerPos = 1,
                CropAdjustment = crop,
                ImageOrientation = ImageOrientationEnum.kMiplImageOrientationRotate270,
                Layers = new List<HistoryLayerInfo> { Layer("Background", "key/a.png"), Layer("Adjustment") }
            };

            var (root, cropNode) = HistoryLayersParser.Serialize(state, new Size(1000, 800));
            var parsed = HistoryLayersParser.Deserialize(root);

            Assert.NotNull(cropNode);
            Assert.Equal("Win", PListParseHelper.GetValueStringNode(PListParseHelper.GetDictionaryNode(root, "CreationInfo"), "Platform"));
            Assert.Equal(1, parsed.CurrentLayerPos);
            Assert.Equal(ImageOrientationEnum.kMiplImageOrientationRotate270, parsed.ImageOrientation);
            Assert.Equal(crop.CropSize, parsed.CropAdjustment.CropSize);
            Assert.Equal(crop.CropLocation, parsed.CropAdjustment.CropLocation);
            // The angle is compared to six decimal places rather than exactly, so 2.5 only has to
            // come back within that precision.
            Assert.Equal(crop.CropAngle, parsed.CropAdjustment.CropAngle, 6);
            // Assert.Collection requires exactly two layers in this order: the one with a texture
            // reads back as an image layer with its path and mask GUID, the one without as an
            // adjustment layer.
            Assert.Collection(parsed.Layers,
                background =>
                {
                    Assert.Equal(LayerTypeEnum.ImageLayer, background.LayerType);
                    Assert.Equal("key/a.png", background.TexturePath);
                    Assert.Equal(state.Layers[0].MaskGuid, background.MaskGuid);
                },
                adjustment => Assert.Equal(LayerTypeEnum.AdjustmentLayer, adjustment.LayerType));
        }

        [Fact]
        public void HiddenFirstLayer_IsKeptOnlyAsInitialLayer_AndDefaultOrientationIsLeftOut()
        {
            CoreTestEnvironment.Ensure();
            var state = new ParsedDocumentState
            {
                ImageOrientation = ImageOrientationEnum.Default0,
                Layers = new List<HistoryLayerInfo> { Layer("Original", "key/o.png", hidden: true), Layer("Edited", "key/e.png") }
            };

            var (root, cropNode) = HistoryLayersParser.Serialize(state, new Size(10, 10));
            var parsed = HistoryLayersParser.Deserialize(root);

            // With no crop adjustment set, Serialize gives no crop node, and the default
            // orientation is not written to the root yet reads back as Default0.
            Assert.Null(cropNode);
            Assert.False(root.ContainsKey("kMPHistoryDictionaryOrientationKey"));
            Assert.Equal(ImageOrientationEnum.Default0, parsed.ImageOrientation);
            // The root's Layers array holds one entry, yet two layers read back: the hidden first
            // one comes back first, with no texture path.
            Assert.Equal(1, PListParseHelper.GetArrayNode(root, "Layers").Count);
            Assert.Equal(new[] { "Original", "Edited" }, parsed.Layers.ConvertAll(layer => PListParseHelper.GetValueStringNode(layer.Node, "Name")));
            Assert.Equal(new[] { null, "key/e.png" }, parsed.Layers.ConvertAll(layer => layer.TexturePath));
        }
    }
}
