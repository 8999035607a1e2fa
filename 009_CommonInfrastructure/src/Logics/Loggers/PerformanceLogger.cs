using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using Common.Infrastructure.Interfaces.Loggers;

namespace Common.Infrastructure.Logics.Loggers
{
    /// <summary>
    /// Writes to the log how long each named phase took, from its start to its end or cancel.
    /// </summary>
    public class PerformanceLogger : IPerformanceLogger
    {
        private const string RenderHigh = "RenderHigh";
        private const string RenderLow = "RenderLow";

        private readonly ConcurrentDictionary<string, (Stopwatch Watch, string Title)> _phases = new ConcurrentDictionary<string, (Stopwatch, string)>();

        public void WriteLogStart(string name, bool isUserAction = false)
        {
            Start(name, name, isUserAction);
        }

        public void WriteLogEnd(string name)
        {
            Stop(name, "done");
        }

        public void WriteLogCancel(string name)
        {
            Stop(name, "cancelled");
        }

        public void WriteRenderHighLogStart(string name, bool isUserAction = false)
        {
            Start(RenderHigh, name, isUserAction);
        }

        public void WriteRenderHighLogEnd()
        {
            Stop(RenderHigh, "done");
        }

        public void WriteRenderLowLogStart(string name, bool isUserAction = false)
        {
            Start(RenderLow, name, isUserAction);
        }

        public void WriteRenderLowLogEnd()
        {
            Stop(RenderLow, "done");
        }

        public void WriteEffectLog(string effectName, string resourceName)
        {
            Log.Info($"Performance: effect {effectName} uses {resourceName}");
        }

        public IDisposable WithMessage(string name)
        {
            WriteLogStart(name);
            return new Phase(() => WriteLogEnd(name));
        }

        private void Start(string key, string title, bool isUserAction)
        {
            _phases[key] = (Stopwatch.StartNew(), title);
            Log.Info($"Performance: {title} started{(isUserAction ? " by the user" : string.Empty)}");
        }

        /// <summary>
        /// An end with no start writes nothing.
        /// </summary>
        private void Stop(string key, string how)
        {
            if (_phases.TryRemove(key, out var phase))
            {
                Log.Info($"Performance: {phase.Title} {how} in {phase.Watch.ElapsedMilliseconds} ms");
            }
        }

        private sealed class Phase : IDisposable
        {
            private Action _end;

            public Phase(Action end)
            {
                _end = end;
            }

            public void Dispose()
            {
                _end?.Invoke();
                _end = null;
            }
        }
    }
}
