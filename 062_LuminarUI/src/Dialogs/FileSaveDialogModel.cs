/*
 * Handles the three buttons of a save prompt window, each of which closes the window. Save first
 * runs the shared Save command; Save and DontSave then invoke the success callback, and Cancel
 * does not.
 */
#region Usings

using System;
using System.Windows;
using Common.Infrastructure.Mediators;

#endregion Usings

namespace Luminar.UI.Dialogs
{
	public class FileSaveDialogModel
	{
		private Action _success;
		private ICommonCommandMediatorContainer _mediatorContainer;

		public Action ExportComplete;

		public FileSaveDialogModel(Action success)
		{
			_success = success;
			_mediatorContainer = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>();
		}

		public void Cancel(Window window)
		{
			CloseWindow(window);
		}

		public void DontSave(Window window)
		{
			CloseWindow(window);
			_success?.Invoke();
		}

		public void Save(Window window)
		{
			CloseWindow(window);
			_mediatorContainer.FilesCommands.Save.Execute();
			_success?.Invoke();
		}

		private void CloseWindow(Window window)
		{
			// A null window is skipped, so the command and callback still run.
			if (window != null)
			{
				window.Close();
			}
		}
	}
}
