// Part of the stand-in for the engine wrapper's composer (the image engine is not rebuilt): the
// engine answers a request from its own thread once the call that asked has returned, so a caller
// that asks first and then listens gets the answer. A document's answers come one after another,
// in the order they were asked for.
using System;
using System.Threading.Tasks;

namespace MiplWrapper
{
    public sealed partial class MiplComposer
    {
        /// <summary>
        /// How long the engine's thread takes before it answers.
        /// </summary>
        private static readonly TimeSpan AnswerDelay = TimeSpan.FromMilliseconds(50);

        private readonly object _answersLock = new();
        private Task _answers = Task.CompletedTask;

        /// <summary>
        /// Raises the answer on the engine's thread, after the answers asked for before it.
        /// </summary>
        internal void Answer(Action raise)
        {
            lock (_answersLock)
            {
                _answers = _answers.ContinueWith(async _ =>
                {
                    await Task.Delay(AnswerDelay).ConfigureAwait(false);
                    raise();
                }, TaskScheduler.Default).Unwrap();
            }
        }
    }
}
