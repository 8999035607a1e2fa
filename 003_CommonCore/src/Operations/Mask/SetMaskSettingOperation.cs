/*
 * Waitable operation that sends a copy of a mask setting, its feather and density, to the
 * processing manager.
 */
using Common.Core.Interfaces;
using MiplWrapper;

namespace Common.Core.Operations.Mask
{
	internal class SetMaskSettingOperation : ProcessingOperationWaitable<bool>
	{
		private MaskSettingWrapper Setting
		{
			get;
			set;
		}

		/// <summary>
		/// Copying here keeps later changes to the caller's wrapper out of the queued operation; a
		/// null setting throws at this point.
		/// </summary>
		public SetMaskSettingOperation(MaskSettingWrapper setting)
		{
			Setting = new MaskSettingWrapper
			{
				Feather = setting.Feather,
				Density = setting.Density
			};
		}

		protected override bool ExecuteOperation(IProcessingExtended processingManager)
		{
			processingManager?.SetMaskSetting(Setting);
			return true;
		}
	}
}
