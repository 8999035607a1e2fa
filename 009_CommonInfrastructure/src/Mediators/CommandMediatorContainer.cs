using Common.Infrastructure.ApplicationEnvironment;
using Unity;

namespace Common.Infrastructure.Mediators
{
    /// <summary>
    /// Hands out the program's command mediator containers, which the container holds.
    /// </summary>
    public class CommandMediatorContainer
    {
        private CommandMediatorContainer()
        {
        }

        public static CommandMediatorContainer Instance { get; } = new CommandMediatorContainer();

        public T GetMediator<T>()
        {
            return IOContainer.Instance.Resolve<T>();
        }
    }
}
