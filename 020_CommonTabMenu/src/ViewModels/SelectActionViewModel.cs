/*
 * Backs the share/export popup. Each of the four commands calls the matching SelectActionModel
 * action and then ClosePopup, so any choice closes the popup. The constructor creates the model
 * through Init.
 */
using Common.MVVM;
using Common.TabMenu.Models;
using Prism.Commands;

namespace Common.TabMenu.ViewModels
{
    public class SelectActionViewModel : ObservableItem
    {
        private DelegateCommand _shareFacebookCommand;
        private DelegateCommand _shareTwitterCommand;
        private DelegateCommand _shareEmailCommand;
        private DelegateCommand _exportCommand;

        private SelectActionModel _model;

        public SelectActionViewModel()
        {
            Init();
        }

        public DelegateCommand ShareFacebookCommand => 
            _shareFacebookCommand ?? (_shareFacebookCommand = new DelegateCommand(ShareFacebookCommandExecute));

        public DelegateCommand ShareTwitterCommand =>
            _shareTwitterCommand ?? (_shareTwitterCommand = new DelegateCommand(ShareTwitterCommandExecute));

        public DelegateCommand ShareEmailCommand => 
            _shareEmailCommand ?? (_shareEmailCommand = new DelegateCommand(ShareEmailCommandExecute));

        public DelegateCommand ExportCommand =>
            _exportCommand ?? (_exportCommand = new DelegateCommand(ExportCommandExecute));

        private void Init()
        {
            _model = new SelectActionModel();
        }

        private void ShareFacebookCommandExecute()
        {
            _model.ShareFacebook();

            // The action runs before the popup is closed, and the popup closes whatever the action
            // did.
            _model.ClosePopup();
        }

        private void ShareTwitterCommandExecute()
        {
            _model.ShareTwitter();

            _model.ClosePopup();
        }

        private void ShareEmailCommandExecute()
        {
            _model.ShareEmail();

            _model.ClosePopup();
        }

        private void ExportCommandExecute()
        {
            _model.Export();

            _model.ClosePopup();
        }
    }
}
