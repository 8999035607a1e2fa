using Common.Core.Interfaces;
using MiplWrapper;

namespace Common.Core.DataModels.History
{
    /// <summary>
    /// One step of a document's history as read from the document: its id, name, the tool
    /// settings and crop it was made with, its orientation and the files it needs.
    /// </summary>
    public class HistoryStepInfo : IHistoryStepInfo
    {
        public string Guid { get; }

        public string Name { get; }

        public string Data { get; }

        public ResourcesInfo ResourcesInfo { get; }

        public string CropInfo { get; }

        public ImageOrientationEnum ImageOrientation { get; }

        public string Hash { get; }

        public bool IsFirstStep { get; }

        public HistoryStepInfo(string guid, string name, string data, ResourcesInfo resourcesInfo, string cropInfo,
            ImageOrientationEnum imageOrientation, string hash, bool isFirstStep)
        {
            Guid = guid;
            Name = name;
            Data = data;
            ResourcesInfo = resourcesInfo;
            CropInfo = cropInfo;
            ImageOrientation = imageOrientation;
            Hash = hash;
            IsFirstStep = isFirstStep;
        }
    }
}
