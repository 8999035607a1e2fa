/*
 * Makes a UI element refuse drag-and-drop. The tunneling preview handlers mark every drag event on
 * it as handled. Enter and over also report no allowed effect, so the cursor shows a no-drop sign
 * and no drop reaches the element or its children.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;

namespace LuminarNeo.Behaviors;

public class BlockDragDropBehavior : Behavior<UIElement>
{
    protected override void OnAttached()
    {
        base.OnAttached();

        // AllowDrop must be true for the element to raise drag events at all; without it these
        // handlers never run.
        AssociatedObject.AllowDrop = true;
        AssociatedObject.PreviewDragOver += OnPreviewDragOver;
        AssociatedObject.PreviewDrop += OnPreviewDrop;
        AssociatedObject.PreviewDragEnter += OnPreviewDragEnter;
        AssociatedObject.PreviewDragLeave += OnPreviewDragLeave;
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();

        AssociatedObject.PreviewDragOver -= OnPreviewDragOver;
        AssociatedObject.PreviewDrop -= OnPreviewDrop;
        AssociatedObject.PreviewDragEnter -= OnPreviewDragEnter;
        AssociatedObject.PreviewDragLeave -= OnPreviewDragLeave;
    }

    private void OnPreviewDragOver(object sender, DragEventArgs e)
    {
        e.Effects = DragDropEffects.None;
        e.Handled = true;
    }

    private void OnPreviewDrop(object sender, DragEventArgs e)
    {
        // Marking the preview Drop handled stops it from tunneling on to child elements.
        e.Handled = true;
    }

    private void OnPreviewDragEnter(object sender, DragEventArgs e)
    {
        e.Effects = DragDropEffects.None;
        e.Handled = true;
    }

    private void OnPreviewDragLeave(object sender, DragEventArgs e)
    {
        e.Handled = true;
    }
}
