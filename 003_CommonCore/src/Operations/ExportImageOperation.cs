/*
 * Operation that runs an export on the processing manager with the given export parameters and
 * processor settings, then signals completion through an optional callback.
 */
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Infrastructure.Enums;
using MiplWrapper;
using System;

namespace Common.Core.Operations
{
	internal class ExportImageOperation : ProcessingOperation
	{
		private MiplExportParameters _parameters;
		private ImageProcessorSettingsWrapper _imageProcessorSettings;
		private Action _callback;

		public ExportImageOperation(MiplExportParameters parameters, ImageProcessorSettingsWrapper imageProcessorSettings, Action callback)
		{
			_parameters = parameters;
			_imageProcessorSettings = imageProcessorSettings;
			_callback = callback;
		}

		public override void Execute(IProcessingExtended processingManager)
		{
			if (processingManager != null)
			{
				processingManager.ExportImage(_parameters, _imageProcessorSettings);
			}

			// The callback runs even when the manager is null and no export happened, so it only
			// means the operation finished.
			_callback?.Invoke();
		}
	}
}
