/*
 * Builds a document info of type T from a plist dictionary node.
 */
using PListNet.Nodes;

namespace Common.Core.Interfaces.History
{
	public interface IDocumentInfoFactory<T> where T: IDocumentInfo
	{
		T CreateDocumentInfo(DictionaryNode node);
	}
}
