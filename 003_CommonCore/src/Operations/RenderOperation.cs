/*
 * Waitable render request that takes its ID from the generator at construction, so the ID is fixed
 * before execution, and passes that ID with its settings to the manager's Render.
 */
using Common.Core.Interfaces;
using Common.Core.Processing;

namespace Common.Core.Operations
{
	public class RenderOperation : ProcessingOperationWaitable<IRenderResult>
	{
		public RenderSetting RenderSetting { get; set; }

		private readonly long _id;

		public RenderOperation(IOpreationIdGenerator idGenerator, RenderSetting renderSetting)
		{
			_id = idGenerator.GetId();

			RenderSetting = renderSetting;
		}

		public long GetID()
		{
			return _id;
		}

		protected override IRenderResult ExecuteOperation(IProcessingExtended processingManager)
		{
			return processingManager.Render(_id, RenderSetting);
		}
	}
}
