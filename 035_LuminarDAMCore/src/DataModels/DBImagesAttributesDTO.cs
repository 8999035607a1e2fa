using System.Collections.Generic;
using DBCoreWinWrapper;

namespace Luminar.DAM.Core.DataModels
{
    /// <summary>
    /// The user attributes of a group of images, by image guid, as an undo step keeps them.
    /// </summary>
    public class DBImagesAttributesDTO
    {
        private readonly Dictionary<string, IDBUserImgAttribWrapper> _attributes = new Dictionary<string, IDBUserImgAttribWrapper>();

        /// <summary>
        /// Keeps a copy, so that later changes to the image's attributes do not reach it.
        /// </summary>
        public void AddUserAttribute(string imageGuid, IDBUserImgAttribWrapper attributes)
        {
            DBUserImgAttribWrapper source = (DBUserImgAttribWrapper)attributes;
            _attributes[imageGuid] = new DBUserImgAttribWrapper(DBCoreWrapper.Copy(source.Row), source.ImageId);
        }

        public IDBUserImgAttribWrapper GetUserAttribute(string imageGuid)
        {
            return _attributes.TryGetValue(imageGuid, out IDBUserImgAttribWrapper attributes) ? attributes : null;
        }
    }
}
