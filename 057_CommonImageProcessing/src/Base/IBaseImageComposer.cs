/*
 * One-method source of an IComposer; IComposerFactory's erase and expand overloads accept such a
 * source.
 */
using Common.ImageProcessing.Primitives;

namespace Common.ImageProcessing.Base;

public interface IBaseImageComposer
{
    IComposer GetComposer();
}
