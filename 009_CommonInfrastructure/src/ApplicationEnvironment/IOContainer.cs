using Unity;

namespace Common.Infrastructure.ApplicationEnvironment
{
    /// <summary>
    /// The program's container, for classes that the container does not create.
    /// </summary>
    public static class IOContainer
    {
        public static IUnityContainer Instance { get; set; }

        /// <summary>
        /// Fills the dependencies of an object made outside the container.
        /// </summary>
        public static T WithDependencies<T>(T item)
        {
            return Instance.BuildUp(item);
        }
    }
}
