/*
 * Exposes a read-only highlight flag and an event raised without arguments.
 */
using System;

namespace Luminar.DAM.Infrastructure.ViewModels;

public interface IHighlightable
{
    bool IsHighlighted { get; }
    event Action? HighlightedChanged;
}
