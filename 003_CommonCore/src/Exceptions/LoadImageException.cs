using System;

namespace Common.Core.Exceptions
{
    /// <summary>
    /// A layer's image could not be loaded while a history step was restored.
    /// </summary>
    public class LoadImageException : Exception
    {
        public string FileName { get; }

        public LoadImageException(string fileName, string message)
            : base(message)
        {
            FileName = fileName;
        }
    }
}
