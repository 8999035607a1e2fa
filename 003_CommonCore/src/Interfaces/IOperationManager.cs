using System;

namespace Common.Core.Interfaces
{
	/// <summary>
	/// Manages working with undo/redo stacks.
	/// Provides access to history operations.
	/// </summary>
	public interface IOperationManager : IOperationFactory
	{
		/// <summary>
		/// Add records an operation with its memento. Execute takes the operation alone.
		/// </summary>
		void Add<D, M>(IRevertibleOperation<D, M> operation, IMemento memento);

		void Execute<D, M>(IRevertibleOperation<D, M> operation);

		/// <summary>
		/// Defines it there is any action to undo.
		/// </summary>
		/// <returns>True - if there is any action, false if undo stack is empty.</returns>
		bool CanUndo();

		/// <summary>
		/// Defines it there is any action to redo.
		/// </summary>
		/// <returns>True - if there is any action, false if redo stack is empty.</returns>
		bool CanRedo();

		/// <summary>
		/// Undoes the most recent action in history.
		/// </summary>
		void Undo(bool doClearRedoStack = false);

		/// <summary>
		/// Redoes the most recently undone action.
		/// </summary>
		void Redo();

		/// <summary>
		/// Clear history - both undo and redo stacks.
		/// </summary>
		void Clear();

		/// <summary>
		/// Removes all operations for provided IStatefullObject
		/// from history.
		/// </summary>
		/// <typeparam name="T">IStatefullObject</typeparam>
		/// <param name="obj">Object to erase history for.</param>
		void Remove<T>(T obj) where T : IStatefullObject;
	}
}
