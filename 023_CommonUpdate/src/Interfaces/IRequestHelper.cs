using System;

namespace Common.Update.Interfaces
{
    /// <summary>
    /// Talks to the update server: the newest version, its description and its installer.
    /// </summary>
    public interface IRequestHelper
    {
        /// <summary>
        /// Megabytes downloaded so far.
        /// </summary>
        Action<double> ProgressChanged { get; set; }

        /// <summary>
        /// The installer's size in megabytes, once the download starts.
        /// </summary>
        Action<double> LoadingStarted { get; set; }

        /// <summary>
        /// Whether the installer file is there when the download ends.
        /// </summary>
        Action<bool> LoadingFinished { get; set; }

        /// <summary>
        /// The newest version the server offers, or empty when it can't be had.
        /// </summary>
        string GetActualVersion();

        string GetUpdateDescription();

        void DownloadApplicationAsync();

        /// <summary>
        /// Stops a download in progress.
        /// </summary>
        void FinishUpdate();

        /// <summary>
        /// Where the installer is saved.
        /// </summary>
        string GetDownloadPath();
    }
}
