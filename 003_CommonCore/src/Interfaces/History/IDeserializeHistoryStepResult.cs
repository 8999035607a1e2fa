/*
 * Result of applying a history step: success and error fields, plus the layer position and an
 * orientation flag.
 */
using Common.Core.Operations;
using MiplWrapper;
using PListNet.Nodes;

namespace Common.Core.Interfaces.History
{
	public interface IDeserializeHistoryStepResult: IHistoryParseResult
	{
		int CurrentLayerPosition { get; set; }
		bool OrientationCanged { get; set; }
	}
}
