/*
 * Backs a privacy consent dialog with fixed translated texts and two consent checkboxes. Two link
 * commands open the privacy policy and terms of use addresses supplied by the injected URL source.
 * The Links map lets the view show each translated link caption with the command it runs. Next
 * stores both checkbox values with an Apply result and invokes Close. If the dialog is closed any
 * other way, the result keeps its initial values: both flags false and Cancel.
 */
using System;
using System.Collections.Generic;
using Common.Infrastructure.Enums.Dialogs;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Structures.Dialog;
using Common.Localizer.Helpers;
using Common.MVVM;
using Prism.Commands;

namespace Luminar.UI.ViewModels.Dialogs
{
    public class PrivacyDialogViewModel : ObservableItem
    { 
        #region Fields 

        private readonly IOnlineUrlsBase _onlineUrls;
        /// <summary>
        /// These strings are translated once, when the instance is created.
        /// </summary>
        private readonly string _privacyCaption = "Privacy & Data Collection".Translate();
        private readonly string _text = "Help us make <AppName> better by allowing us to automatically collect your diagnostic and usage data. Your privacy is important to us. Please read our Privacy Policy and Terms of Use to learn about how we protect your personal information.".Translate();
        private readonly string _collectDataText = "Allow Evderia to collect data".Translate();
        private readonly string _privacyAndTermsText = "Agree to the Privacy Policy and Terms of Use".Translate();
   
        private DelegateCommand _nextCommandCommand;
        private DelegateCommand _openPrivacyPolicyLinkCommand;
        private DelegateCommand _openTermsOfUseLinkCommand;
        
        private bool _isPrivacyAllowed;
        private bool _isAnalyticsAllowed;
        /// <summary>
        /// Maps each translated link caption to the command it runs.
        /// </summary>
        private Dictionary<string, DelegateCommand> _links;

        #endregion
        
        #region Properties

        public Action Close { get; set; }

        public string Text => _text;

        public string Caption => _privacyCaption;

        public string CollectDataText => _collectDataText;

        public string PrivacyAndTermsText => _privacyAndTermsText;

        public Dictionary<string, DelegateCommand> Links
        {
            get => _links;
            set => SetProperty(ref _links, value);
        }

        public bool IsAnalyticsAllowed
        {
            get => _isAnalyticsAllowed;
            set => SetProperty(ref _isAnalyticsAllowed, value);
        }

        public bool IsPrivacyAllowed
        {
            get => _isPrivacyAllowed;
            set => SetProperty(ref _isPrivacyAllowed, value);
        }

        /// <summary>
        /// Callers read this after Close; only NextCommandExecute replaces it.
        /// </summary>
        public PrivacyDialogResult PrivacyDialogResult { get; private set; } =
            new PrivacyDialogResult(false, false, DialogResult.Cancel);

        #endregion

        #region Commands

        public DelegateCommand NextCommand
            => _nextCommandCommand ?? (_nextCommandCommand = new DelegateCommand(NextCommandExecute));

        public DelegateCommand OpenPrivacyPolicyLinkCommand
            => _openPrivacyPolicyLinkCommand ?? (_openPrivacyPolicyLinkCommand = new DelegateCommand(OpenPrivacyPolicyLinkCommandExecute));

        public DelegateCommand OpenTermsOfUseLinkCommand 
            => _openTermsOfUseLinkCommand ?? (_openTermsOfUseLinkCommand = new DelegateCommand(OpenTermsOfUseLinkCommandExecute));
        
        #endregion

        #region Constructor
        public PrivacyDialogViewModel(IOnlineUrls onlineUrls)
        {
            _onlineUrls = onlineUrls;
            // Reading the command properties here creates and stores them, so the map and the
            // public properties share the same instances. If two captions translate to the same
            // text, the initializer's Add throws ArgumentException.
            Links = new Dictionary<string, DelegateCommand>
            {
                { "GDPR.Privacy Policy".Translate(), OpenPrivacyPolicyLinkCommand},
                { "GDPR.Terms of Use".Translate(), OpenTermsOfUseLinkCommand}
            };
        }

        #endregion

        #region Methods

        private void NextCommandExecute()
        {
            // Captures the checkbox values as they are at this moment; later changes do not alter
            // the stored result.
            PrivacyDialogResult = new PrivacyDialogResult(IsAnalyticsAllowed, IsPrivacyAllowed, DialogResult.Apply);
            Close?.Invoke();
        }

        private void OpenTermsOfUseLinkCommandExecute()
        {
            UrlManager.OpenUrl(_onlineUrls.TermsOfUse, false, false);
        }

        private void OpenPrivacyPolicyLinkCommandExecute()
        {
            UrlManager.OpenUrl(_onlineUrls.PrivacyPolicy, false, false);
        }
        #endregion
    }
}
