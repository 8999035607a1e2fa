using System.Collections.Generic;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Mediators;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Infrastructure.Enums;

namespace Luminar.DAM.Core.Mediators
{
    public class ImageModelEventsGroup
    {
        /// <summary>
        /// Carries the images whose attributes changed.
        /// </summary>
        public IEventMediatorEvent<IReadOnlyCollection<IDAMImageModel>> ImagesChanged { get; }

        /// <summary>
        /// Carries the images that came into the catalogue.
        /// </summary>
        public IEventMediatorEvent<IReadOnlyCollection<IDAMImageModel>> NewImagesAdded { get; }

        /// <summary>
        /// Carries an image edited for the first time.
        /// </summary>
        public IEventMediatorEvent<IDAMImageModel> ImageFirstlyChanged { get; }

        /// <summary>
        /// The metadata of the images was read from their files anew.
        /// </summary>
        public IEventMediatorEvent<IReadOnlyCollection<IDAMImageModel>> ExivDataUpdated { get; }

        /// <summary>
        /// Carries the flag an image was given.
        /// </summary>
        public IEventMediatorEvent<ImageFlagType> FlagUpdated { get; }

        public ImageModelEventsGroup()
        {
            // Created once in the constructor, so every subscriber shares one event.
            ImagesChanged = new EventMediatorEvent<IReadOnlyCollection<IDAMImageModel>>();
            NewImagesAdded = new EventMediatorEvent<IReadOnlyCollection<IDAMImageModel>>();
            ImageFirstlyChanged = new EventMediatorEvent<IDAMImageModel>();
            ExivDataUpdated = new EventMediatorEvent<IReadOnlyCollection<IDAMImageModel>>();
            FlagUpdated = new EventMediatorEvent<ImageFlagType>();
        }
    }
}
