using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Common.Infrastructure.Models
{
    /// <summary>
    /// A phone or tablet connected to the app, which files are sent to and received from.
    /// </summary>
    public interface IDeviceModel
    {
        bool IsDeviceConnected { get; }

        string ConnectionHash { get; }

        event Action DeviceDisconnected;

        /// <summary>
        /// Receiving starts; the argument is the folder the files go to.
        /// </summary>
        event Action<string> FilesReceiveStart;

        event Action<string> FileReceiveStart;

        event Action<string> FileReceived;

        event Action AllFilesReceived;

        event Action FilesReceiveAborted;

        event Action<string> FileSent;

        Task SendFileToDeviceAsync(List<string> files);

        void AbortCurrentTransfer();
    }
}
