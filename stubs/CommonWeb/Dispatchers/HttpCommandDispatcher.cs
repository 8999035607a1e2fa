// Stand-in for the sign-in's local HTTP command dispatcher (Common.Web.Dispatchers.HttpCommandDispatcher),
// which waits for the account web site to send a signed-in user's token. That site is not to be had
// here, so no command ever arrives: a wait ends, unsuccessful, when listening stops.
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Web.Commands;

namespace Common.Web.Dispatchers
{
    public class HttpCommandDispatcher
    {
        private readonly List<HttpLoginCommand> _commands = new List<HttpLoginCommand>();
        private TaskCompletionSource<bool> _waiting;

        public void AddCommand(HttpLoginCommand command) => _commands.Add(command);

        public Task<bool> WaitForCommand()
        {
            _waiting ??= new TaskCompletionSource<bool>();
            return _waiting.Task;
        }

        public void StopListening()
        {
            _waiting?.TrySetResult(false);
            _waiting = null;
        }
    }
}
