/*
 * Carries one gallery update for GalleryRenderQueue: a render type, the generation it was stamped
 * with, and the event args that match that type. Each factory method sets exactly one args
 * property, and the other three stay null.
 */
using System;
using System.Collections.Generic;
using Luminar.DAM.Core.EventArgs;
using Luminar.DAM.Gallery.Enums;
using Luminar.UI.Enums;

namespace Luminar.UI.Models;

internal sealed class GalleryRenderOperation
{
    public GalleryRenderType Type { get; }
    public GalleryImagesUpdatedArgs UpdatedArgs { get; set; }
    public GalleryImagesAddedArgs AddedArgs { get; set; }
    public GalleryImagesAddedToEndArgs AddedToEndArgs { get; set; }
    public GalleryImagesRemovedArgs RemovedArgs { get; set; }
    /// <summary>
    /// The queue compares this value with its current generation. On a mismatch the operation
    /// counts as stale, and stale operations other than removes are dropped.
    /// </summary>
    public int Generation { get; }

    private GalleryRenderOperation(GalleryRenderType type, int generation)
    {
        Type = type;
        Generation = generation;
    }

    public static GalleryRenderOperation ForReplace(GalleryImagesUpdatedArgs args, int gen) =>
        new GalleryRenderOperation(GalleryRenderType.Replace, gen) { UpdatedArgs = args };

    public static GalleryRenderOperation ForAdd(GalleryImagesAddedArgs args, int gen) =>
        new GalleryRenderOperation(GalleryRenderType.Add, gen) { AddedArgs = args };

    public static GalleryRenderOperation ForAddToEnd(GalleryImagesAddedToEndArgs args, int gen) =>
        new GalleryRenderOperation(GalleryRenderType.AddToEnd, gen) { AddedToEndArgs = args };

    public static GalleryRenderOperation ForRemove(GalleryImagesRemovedArgs args, int gen) =>
        new GalleryRenderOperation(GalleryRenderType.Remove, gen) { RemovedArgs = args };
}
