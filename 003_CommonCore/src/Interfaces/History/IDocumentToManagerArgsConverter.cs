/*
 * Gets the bundle of managers and services for a given image document.
 */
namespace Common.Core.Interfaces.History
{
	public interface IDocumentToManagerArgsConverter
	{
		IDocumentManagersArgsPack Convert(IImageDocument document);
	}
}
