/*
 * Tests OperationManager's undo stack with text objects. A SetTextOperation logs the value it
 * applies and swaps it into a Text. The Text's SetState returns the old value as a memento, which
 * undo puts back. Operations are created through the manager's CreateOperation and can be chained
 * with ContinueWith into one step. The tests also cover dropped redo steps, objects removed from
 * the history, and steps added without running them.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Core.Interfaces;
using Common.Core.Managers;
using Common.Core.Operations;
using Xunit;

namespace Tests.CommonCore
{
    public class OperationManagerTests
    {
        private sealed class Memento : IMemento<string>
        {
            private readonly string _value;

            public Memento(string value) => _value = value;

            public string GetData() => _value;

            public void SetData(string data) { }

            /// <summary>
            /// Casts through object, so only a string target type succeeds.
            /// </summary>
            public T GetData<T>() => (T)(object)_value;
        }

        /// <summary>
        /// A named text whose state is its value.
        /// </summary>
        private sealed class Text : IStatefullObject<string>
        {
            public string Value { get; set; } = "";

            public IMemento<string> SetState(IMemento<string> state)
            {
                var old = new Memento(Value);
                Value = state.GetData();
                return old;
            }

            /// <summary>
            /// The untyped overload casts and forwards, so both interface paths swap the value in
            /// the same way.
            /// </summary>
            public IMemento SetState(IMemento state) => SetState((IMemento<string>)state);
        }

        private sealed class SetTextOperation : RevertibleOperation<string, List<string>>
        {
            protected override IMemento ExecuteOperation(IStatefullObject<string> target, IMemento<string> memento, List<string> log)
            {
                log.Add(memento.GetData());
                // Returning SetState's result hands the old value back as the memento that undo
                // uses.
                return target.SetState(memento);
            }
        }

        private readonly OperationManager _manager = new OperationManager();
        private readonly List<string> _log = new List<string>();

        private IRevertibleOperation<string, List<string>> Set(Text text, string value)
        {
            return _manager.CreateOperation<SetTextOperation, string, List<string>>(text, new Memento(value), _log);
        }

        [Fact]
        public void ExecutedOperations_AreUndoneAndRedoneInOrder()
        {
            var text = new Text();

            _manager.Execute(Set(text, "a"));
            _manager.Execute(Set(text, "b"));
            _manager.Undo();
            Assert.Equal("a", text.Value);
            _manager.Undo();
            Assert.Equal("", text.Value);
            Assert.False(_manager.CanUndo());
            _manager.Redo();
            _manager.Redo();

            Assert.Equal("b", text.Value);
            Assert.False(_manager.CanRedo());
            // The log holds only the two executed values, since ExecuteOperation appends to it:
            // undo and redo change the text without calling it again.
            Assert.Equal(new[] { "a", "b" }, _log);
        }

        [Fact]
        public void ChainedOperations_AreOneStep_UndoneInReverseOrder()
        {
            var first = new Text { Value = "1" };
            var second = new Text { Value = "2" };

            // The result of ContinueWith is cast back to the typed interface for Execute. A single
            // undo restores both texts, so the two sets form one step.
            _manager.Execute(Set(first, "x").ContinueWith(Set(second, "y")) as IRevertibleOperation<string, List<string>>);
            _manager.Undo();

            Assert.Equal(("1", "2"), (first.Value, second.Value));
            _manager.Redo();
            Assert.Equal(("x", "y"), (first.Value, second.Value));
        }

        [Fact]
        public void ThreeChainedOperations_AreAllUndone()
        {
            var texts = new[] { new Text { Value = "1" }, new Text { Value = "2" }, new Text { Value = "3" } };

            _manager.Execute(Set(texts[0], "x").ContinueWith(Set(texts[1], "y")).ContinueWith(Set(texts[2], "z")) as IRevertibleOperation<string, List<string>>);
            _manager.Undo();

            Assert.Equal(new[] { "1", "2", "3" }, texts.Select(text => text.Value));
        }

        [Fact]
        public void NewStepsAndClearedRedo_DropTheUndoneSteps()
        {
            var text = new Text();
            _manager.Execute(Set(text, "a"));
            _manager.Undo();
            _manager.Execute(Set(text, "b"));
            Assert.False(_manager.CanRedo());

            // The undo with doClearRedoStack returns the text to its start and leaves nothing to
            // redo.
            _manager.Undo(doClearRedoStack: true);

            Assert.Equal("", text.Value);
            Assert.False(_manager.CanRedo());
        }

        [Fact]
        public void RemovedObjects_LeaveTheHistory_AndAddedStepsUndoToTheirMemento()
        {
            var kept = new Text();
            var removed = new Text();
            _manager.Execute(Set(removed, "gone"));
            // The value is set by hand first. Add records the step without running it, with
            // "before" as the memento that undo returns to.
            kept.Value = "after";
            _manager.Add(Set(kept, "after"), new Memento("before"));

            // Removing the object takes its step out of the history. One undo then reverts only
            // the added step, leaves the removed text at "gone", and empties the stack.
            _manager.Remove(removed);
            _manager.Undo();

            Assert.Equal("before", kept.Value);
            Assert.False(_manager.CanUndo());
            Assert.Equal("gone", removed.Value);
        }
    }
}
