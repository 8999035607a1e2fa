/*
 * Holds a path string exactly as given and exposes it and its final file-name segment, with a
 * disposal pattern that subclasses can extend by overriding Dispose(bool).
 */
using System;
using System.IO;

namespace DBCoreWinWrapper
{
    public class OSPath:IDisposable
    {
        private string _windowsPath;
        public string WinPath { get
            {
                return _windowsPath;
            }
        }
        public string GetFileName()
        {
            // Takes the text after the last directory separator, so "C:\data\a.txt" gives "a.txt".
            var ret = Path.GetFileName(_windowsPath);
            GC.KeepAlive(this);
            return ret;
        }
        public OSPath(string path)
        {
            // Stored as passed, with no validation or normalization.
            _windowsPath = path;
        }

        #region IDisposable implementation
        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            // Overrides release their resources here before finalization is suppressed.
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
        #endregion
    }
}
