/*
 * Queued operation that, when executed, asks the processing manager to change the canvas size,
 * passing the old size captured at construction and the texture layer list.
 */
using Common.Core.Interfaces;
using System.Collections.Generic;
using System.Drawing;

namespace Common.Core.Operations
{
	public class ChangeCanvasSizeOperation : ProcessingOperation
	{
		public Size OldCanvasSize { get; }

		private readonly List<ILayer> _textureLayers;

		public ChangeCanvasSizeOperation(Size oldCanvasSize, List<ILayer> textureLayers)
		{
			OldCanvasSize = oldCanvasSize;
			_textureLayers = textureLayers;
		}

		public override void Execute(IProcessingExtended operationManager)
		{
			operationManager.ChangeCanvasSize(OldCanvasSize, _textureLayers);
		}
	}
}
