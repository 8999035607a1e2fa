using System;
using System.IO.Abstractions;

namespace Common.Files.FileSystem
{
    /// <summary>
    /// A folder that lives only until it is disposed: disposing deletes it with what it holds.
    /// </summary>
    public interface IDisposableDirectoryInfo : IDisposable
    {
        IDirectoryInfo DirectoryInfo { get; }
    }
}
