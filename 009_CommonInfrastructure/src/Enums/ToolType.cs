namespace Common.Infrastructure.Enums
{
    /// <summary>
    /// Which kind of locked paid tools an edit uses: none (Default), extensions, features or both (AllLocked).
    /// </summary>
    public enum ToolType
    {
        Default,
        Extensions,
        Features,
        AllLocked,
        None = Default,
        Extension = Extensions,
        Feature = Features,
    }
}
