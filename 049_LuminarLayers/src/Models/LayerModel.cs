/*
 * Forwards per-layer edits to the layers service or masks service of the document given at
 * construction. Renaming, enabling, removing, copying, blend mode, image mapping and mask fill,
 * invert, clear, copy and paste all go this way. Calls that take a cancellation token get the
 * document's own token. An OperationCanceledException from them is swallowed, so a cancelled edit
 * simply ends without effect. The blend mode preview pair takes no token and has no catch. The
 * model keeps no state besides the document.
 */
using System;
using Common.Core.Interfaces;
using Luminar.Core.Documents;
using MiplWrapper;

namespace Luminar.Layers.Models
{
	public class LayerModel
	{
		/// <summary>
		/// Set only by the constructor. Every method reads its services and its cancellation token
		/// from this one document, so a null document makes the guarded methods return without
		/// acting.
		/// </summary>
		private readonly ILuminarImageDocument _document;

		public LayerModel(ILuminarImageDocument document)
			:base()
		{
			_document = document;
		}

		public void ChangeLayerEnabled(uint layerID)
		{
			// Only cancellation is caught here; any other exception from the service still reaches
			// the caller.
			try
			{
				if (_document?.LayersService == null)
				{
					return;
				}
				_document.LayersService.ChangeLayerEnabled(_document, layerID, _document.CancellationToken);
			}
			catch (OperationCanceledException) { }
		}

		public void RemoveLayer(uint layerID)
		{
			try
			{
				if (_document?.LayersService == null)
				{
					return;
				}
				_document.LayersService.RemoveLayer(_document, layerID, _document.CancellationToken);
			}
			catch (OperationCanceledException) { }
		}

		public void AddCopyLayer()
		{
			try
			{
				if (_document?.LayersService == null)
				{
					return;
				}
				// The copy is placed after the current layer, not after a given layer id, so the
				// target depends on which layer the document treats as current.
				_document.LayersService.AddCopyLayerAfterCurrent(_document, _document.CancellationToken, true);
			}
			catch (OperationCanceledException) { }
		}

		public void SetBlendMode(uint layerID, MiplBlendMode blendMode)
		{
			try
			{
				if (_document?.LayersService == null)
				{
					return;
				}

				_document.LayersService.SetBlendMode(_document, layerID, blendMode,_document.CancellationToken);
			}
			catch (OperationCanceledException) { }
		}

		/// <summary>
		/// No token is passed and nothing is caught, so any exception from the preview call reaches
		/// the caller.
		/// </summary>
		public void PreviewBlendMode(uint layerID, MiplBlendMode blendMode)
		{
			if (_document?.LayersService == null)
			{
				return;
			}

			_document.LayersService.PreviewBlendMode(_document, layerID, blendMode);
		}

		/// <summary>
		/// Counterpart of PreviewBlendMode: the mode passed here is handed back to the service once
		/// the preview ends.
		/// </summary>
		public void ReturnBlendModeAfterPreview(uint layerID, MiplBlendMode blendMode)
		{
			if (_document?.LayersService == null)
			{
				return;
			}

			_document.LayersService.ReturnBlendModeAfterPreview(_document, layerID, blendMode);
		}

		public void SetImageMapping(uint layerID, ImageMappingModes imageMapping)
		{
			try
			{
				if (_document?.LayersService == null)
				{
					return;
				}

				_document.LayersService.SetImageMappingMode(_document, layerID, imageMapping, _document.CancellationToken);
			}
			catch (OperationCanceledException) { }
		}

		public void FillLayerMask(ILayer layer)
		{
			try
			{
				if (_document?.LayersService == null)
				{
					return;
				}

				_document.MasksService.FillMask(_document, layer.ID);
			}
			catch (OperationCanceledException) { }
		}

		public void InvertLayerMask(ILayer layer)
		{
			try
			{
				_document.MasksService.InvertMask(_document, layer.ID);
			}
			catch (OperationCanceledException) { }
		}

		public void ClearLayerMask(ILayer layer)
		{
			try
			{
				if (_document?.LayersService == null)
				{
					return;
				}

				_document.MasksService.ClearMask(_document, layer.ID);
			}
			catch (OperationCanceledException) { }
		}

		public void CopyLayerMask(ILayer layer)
		{
			try
			{
				if (_document?.MasksService == null)
				{
					return;
				}

				// A layer without an ImageMask has nothing to copy, so the service is not called.
				if (layer.ImageMask != null)
                {
					_document.MasksService.CopyMask(_document, layer.ID);
                }
			}
			catch (OperationCanceledException) { }
		}
		
		public void PasteLayerMask(ILayer layer)
		{
			try
			{
				if (_document?.MasksService == null)
				{
					return;
				}

				_document.MasksService.PasteMask(_document, layer.ID);
			}
			catch (OperationCanceledException) { }
		}

		/// <summary>
		/// The name goes to the service exactly as given. No trimming or empty-string check happens
		/// here.
		/// </summary>
		public void ChangeLayerName(uint layerId, string newName)
		{
			try
			{
				if (_document?.LayersService == null)
				{
					return;
				}

				_document.LayersService.SetLayerName(_document, layerId, newName, _document.CancellationToken);
			}
			catch (OperationCanceledException) { }

		}

		/// <summary>
		/// The masks service's CanCopy flag is returned as the answer to whether a paste is
		/// possible.
		/// </summary>
		public bool IsCanPasteMask()
        {
			return _document.MasksService.CanCopy;
        }

	}
}
