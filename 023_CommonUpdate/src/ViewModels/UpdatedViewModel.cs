/*
 * Binds the up-to-date screen: it builds a translated message with the running version once at
 * construction and ends the flow when OK is pressed.
 */
using System.Linq.Expressions;

using Common.Localizer.Helpers;
using Common.MVVM;
using Common.Update.Models;

using Prism.Commands;

namespace Common.Update.ViewModels
{
    public class UpdatedViewModel : ObservableItem
    {
        private readonly UpdatedModel _updatedModel;

        private string _version;
        private DelegateCommand _okCommand;

        public UpdatedViewModel(UpdatedModel updatedModel)
        {
            _updatedModel = updatedModel;
            string version = _updatedModel.GetApplicationVersion();
            // The version fills {0}, and <AppName> is replaced after translation; the text stays
            // fixed for this view model's life.
            Version = string.Format("<AppName> {0} is currently the newest version available.".Translate().ReplaceAppName(), version);
        }

        public string Version
        {
            get => _version;
            set
            {
                _version = value;
                RaisePropertyChanged(() => Version);
            }
        }

        public DelegateCommand OkCommand => _okCommand ?? (_okCommand = new DelegateCommand(OkCommandExecute));

        private void OkCommandExecute()
        {
            _updatedModel.FinishUpdating();
        }
    }
}
