/*
 * Holds an image model, its common image info and a state hash together. All three are set once in
 * the constructor and are read-only.
 */
namespace Luminar.DAM.Core.DataModels;

using Common.ImageProcessing.Primitives;
using Luminar.DAM.Core.Models;

public class PreviewFromStateParameters
{
    public IDAMImageModel Model { get; }

    public ICommonImageInfo Image { get; }

    public string StateHash { get; }

    public PreviewFromStateParameters(IDAMImageModel model, ICommonImageInfo image, string stateHash)
    {
        Model = model;
        Image = image;
        StateHash = stateHash;
    }
}
