/*
 * Gives an item a string Id; IEdit and ILayer both extend it.
 */
namespace Common.ImageProcessing.Base;

public interface IIdentifierItem
{
    string Id { get; }
}
