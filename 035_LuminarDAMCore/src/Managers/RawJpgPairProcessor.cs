/*
 * Pairs a RAW file with its non-RAW twin from the same shot, keying each image by its folder plus
 * its file name without extension, compared ignoring case. TryPair registers an image under its
 * key and binds it to the first unbound image there of the other kind, setting both images' type
 * and pointing them back at this processor; TryUnpair and Clear undo that. All state lives in one
 * dictionary guarded by a lock held through each public method.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Files.Helpers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Infrastructure.Enums;

namespace Luminar.DAM.Core.Managers
{
    /// <summary>
    /// Binds the RAW and the JPG of one shot: two images of one folder whose files have the same
    /// name, one a RAW file, the other not.
    /// </summary>
    public class RawJpgPairProcessor : IRawJpgPairProcessor
    {
        /// <summary>
        /// Images stay listed, paired or not, until Forget or Clear removes them; for example,
        /// IMG_1.x and img_1.y in one folder share one list because the keys compare ignoring case.
        /// </summary>
        private readonly Dictionary<string, List<IDAMImageModel>> _imagesByShot = new Dictionary<string, List<IDAMImageModel>>(StringComparer.OrdinalIgnoreCase);

        public bool TryPair(IDAMImageModel imageModel)
        {
            lock (_imagesByShot)
            {
                string shot = GetShot(imageModel);
                if (!_imagesByShot.TryGetValue(shot, out List<IDAMImageModel> images))
                {
                    _imagesByShot[shot] = images = new List<IDAMImageModel>();
                }
                // Registering the same image twice does not duplicate its entry.
                if (!images.Contains(imageModel))
                {
                    images.Add(imageModel);
                }
                // The twin must be unbound and of the other kind, so two RAW files of one name
                // never pair; an image that is already bound stays listed but returns false.
                IDAMImageModel twin = images.FirstOrDefault(x => x != imageModel && x.RawJpgType == RawJpgType.NotBound && IsRaw(x) != IsRaw(imageModel));
                if (twin == null || imageModel.RawJpgType != RawJpgType.NotBound)
                {
                    return false;
                }
                Bind(imageModel);
                Bind(twin);
                return true;
            }
        }

        public bool TryUnpair(IDAMImageModel imageModel)
        {
            lock (_imagesByShot)
            {
                IDAMImageModel twin = GetTwin(imageModel);
                // The image leaves its list whether or not it had a twin; the twin stays listed
                // and, once unbound, can pair again.
                Forget(imageModel);
                if (twin == null)
                {
                    return false;
                }
                Unbind(imageModel);
                Unbind(twin);
                return true;
            }
        }

        public void Forget(IDAMImageModel imageModel)
        {
            lock (_imagesByShot)
            {
                if (_imagesByShot.TryGetValue(GetShot(imageModel), out List<IDAMImageModel> images))
                {
                    images.Remove(imageModel);
                }
            }
        }

        public void Clear()
        {
            lock (_imagesByShot)
            {
                // Only images bound to this processor are unbound; listed images bound elsewhere
                // keep their state, though the lists are emptied.
                _imagesByShot.Values.SelectMany(x => x).Where(x => ReferenceEquals(x.RawJpgPairProcessor, this)).ToList().ForEach(Unbind);
                _imagesByShot.Clear();
            }
        }

        /// <summary>
        /// The other image of the image's pair; null when it has none.
        /// </summary>
        public IDAMImageModel GetTwin(IDAMImageModel imageModel)
        {
            lock (_imagesByShot)
            {
                // Only a bound image of the other type in the same list counts, so an unbound
                // image has no twin even when a match is listed.
                return imageModel.RawJpgType == RawJpgType.NotBound || !_imagesByShot.TryGetValue(GetShot(imageModel), out List<IDAMImageModel> images)
                    ? null
                    : images.FirstOrDefault(x => x != imageModel && x.RawJpgType != RawJpgType.NotBound && x.RawJpgType != imageModel.RawJpgType);
            }
        }

        private void Bind(IDAMImageModel image)
        {
            image.SetRawJpgType(IsRaw(image) ? RawJpgType.Raw : RawJpgType.Jpg);
            image.RawJpgPairProcessor = this;
        }

        private static void Unbind(IDAMImageModel image)
        {
            image.SetRawJpgType(RawJpgType.NotBound);
            image.RawJpgPairProcessor = null;
        }

        private static bool IsRaw(IDAMImageModel image)
        {
            return ImageFileTypes.IsRawExtension(Path.GetExtension(image.GetFileName()));
        }

        private static string GetShot(IDAMImageModel image)
        {
            // A path with no folder part gives an empty folder, so such images are keyed by file
            // name alone.
            return Path.Combine(Path.GetDirectoryName(image.GetImagePath()) ?? string.Empty, Path.GetFileNameWithoutExtension(image.GetFileName()));
        }
    }
}
