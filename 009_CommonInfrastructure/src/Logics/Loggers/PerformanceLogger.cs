/*
 * Keeps a running stopwatch per operation name in one static concurrent dictionary that all
 * instances share. A start adds or replaces the entry, an end removes it and writes the elapsed
 * time, and a cancel removes it without writing. The render calls reuse this under two fixed keys,
 * and WithMessage turns a start and an end into a using block.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using Common.Infrastructure.Interfaces.Loggers;
using NLog;

namespace Common.Infrastructure.Logics.Loggers
{
    /// <summary>
    /// Times named operations and renders and writes each duration to the performance log; an
    /// operation that ends without a start, or is cancelled, writes nothing. The operations started
    /// are the program's, so one logger may end what another started.
    /// </summary>
    internal class PerformanceLogger : IPerformanceLogger
    {
        private const string RenderHigh = "Render high";
        private const string RenderLow = "Render low";
        private static readonly Logger Logger = LogManager.GetLogger("Performance");

        private static readonly ConcurrentDictionary<string, (Stopwatch Watch, bool IsUserAction)> Started =
            new ConcurrentDictionary<string, (Stopwatch, bool)>();

        internal static void Write(string message) => Logger.Info(message);

        public void WriteLogStart(string name, bool isUserAction = false)
        {
            // Starting a name again replaces its stopwatch: a start at 0 ms, another at 50 ms and
            // an end at 80 ms writes 30 ms.
            Started[name] = (Stopwatch.StartNew(), isUserAction);
        }

        public void WriteLogEnd(string name)
        {
            // TryRemove is atomic, so when two threads end the same name only one line is written.
            if (Started.TryRemove(name, out var started))
            {
                // For example, "Load (user): 120 ms" for a user action that ran 120 ms.
                Write($"{name}{(started.IsUserAction ? " (user)" : string.Empty)}: {started.Watch.ElapsedMilliseconds} ms");
            }
        }

        public void WriteLogCancel(string name)
        {
            Started.TryRemove(name, out _);
        }

        /// <summary>
        /// The name argument is ignored. All high renders share one key, so overlapping renders are
        /// timed from the latest start.
        /// </summary>
        public void WriteRenderHighLogStart(string name, bool isUserAction = false) => WriteLogStart(RenderHigh, isUserAction);

        public void WriteRenderHighLogEnd() => WriteLogEnd(RenderHigh);

        public void WriteRenderLowLogStart(string name, bool isUserAction = false) => WriteLogStart(RenderLow, isUserAction);

        public void WriteRenderLowLogEnd() => WriteLogEnd(RenderLow);

        public void WriteEffectLog(string effectName, string resourceName)
        {
            Write($"Effect {effectName}: {resourceName}");
        }

        public IDisposable WithMessage(string name)
        {
            WriteLogStart(name);
            return new EndOnDispose(() => WriteLogEnd(name));
        }

        private sealed class EndOnDispose : IDisposable
        {
            private Action _end;

            public EndOnDispose(Action end)
            {
                _end = end;
            }

            public void Dispose()
            {
                _end?.Invoke();
                // Cleared so that a second Dispose writes nothing.
                _end = null;
            }
        }
    }
}
