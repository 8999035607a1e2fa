/*
 * Connects the toolbar's undo, redo, share, plugin export and account actions to the command
 * mediators, the event aggregator and the license checker. It also forwards export completion,
 * user changes and lite-version changes as callbacks to the view layer. Init runs from the
 * constructor and binds the common undo and redo commands to the DAM history commands.
 */
#region using

using System;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.Core.Models.History;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.ExportEvents;
using Common.Infrastructure.Mediators;
using Common.UI.Popups.PopupEvents;
using Common.Web.Licensing;
using Luminar.DAM.Core.Mediators;
using Luminar.Core.Interfaces.Tutorial;
using Prism.Events;

#endregion

namespace Luminar.TopBar.Models;

public class TopToolbarModel
{
	private readonly IEventAggregator _eventAggregator;
	private ICommonCommandMediatorContainer _mediatorContainer;

	/// <summary>
	/// These are public delegate fields, not events, so assigning one replaces every earlier
	/// handler.
	/// </summary>
	public Action ExportFinished;
	public Action UserChanged;
	public event Action<bool> IsLiteVersionChanged;

	private readonly IImageOperationManager _historyService;
	private readonly ILicenseChecker _licenseChecker;
	private readonly IRenderManager _renderManager;
	private readonly IHintExecutor _hintExecutor;

	public TopToolbarModel(IRenderManager renderManager, IEventAggregator eventAggregator,
		IImageOperationManager historyService, ILicenseChecker licenseChecker,
		IHintExecutor hintExecutor)
	{
		_renderManager = renderManager;
		_eventAggregator = eventAggregator;
		_historyService = historyService;
		_licenseChecker = licenseChecker;
		_hintExecutor = hintExecutor;

		Init();
	}
	public async void RedoInHistory()
	{
		try
		{
			await Task.CompletedTask;
		}
		catch (OperationCanceledException)  {}
	}

	public async void UndoInHistory()
	{
		try
		{
			await Task.CompletedTask;
		}
		catch (OperationCanceledException)  {}
	}

	/// <summary>
	/// As the shortcuts: the edited image's steps in the editor, the catalogue's operations in the
	/// catalogue.
	/// </summary>
	public void RedoHistory() => CommandMediatorContainer.Instance.GetMediator<IDAMCommandMediatorContainer>().DamHistoryCommands.Redo.Execute();

	public void UndoHistory() => CommandMediatorContainer.Instance.GetMediator<IDAMCommandMediatorContainer>().DamHistoryCommands.Undo.Execute();

	public void ShowPopup(bool isShow)
	{
		_eventAggregator.GetEvent<PopupShareExecuteEvent>().Publish(isShow);
	}

	public void ExportToPlugin()
	{
		_mediatorContainer.FilesCommands.ExportToPlugin.Execute();
	}

	private void Init()
	{
		// The full name is needed because the ExportFinished field hides the event type of the
		// same name.
		_eventAggregator.GetEvent<Common.Infrastructure.Events.ExportEvents.ExportFinished>().Subscribe(OnExportFinished, ThreadOption.UIThread);

		_mediatorContainer =
			CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>();

		// Undo and redo commands are routed to this model's handlers.
		_mediatorContainer.HistoryCommands.Undo.ActionExecute = UndoHistory;
		_mediatorContainer.HistoryCommands.Redo.ActionExecute = RedoHistory;

		_licenseChecker.UserChanged += OnUserNameChanged;
		_licenseChecker.IsLiteVersionChanged += OnIsLiteVersionChanged;
	}

	/// <summary>
	/// Runs for every export result, not only for successes. The hint executor may be null, and the
	/// callback is still raised when it is.
	/// </summary>
	private void OnExportFinished(ExportResultEnum exportResult)
	{
		_hintExecutor?.ExportFinished();

		RaiseExportFinished();
	}

	/// <summary>
	/// The user name is dropped, and listeners get only a signal that the user changed.
	/// </summary>
	private void OnUserNameChanged(string userName)
	{
		UserChanged?.Invoke();
	}

	private void OnIsLiteVersionChanged(bool isLiteVersion)
	{
		IsLiteVersionChanged?.Invoke(isLiteVersion);
	}

	private void RaiseExportFinished()
	{
		ExportFinished?.Invoke();
	}
}
