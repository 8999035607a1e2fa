/*
 * Generative expand wrapper whose request also takes a concrete CropAdjustment rather than the
 * ICropAdjustment interface.
 */
using System;
using Common.ImageProcessing.Primitives;

namespace Common.ImageProcessing.Base;

public interface IGenExpandWrapper : IGenerativeProcessorWrapper, IDisposable
{
    void GenerateRequest(string prompt, CropAdjustment cropAdjustment, IntSize inferenceSize);
}
