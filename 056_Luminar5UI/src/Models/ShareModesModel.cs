/*
 * Forwards the share and export actions to the shared file commands. Each method fetches the
 * common command mediator from the CommandMediatorContainer singleton at call time and runs, or
 * queries, one command in its FilesCommands group. No result is cached, so each call reflects the
 * mediator's current commands. The class keeps no state of its own that these methods read or
 * change.
 */
using System;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Mediators;
using Prism.Events;

namespace Luminar5.UI.Models
{
  public class ShareModesModel
  {
    protected readonly IEventAggregator _eventAggregator;

    public Action<NavigationToViewEnum> CurrentShareModeIsChangedAction;

    public ShareModesModel(IEventAggregator eventAggregator)
    {
      _eventAggregator = eventAggregator;
    }

    #region Commands

    /// <summary>
    /// Runs the general Export command. Its availability is what GetExportImageCanExecute reports.
    /// </summary>
    public void ExportImage()
    {
      CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().FilesCommands.Export.Execute();
    }
    /// <summary>
    /// Runs the export command that reuses the previously chosen export parameters.
    /// </summary>
    public void ExportWithPreviousParameters()
    {
      CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().FilesCommands.ExportWithPreviousParameters.Execute();
    }

    /// <summary>
    /// Each of this and the next three methods runs one fixed-format export command.
    /// </summary>
    public void ExportJPEG100Image()
    {
      CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().FilesCommands.ExportJPEG100.Execute();
    }

    public void ExportJPEG80Image()
    {
      CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().FilesCommands.ExportJPEG80.Execute();
    }

    public void ExportTIFF16Image()
    {
      CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().FilesCommands.ExportTIFF16.Execute();
    }

    public void ExportTIFF8Image()
    {
      CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().FilesCommands.ExportTIFF8.Execute();
    }

    /// <summary>
    /// Queries only the general Export command. The preset and previous-parameter export commands
    /// are not checked here.
    /// </summary>
    public bool GetExportImageCanExecute()
    {
      return CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().FilesCommands.Export.CanExecute();
    }

    /// <summary>
    /// Queries the Email command, which ShareMail runs.
    /// </summary>
    public bool GetShareMailImageCanExecute()
    {
      return CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().FilesCommands.Email.CanExecute();
    }

    public void ShareMail()
    {
      CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().FilesCommands.Email.Execute();
    }

    #endregion
  }
}
