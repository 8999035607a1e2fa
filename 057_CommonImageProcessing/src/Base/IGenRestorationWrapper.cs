/*
 * Builds a RestorationRequest, then applies a response image by path; the result may be null.
 */
using System;
using Common.ImageProcessing.Primitives;

namespace Common.ImageProcessing.Base;

public interface IGenRestorationWrapper : IDisposable
{
    RestorationRequest GenerateRequest();

    IExportImageInfo? ApplyResponse(string imagePath);

}
