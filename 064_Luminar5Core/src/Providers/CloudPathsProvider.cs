/*
 * A DAM paths provider whose only change from its base is the default database extension,
 * ".luminarneo".
 */
using Luminar.DAM.Infrastructure.Common;

namespace Luminar5.Core.Providers
{
    public class CloudPathsProvider : DAMPathsProvider
    {
        public override string DefaultDbExtension { get { return ".luminarneo"; } }

        public CloudPathsProvider(string applicationName) : base(applicationName)
        {
        }
    }
}
