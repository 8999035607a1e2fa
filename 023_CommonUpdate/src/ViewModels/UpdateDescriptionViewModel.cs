/*
 * Binds the update description screen: on construction it starts loading the description in the
 * background and fills the What's new heading with the formatted version. It then offers Install,
 * which moves to the download screen, or Remind later, which ends the flow.
 */
using System.Linq.Expressions;
using Common.Localizer.Helpers;
using Common.MVVM;
using Common.Update.Models;
using Prism.Commands;

namespace Common.Update.ViewModels
{
    public class UpdateDescriptionViewModel : ObservableItem
    {
        private readonly UpdateDescriptionModel _updateDescriptionModel;

        private string _whatNew;
        private string _description;

        private DelegateCommand _remindCommand;
        private DelegateCommand _installCommand;

        public string NewVersionAvailable => "A new version of <AppName> is available".Translate().ReplaceAppName();

        public UpdateDescriptionViewModel(UpdateDescriptionModel updateDescriptionModel)
        {
            _updateDescriptionModel = updateDescriptionModel;
            // Assigned rather than added with +=, so only the latest view model receives the
            // description.
            _updateDescriptionModel.DescriptionLoaded = DescriptionLoaded;
            // Started before the version is read; the result may arrive on a pool thread at any
            // time afterwards.
            _updateDescriptionModel.GetUpdateDecriptionAsync();
            // Uses the version cached by the check, so no second request is made while that cache
            // is filled.
            string version = _updateDescriptionModel.GetUpdateVersion();
            // E.g. "2.5.1 (300)" fills the {0} slot of the translated heading, with <AppName>
            // replaced.
            WhatNew = string.Format("<AppName> {0} What's new".Translate().ReplaceAppName(), version);
            // NewVersionAvailable is computed on every read; this call notifies bindings.
            RaisePropertyChanged(()=> NewVersionAvailable);
        }


        private void DescriptionLoaded(string description)
        {
            Description = description;
        }

        public string WhatNew
        {
            get => _whatNew;
            set
            {
                _whatNew = value;
                RaisePropertyChanged(() => WhatNew);
            }
        }

        public string Description
        {
            get => _description;
            set
            {
                _description = value;
                RaisePropertyChanged(() => Description);
            }
        }

        public DelegateCommand RemindCommand => _remindCommand ?? (_remindCommand = new DelegateCommand(RemindCommandExecute));
        public DelegateCommand InstallCommand => _installCommand ?? (_installCommand = new DelegateCommand(InstallCommandExecute));

        private void RemindCommandExecute()
        {
            _updateDescriptionModel.RemindLater();
        }

        private void InstallCommandExecute()
        {
            _updateDescriptionModel.InstallUpdate();
        }
    }
}
