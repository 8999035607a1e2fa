/*
 * Internal event data for passing a processing exception on, with the file name and the disposable
 * model involved.
 */
using System;
using Common.Core.Interfaces;

namespace Common.Core.DataModels
{
    class PropagateProcessingExceptionEventArgs : IPropagateExceptionEventArgs<IDisposable>
    {
        #region Implementation of IPropagateExceptionEventArgs

        public string FileName { get; set; }
        public Exception Exception { get; set; }
        public IDisposable Model { get; set; }

        #endregion
    }
}
