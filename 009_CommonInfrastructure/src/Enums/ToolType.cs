namespace Common.Infrastructure.Enums
{
    /// <summary>
    /// Which kind of locked paid tools an edit uses: none (Default), extensions or features.
    /// </summary>
    public enum ToolType
    {
        Default,
        Extensions,
        Features,
    }
}
