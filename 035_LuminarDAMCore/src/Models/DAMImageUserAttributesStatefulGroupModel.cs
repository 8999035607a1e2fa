/*
 * Applies a set of user attributes (color label, rating, flag and trash state) to a group of
 * images and returns a memento holding the values they had before. Images are gathered with
 * AddImage before SetStateAsync is called. SetStateAsync first snapshots each image's database
 * attributes into a new DTO keyed by the image Guid. It then applies the incoming values, writes
 * every image's attribute record to the database in one call, and publishes an images-changed
 * event and an images-trashed event.
 */
using System;
using System.Collections.Generic;
using Common.Core.Interfaces;
using System.Linq;
using System.Threading.Tasks;
using Common.Core.Models.State;
using Common.Infrastructure;
using Common.Infrastructure.DataModels;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Logics;
using Luminar.DAM.Core.DataModels;
using Luminar.DAM.Core.EventArgs;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Infrastructure.Enums;
using Unity;

namespace Luminar.DAM.Core.Models
{
    public class DAMImageUserAttributesStatefulGroupModel : IStatefullObject<DBImagesAttributesDTO>
    {
        private readonly IDBManager _dbManager;

        /// <summary>
        /// Filled only through AddImage and never cleared, so every later SetStateAsync call covers
        /// all images added so far.
        /// </summary>
        private readonly IList<IDAMImageModel> _damImages;

        public DAMImageUserAttributesStatefulGroupModel(IDBManager dbManager)
        {
            _dbManager = dbManager;
            _damImages = new List<IDAMImageModel>();
        }

        public void AddImage(IDAMImageModel image)
        {
            _damImages.Add(image);
        }

        /// <summary>
        /// Runs synchronously and returns an already completed task.
        /// </summary>
        public Task<IMemento<DBImagesAttributesDTO>> SetStateAsync(IMemento<DBImagesAttributesDTO> imagesAttributes)
        {
            // The snapshot must be taken before any setter below runs, otherwise the returned
            // memento would hold the new values instead of the old ones.
            DBImagesAttributesDTO state = new DBImagesAttributesDTO();

            foreach (var image in _damImages)
            {
                var userAttributes = image.DBImage.UserAttributes;
                state.AddUserAttribute(image.Guid, userAttributes);
            }

            Memento<DBImagesAttributesDTO> oldMemento = new Memento<DBImagesAttributesDTO>(state);


            List<DBCoreWinWrapper.IDBUserImgAttribWrapper> dbAttributes = new List<DBCoreWinWrapper.IDBUserImgAttribWrapper>();
            DBImagesAttributesDTO dto = imagesAttributes.GetData();

            List<IDAMImageModel> changedTrashedImages = new List<IDAMImageModel>();

            foreach (var image in _damImages)
            {
                var userAttributes = dto.GetUserAttribute(image.Guid);
                var dbAttribute = image.DBImage.UserAttributes;

                // Color, rating and marker change through the image model's setters, and only when
                // they differ from the stored value.
                if (dbAttribute.Color != userAttributes.Color)
                {
                    image.SetColorType((ImageColorType)userAttributes.Color);
                }

                if (dbAttribute.Rating != userAttributes.Rating)
                {
                    image.SetRating(userAttributes.Rating);
                }

                if (dbAttribute.Marker != userAttributes.Marker)
                {
                    image.SetImageFlag((ImageFlagType)userAttributes.Marker);
                }

                // Trash is written straight onto the database attribute record rather than through
                // a setter, and the image is remembered for the trashed event.
                if (dbAttribute.Trash != userAttributes.Trash)
                {
                    changedTrashedImages.Add(image);
                    dbAttribute.Trash = userAttributes.Trash;
                }

                // Every image's record is added whether or not it changed, so the database update
                // covers the whole group.
                dbAttributes.Add(dbAttribute);
            }

            _dbManager.UpdateImagesAttributes(dbAttributes);
            var events = ApplicationEnvironment.IOContainer.Instance.Resolve<IEventMediatorContainer>()
                .GetEvents<ImageModelEventsGroup>();
            // Receives all images in the group, not only the changed ones.
            events.ImagesChanged.Push(_damImages.ToList());

            // The list holds only images whose trash flag changed. It can be empty, and the event
            // is still published.
            ImagesTrashedArgs imagesTrashedArgs = new ImagesTrashedArgs(changedTrashedImages, true);
            Common.Infrastructure.Logics.EventContainer.EventInstance.EventAggregator.GetEvent<DAMEvents.ImagesTrashedChanged>().Publish(imagesTrashedArgs);
            return Task.FromResult((IMemento<DBImagesAttributesDTO>)oldMemento);
        }
    }
}
