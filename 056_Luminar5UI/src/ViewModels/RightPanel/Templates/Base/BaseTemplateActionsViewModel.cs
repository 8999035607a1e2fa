/*
 * Runs an in-place rename of a template and reports the outcome. RenameAsync sets IsNameEditing
 * and waits on a TaskCompletionSource. The view completes that wait through NameChangedCommand or
 * SetNameCommand. RenameAsync then passes a non-empty, changed name to RenameTemplate and shows an
 * error dialog if that returns false. The pending source is shared state: each new wait cancels
 * the previous one, and a cancel resolves the wait as null.
 */
using Common.Infrastructure.Common.Extensions;
using Common.Localizer.Helpers;
using Common.MVVM;
using Common.UI;
using Common.Web.Helpers;
using Luminar5.Core.Templates.Dialogs;
using Luminar5.Core.Templates.Helpers;
using Luminar5.Core.Templates.Models;
using Prism.Commands;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Luminar5.UI.ViewModels.RightPanel.Templates.Base;

public abstract class BaseTemplateActionsViewModel : ObservableItem
{
    #region Private Fields
    
    private string _name;
    private bool _isNameEditing;
    /// <summary>
    /// The rename currently being waited on, replaced by each GetNewNameAsync call and completed or
    /// cancelled by the command handlers.
    /// </summary>
    private TaskCompletionSource<string> _renameTaskCompletionSource;
    private ICommand _nameChangedCommand;
    private DelegateCommandBase _setNameCommand;
    
    #endregion
    
    #region Protected Properties

    protected ITemplateDialog TemplateDialog { get; }
    
    #endregion
    
    #region Public Properties
    
    public string Name
    {
        get => _name;
        set => SetProperty(ref _name, value);
    }
    
    public bool IsNameEditing
    {
        get => _isNameEditing;
        set => SetProperty(ref _isNameEditing, value);
    }

    public ICommand NameChangedCommand => _nameChangedCommand ??= new DelegateCommand<EditableTextChangedEventArgs>(OnNameChangedCommand);

    public DelegateCommandBase SetNameCommand => _setNameCommand ??= new DelegateCommand(OnSetNameCommand);
    
    #endregion

    #region Constructor

    protected BaseTemplateActionsViewModel(ITemplateDialog templateDialog)
    {
        TemplateDialog = templateDialog;
    }

    #endregion
    
    #region Protected Methods

    protected async Task RenameAsync(INewTemplateModel model)
    {
        if (model is null)
            return;

        var newName = await GetNewNameAsync().FreeContext();
        // Empty text or the unchanged name ends the rename quietly, so renaming "Sunset" to
        // "Sunset" never reaches RenameTemplate or the error dialog.
        if (newName.HasText() && newName != model.Name)
        {
            var success = RenameTemplate(newName);
            if (!success)
            {
                TemplateDialog.SomethingWentWrongDialog();
            }
        }
    }

    protected void OnSetNameCommand() => SetName(Name);
    
    #endregion
    
    #region Private Methods

    /// <summary>
    /// Cancelling the older source first makes an earlier pending call return null, so only the
    /// newest rename is waited on; the finally block clears IsNameEditing after both a result and a
    /// cancel.
    /// </summary>
    protected virtual async Task<string> GetNewNameAsync()
    {
	    _renameTaskCompletionSource?.TrySetCanceled();
        _renameTaskCompletionSource = new TaskCompletionSource<string>();

        try
        {
            IsNameEditing = true;
            return await _renameTaskCompletionSource.Task.FreeContext();
        }
        catch (OperationCanceledException)
        {
            return null;
        }
        finally
        {
            IsNameEditing = false;
        }
    }

    /// <summary>
    /// The base returns false, so a subclass that does not override this shows the error dialog for
    /// every changed name.
    /// </summary>
    public virtual bool RenameTemplate(string newName) => false;

    /// <summary>
    /// Only a Confirm completes the wait, and the analytics event is sent whether or not SetName
    /// accepts the text; any other reason cancels, making GetNewNameAsync return null.
    /// </summary>
    private void OnNameChangedCommand(EditableTextChangedEventArgs args)
    {
        if (args.Reason == TextChangeReason.Confirm)
        {
            SetName(args.NewText);
            SendTemplateRenamedAnalytics(args.PreviewsText, args.NewText);
        }
        else
        {
            _renameTaskCompletionSource.TrySetCanceled();
        }
    }

    /// <summary>
    /// Text that fails ValidateName leaves the wait pending so editing stays open; accepted text is
    /// trimmed first, so " Sunset " completes as "Sunset", and a wait that is already completed
    /// ignores TrySetResult.
    /// </summary>
    private void SetName(string newName)
    {
        if (TemplatesHelper.ValidateName(newName))
        {
            newName = newName.Trim();
            _renameTaskCompletionSource.TrySetResult(newName);
        }
    }

    private static void SendTemplateRenamedAnalytics(string oldName, string newName)
    {
        Analytics.Send(Common.Infrastructure.Logics.Special.AnalyticsEventsEnum.TemplateActions_Rename_Clicked, (oldName, newName));
    }
    
    #endregion
}
