/*
 * Talks to the update server over HTTP: it fetches and caches version info, fetches the
 * description text, and downloads the installer on a BackgroundWorker into the app settings
 * folder. GetActualVersion must run first, because the size query, the download and the
 * description all read the cached _versionInfo, which only that method fills. The download
 * announces its size through LoadingStarted, reports megabytes through ProgressChanged, and ends
 * with LoadingFinished. The flag passed to LoadingFinished also requires the downloaded file to
 * exist. FinishUpdate asks a running download to stop, and the read loop checks for that between
 * chunks.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Helpers;
using Common.Infrastructure.Logics;
using Common.Update.DataModels;
using Common.Update.Interfaces;
using Prism.Ioc;
using Unity;

namespace Common.Update.Helpers
{
    public class HttpRequestHelper : IRequestHelper
    {
        /// <summary>
        /// Runs OnDoWork off the calling thread; cancellation is polled once per chunk in the read
        /// loop.
        /// </summary>
        private readonly BackgroundWorker _loadingWorker;
        private VersionInfo _versionInfo;
        /// <summary>
        /// Installer size in megabytes, rounded to two places, set at the start of each download.
        /// </summary>
        private double _size;
        /// <summary>
        /// Megabytes counted so far in the current download, counted in whole buffers: 0.004096 MB
        /// per chunk read; reset to zero before the first chunk.
        /// </summary>
        private double _progress;
        private const int BufferSize = 4096;

        public Action<double> ProgressChanged { get; set; }
        public Action<double> LoadingStarted { get; set; }
        public Action<bool> LoadingFinished { get; set; }

        public HttpRequestHelper()
        {
            _versionInfo = new VersionInfo();
            _loadingWorker = new BackgroundWorker {
                WorkerReportsProgress = true,
                WorkerSupportsCancellation = true
            };
            // Handlers are attached once here; each RunWorkerAsync raises DoWork on a pool thread,
            // and ProgressChanged and RunWorkerCompleted through the starting thread's
            // synchronization context if it had one.
            _loadingWorker.DoWork += OnDoWork;
            _loadingWorker.ProgressChanged += OnProgressChanged;
            _loadingWorker.RunWorkerCompleted += OnWorkCompleted;
        }

        public void DownloadApplicationAsync()
        {
            // RunWorkerAsync throws InvalidOperationException if a download is already running.
            _loadingWorker.RunWorkerAsync();
        }

        public void FinishUpdate()
        {
            // CancelAsync only sets CancellationPending; the loop in OnDoWork sees it before
            // writing its next chunk, and completion then reports Cancelled.
            if (_loadingWorker.IsBusy)
            {
                _loadingWorker.CancelAsync();
            }
        }

        public string GetInstallFileName()
        {
            return UrlManager.Instance.GetFileInstaller();
        }

        public string GetActualVersion()
        {
            // The server is queried once and the result cached; an unfilled result is queried
            // again on the next call.
            if (!_versionInfo.IsValid())
            {
                _versionInfo = GetVersionInfo();
            }

            return _versionInfo.Version;
        }

        public string GetUpdateDescription()
        {
            // Reads the cached info without refreshing it, so it depends on GetActualVersion
            // having filled _versionInfo.
            return GetRedirectedContent(_versionInfo.DescriptionUrl);
        }

        private double GetSize()
        {
            if (!_versionInfo.IsValid())
            {
                return 0;
            }

            // HEAD asks only for headers, so ContentLength gives the installer size without
            // downloading its body.
            using (HttpWebResponse response = GetResponse(_versionInfo.InstallerUrl, "HEAD"))
            {
                // Converts bytes to decimal megabytes: 52,428,800 bytes gives 52.4288, rounded to
                // 52.43; no response gives 0.
                return response == null ? 0 : Math.Round(response.ContentLength / 1000000d, 2);
            }
        }

        private void OnDoWork(object sender, DoWorkEventArgs e)
        {
            // Returning here sets neither Cancel nor an error, so completion reports success only
            // if a file is already at the download path.
            if (!_versionInfo.IsValid())
            {
                return;
            }

            using (HttpWebResponse response = GetResponse(_versionInfo.InstallerUrl, "GET"))
            {
                if (response == null)
                {
                    // Setting Cancel makes OnWorkCompleted report failure.
                    e.Cancel = true;
                    return;
                }

                // A second, HEAD request is made while the GET response is still open.
                _size = GetSize();
                LoadingStarted?.Invoke(_size);

                using (Stream responseStream = response?.GetResponseStream())
                {
                    // FileMode.Create truncates any earlier installer at the same path.
                    using (FileStream fileStream = new FileStream(GetDownloadPath(), FileMode.Create))
                    {
                        byte[] bytes = new byte[BufferSize];

                        if (responseStream == null)
                        {
                            e.Cancel = true;
                            return;
                        }

                        // Reads ahead one chunk; the loop writes it and then reads the next, so a
                        // zero-byte read at end of stream ends the loop.
                        int bytesRead = responseStream.Read(bytes, 0, bytes.Length);
                        _progress = 0; 
                        
                        while (bytesRead > 0)
                        {
                            if (_loadingWorker.CancellationPending)
                            {
                                e.Cancel = true;
                                return;
                            }
                            fileStream.Write(bytes, 0, bytesRead);
                            bytesRead = responseStream.Read(bytes, 0, bytes.Length);
                            // The percentage argument is ignored; OnProgressChanged reads
                            // _progress directly.
                            _loadingWorker.ReportProgress(0);
                            _progress += ((double)BufferSize / 1000000);
                        }
                    }
                }
            }
        }

        public string GetDownloadPath()
        {
            return Path.Combine(IOContainer.Instance.Resolve<IPathsProvider>().GetAppSettingsFolder(), GetInstallFileName());
        }

        private void OnWorkCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Success needs no cancellation, no exception from OnDoWork and the installer file
            // present on disk.
            bool isLoaded = !e.Cancelled && e.Error == null && File.Exists(GetDownloadPath());
            LoadingFinished.Invoke(isLoaded);
        }

        private void OnProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Rounds to two places, e.g. 300 chunks give 1.2288 MB, shown as 1.23.
            ProgressChanged?.Invoke(Math.Round(_progress, 2));
        }

        private HttpWebResponse GetResponse(string url, string requestMethod = null)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);

            if (!string.IsNullOrEmpty(requestMethod))
            {
                request.Method = requestMethod;
            }

            request.KeepAlive = true;

            HttpWebResponse response = null;

            // A WebException, from an HTTP error status or a failed connection, yields null, which
            // callers treat as size 0 or a cancelled download.
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException) { }

            return response;
        }

        private VersionInfo GetVersionInfo()
        {
            // Any failure to fetch or parse returns this fresh instance unfilled.
            VersionInfo versionInfo = new VersionInfo();

            try
            {
                string versionInfoContent = GetRedirectedContent(UrlManager.Instance.GetUrlUpdateServer());
                versionInfoContent.FromXmlString<VersionInfo>().CopyTo(versionInfo);
            } catch { }

            return versionInfo;
        }

        private string GetRedirectedContent(string url)
        {
            // Any failure, including a null or bad url, returns an empty string instead of
            // throwing.
            string result = string.Empty;
            try
            {
                WebClient client = new WebClient
                {
                    Headers = {{HttpRequestHeader.UserAgent, "Other"}}
                };

                result = client.DownloadString(url);
            }
            catch { }

            return result;
        }
    }
}
