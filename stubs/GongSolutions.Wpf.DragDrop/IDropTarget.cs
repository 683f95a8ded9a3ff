// Stand-in for GongSolutions.Wpf.DragDrop's IDropTarget, IDropInfo and DropTargetAdorners (used by
// EditorViewModel, which handles the page list's drops).
using System;
using System.Collections;
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("urn:gong-wpf-dragdrop", "GongSolutions.Wpf.DragDrop")]

namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>
    /// Handles drags over and drops on an ItemsControl marked with DragDrop.IsDropTarget.
    /// </summary>
    public interface IDropTarget
    {
        void DragOver(IDropInfo dropInfo);

        void Drop(IDropInfo dropInfo);
    }

    /// <summary>
    /// What is dragged, where it would land, and the handler's answer.
    /// </summary>
    public interface IDropInfo
    {
        /// <summary>
        /// The dragged item.
        /// </summary>
        object Data { get; }

        /// <summary>
        /// The ItemsSource of the ItemsControl under the mouse.
        /// </summary>
        IEnumerable TargetCollection { get; }

        /// <summary>
        /// Where the item would be inserted, counted before the dragged item is taken out.
        /// </summary>
        int InsertIndex { get; }

        /// <summary>
        /// The adorner to show; DropTargetAdorners.Insert shows a line at InsertIndex.
        /// </summary>
        Type DropTargetAdorner { get; set; }

        /// <summary>
        /// The effect the handler allows; None refuses the drop.
        /// </summary>
        DragDropEffects Effects { get; set; }
    }

    /// <summary>
    /// The adorners a handler can ask for.
    /// </summary>
    public static class DropTargetAdorners
    {
        public static Type Insert
        {
            get { return typeof(DropTargetInsertionAdorner); }
        }
    }

    internal class DropInfo : IDropInfo
    {
        public object Data { get; set; }

        public IEnumerable TargetCollection { get; set; }

        public int InsertIndex { get; set; }

        public Type DropTargetAdorner { get; set; }

        public DragDropEffects Effects { get; set; }
    }
}
