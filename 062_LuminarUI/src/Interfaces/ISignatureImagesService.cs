using System.Collections.Generic;
using Common.Core.DataModels;

namespace Luminar.UI.Interfaces
{
    /// <summary>
    /// The signature images the export and print dialogs offer: the built-in ones and those the
    /// user added, which are kept in a folder of their own.
    /// </summary>
    public interface ISignatureImagesService
    {
        string GetDefaultSignaturesFolderPath();

        IReadOnlyList<ResourceInfo> GetSignatures();

        IReadOnlyList<ResourceInfo> GetCustomSignatures();

        IEnumerable<string> GetSupportedExtensions();

        string GetCustomSignaturesFolderPath();

        ResourceInfo SaveCustomSignature(string sourceFilePath);

        void ShowCustomSignatures();
    }
}
