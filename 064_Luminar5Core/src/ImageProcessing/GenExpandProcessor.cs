/*
 * Adds an expand-specific request path to the shared generative processor. The constructor passes
 * the wrapper to the base class and also keeps it, so GenerateRequest can forward the prompt, crop
 * and inference size straight to it. RestoreState stops any running render before the base
 * restores the state.
 */
using Common.Core.Interfaces;
using Common.ImageProcessing.Base;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.ImageProcessing;
using Prism.Events;

namespace Luminar5.Core.ImageProcessing
{
	public class GenExpandProcessor : GenerativeProcessor, IGenExpandProcessor
	{
		private readonly IGenExpandWrapper _genExpandWrapper;

		//----------------------------------------------------------------------------------------
		public GenExpandProcessor(IGenExpandWrapper genExpandWrapper,  IGenerativeRenderManager renderManager, IEventAggregator eventAggregator) : base(genExpandWrapper, renderManager, eventAggregator)
		{
			_genExpandWrapper = genExpandWrapper;

		}

		//----------------------------------------------------------------------------------------
		public override void RestoreState(string stateId)
		{
			StopRender();
			base.RestoreState(stateId);
		}

		//----------------------------------------------------------------------------------------
		public void GenerateRequest(CropAdjustment cropAdjustment, IntSize inferenceSize, string prompt)
		{
			// The wrapper takes the prompt first, so its argument order differs from this method's
			// own signature.
			_genExpandWrapper.GenerateRequest(prompt, cropAdjustment, inferenceSize);
		}

	}
}
