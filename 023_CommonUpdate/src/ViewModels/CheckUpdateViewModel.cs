/*
 * Binds the checking screen; its only command, Cancel, calls FinishUpdating, which stops any
 * running download and ends the update flow.
 */
using System.Linq.Expressions;

using Common.MVVM;
using Common.Update.Models;

using Prism.Commands;

namespace Common.Update.ViewModels
{
    public class CheckUpdateViewModel : ObservableItem
    {
        private readonly CheckUpdateModel _checkUpdateModel;
        private DelegateCommand _cancelCommand;

        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public DelegateCommand CancelCommand => _cancelCommand ?? (_cancelCommand = new DelegateCommand(CancelCommandExecute));

        public CheckUpdateViewModel(CheckUpdateModel checkUpdateModel)
        {
            _checkUpdateModel = checkUpdateModel;
        }

        private void CancelCommandExecute()
        {
            _checkUpdateModel.FinishUpdating();
        }
    }
}
