using System;

namespace Common.Core.Interfaces.Textures
{
    /// <summary>
    /// The frame of a texture placed over the image, which can be selected and highlighted.
    /// </summary>
    public interface ITextureFrame
    {
        event Action<bool> SelectionChanged;

        void Select();

        void UnSelect();

        void SetHighlighted(bool isHighlighted);
    }
}
