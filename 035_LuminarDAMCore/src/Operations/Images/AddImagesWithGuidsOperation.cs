/*
 * Adds many images, each under its own guid, with a single batch call. The value-tuple pairs are
 * copied into System.Tuple objects in the same order, because that is the list type
 * DBContext.AddImagesWithGuids accepts.
 */
using DBCoreWinWrapper;
using System;
using System.Collections.Generic;

namespace Luminar.DAM.Core.Operations.Images
{
    public class AddImagesWithGuidsOperation : DBOperation<List<IDBImageWrapper>>
    {
        private readonly List<(string guid, AddNewImageArgs args)> _imagesWithGuids;

        public AddImagesWithGuidsOperation(List<(string guid, AddNewImageArgs args)> imagesWithGuids)
        {
            _imagesWithGuids = imagesWithGuids;
        }

        /// <summary>
        /// The list passed to the constructor must not be null, or the foreach throws. An empty
        /// list produces an empty Tuple list, which is still passed on.
        /// </summary>
        public override List<IDBImageWrapper> Execute(DBContext manager)
        {
            var imagesWithGuids = new List<Tuple<string, AddNewImageArgs>>();
            foreach (var imageTuple in _imagesWithGuids)
            {
                imagesWithGuids.Add(Tuple.Create<string, AddNewImageArgs>(imageTuple.guid, imageTuple.args));
            }
            var images = manager.AddImagesWithGuids(imagesWithGuids);

            return images;
        }
    }
}
