using Common.Infrastructure.Models.FlipRotate;

namespace Common.Core.Interfaces
{
	/// <summary>
	/// The brush of a document as the history and flip/rotate services see it: a restored or
	/// changed orientation is handed on to it.
	/// </summary>
	public interface IBrushService
	{
		void SetImageOrientation(FlipRotateInfo flipRotateInfo);
	}
}
