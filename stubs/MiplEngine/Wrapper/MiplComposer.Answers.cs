// Part of the stand-in for the engine wrapper (the image engine is not rebuilt): the engine answers
// a request from its own thread once the call that asked has returned, so a caller that asks first
// and then listens gets the answer. A document's answers come one after another, in the order they
// were asked for.
using System;
using System.Threading.Tasks;

namespace MiplWrapper
{
    /// <summary>
    /// The engine's thread of one document (a composer or a generative processor).
    /// </summary>
    internal sealed class MiplEngineThread
    {
        /// <summary>
        /// How long the engine's thread takes before it answers.
        /// </summary>
        private static readonly TimeSpan AnswerDelay = TimeSpan.FromMilliseconds(50);

        private readonly object _lock = new();
        private Task _answers = Task.CompletedTask;

        /// <summary>
        /// Raises the answer on the engine's thread, after the answers asked for before it.
        /// </summary>
        public void Answer(Action raise)
        {
            lock (_lock)
            {
                _answers = _answers.ContinueWith(async _ =>
                {
                    await Task.Delay(AnswerDelay).ConfigureAwait(false);
                    raise();
                }, TaskScheduler.Default).Unwrap();
            }
        }
    }

    public sealed partial class MiplComposer
    {
        private readonly MiplEngineThread _engineThread = new();

        internal void Answer(Action raise) => _engineThread.Answer(raise);
    }
}
