// Stand-in for the cloud service client (Common.Web.Cloud), whose server is not to be had here:
// it puts the catalogue's records into the stand-in's requests, field for field.
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Infrastructure.Interfaces;
using Common.Web.Cloud.DataModels;
using DBCoreWinWrapper;
using Luminar.DAM.Infrastructure.Interfaces;

namespace Common.Web.Cloud.Services
{
    /// <summary>
    /// Makes the cloud service's requests from the catalogue's records.
    /// </summary>
    public class CloudModelMapper
    {
        private readonly IApplicationInfo _applicationInfo;

        public CloudModelMapper(IApplicationInfo applicationInfo)
        {
            _applicationInfo = applicationInfo;
        }

        public ImageRequestWrapper CreateImageRequest(IDBImageWrapper image, string stateId, string smallPreview, string largePreview, string editSmallPreview, string editLargePreview)
        {
            return new ImageRequestWrapper { ImageData = { ExtId = image.Guid, FileName = image.FileName, StateId = stateId } };
        }

        public Task<StateRequestWrapper> CreateStateRequest(IDBImageStateWrapper state, List<string> stateResources, IDAMCatalogPathsProvider catalogPathsProvider)
        {
            return Task.FromResult(new StateRequestWrapper { StateData = { ExtId = state.Guid, Version = state.StateVersion, ResourceIds = stateResources } });
        }

        public ResourceRequestWrapper CreateResourceRequest(string resource)
        {
            return new ResourceRequestWrapper { ResourceData = { FileName = resource } };
        }
    }
}
