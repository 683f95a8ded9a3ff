// Stand-in for GongSolutions.Wpf.DragDrop's DragDrop class: the attached properties IsDragSource,
// IsDropTarget and DropHandler that the page editor's list sets, doing plain WPF drag and drop.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>
    /// Lets the items of an ItemsControl be dragged (IsDragSource) and dropped between its items
    /// (IsDropTarget); the DropHandler decides what a drop does.
    /// </summary>
    public static class DragDrop
    {
        // Format under which the dragged item travels in the data object.
        private const string DataFormat = "GongSolutions.Wpf.DragDrop";

        private static object dragItem;
        private static Point dragStart;
        private static DropTargetInsertionAdorner adorner;

        #region Attached properties

        public static readonly DependencyProperty IsDragSourceProperty =
            DependencyProperty.RegisterAttached("IsDragSource", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, OnIsDragSourceChanged));

        public static readonly DependencyProperty IsDropTargetProperty =
            DependencyProperty.RegisterAttached("IsDropTarget", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, OnIsDropTargetChanged));

        public static readonly DependencyProperty DropHandlerProperty =
            DependencyProperty.RegisterAttached("DropHandler", typeof(IDropTarget), typeof(DragDrop), new PropertyMetadata(null));

        public static bool GetIsDragSource(UIElement element)
        {
            return (bool)element.GetValue(IsDragSourceProperty);
        }

        public static void SetIsDragSource(UIElement element, bool value)
        {
            element.SetValue(IsDragSourceProperty, value);
        }

        public static bool GetIsDropTarget(UIElement element)
        {
            return (bool)element.GetValue(IsDropTargetProperty);
        }

        public static void SetIsDropTarget(UIElement element, bool value)
        {
            element.SetValue(IsDropTargetProperty, value);
        }

        public static IDropTarget GetDropHandler(UIElement element)
        {
            return (IDropTarget)element.GetValue(DropHandlerProperty);
        }

        public static void SetDropHandler(UIElement element, IDropTarget value)
        {
            element.SetValue(DropHandlerProperty, value);
        }

        private static void OnIsDragSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var itemsControl = (ItemsControl)d;
            itemsControl.PreviewMouseLeftButtonDown -= DragSource_PreviewMouseLeftButtonDown;
            itemsControl.PreviewMouseMove -= DragSource_PreviewMouseMove;
            if ((bool)e.NewValue)
            {
                itemsControl.PreviewMouseLeftButtonDown += DragSource_PreviewMouseLeftButtonDown;
                itemsControl.PreviewMouseMove += DragSource_PreviewMouseMove;
            }
        }

        private static void OnIsDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var itemsControl = (ItemsControl)d;
            itemsControl.AllowDrop = (bool)e.NewValue;
            itemsControl.RemoveHandler(UIElement.DragOverEvent, new DragEventHandler(DropTarget_DragOver));
            itemsControl.RemoveHandler(UIElement.DropEvent, new DragEventHandler(DropTarget_Drop));
            itemsControl.DragLeave -= DropTarget_DragLeave;
            if ((bool)e.NewValue)
            {
                // Also when handled: a text box inside an item would otherwise refuse the drag.
                itemsControl.AddHandler(UIElement.DragOverEvent, new DragEventHandler(DropTarget_DragOver), true);
                itemsControl.AddHandler(UIElement.DropEvent, new DragEventHandler(DropTarget_Drop), true);
                itemsControl.DragLeave += DropTarget_DragLeave;
            }
        }

        #endregion

        #region Drag source

        /// <summary>
        /// Remembers the item pressed, unless the press is in a text box (text selection).
        /// </summary>
        private static void DragSource_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var itemsControl = (ItemsControl)sender;
            dragItem = null;
            DependencyObject container = FindContainer(itemsControl, e.OriginalSource, true);
            if (container != null)
            {
                dragItem = itemsControl.ItemContainerGenerator.ItemFromContainer(container);
                dragStart = e.GetPosition(itemsControl);
            }
        }

        /// <summary>
        /// Starts the drag once the mouse has moved far enough with the button down.
        /// </summary>
        private static void DragSource_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (dragItem == null || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            var itemsControl = (ItemsControl)sender;
            Vector moved = e.GetPosition(itemsControl) - dragStart;
            if (Math.Abs(moved.X) > SystemParameters.MinimumHorizontalDragDistance ||
                Math.Abs(moved.Y) > SystemParameters.MinimumVerticalDragDistance)
            {
                object item = dragItem;
                dragItem = null;
                System.Windows.DragDrop.DoDragDrop(itemsControl, new DataObject(DataFormat, item), DragDropEffects.Move | DragDropEffects.Copy);
            }
        }

        #endregion

        #region Drop target

        private static void DropTarget_DragOver(object sender, DragEventArgs e)
        {
            var itemsControl = (ItemsControl)sender;
            DropInfo dropInfo = CreateDropInfo(itemsControl, e);
            GetDropHandler(itemsControl)?.DragOver(dropInfo);
            e.Effects = dropInfo.Effects;

            if (dropInfo.Effects != DragDropEffects.None && dropInfo.DropTargetAdorner == DropTargetAdorners.Insert)
            {
                ShowInsertionLine(itemsControl, dropInfo.InsertIndex);
            }
            else
            {
                RemoveAdorner();
            }
            e.Handled = true;
        }

        private static void DropTarget_Drop(object sender, DragEventArgs e)
        {
            var itemsControl = (ItemsControl)sender;
            RemoveAdorner();
            GetDropHandler(itemsControl)?.Drop(CreateDropInfo(itemsControl, e));
            e.Handled = true;
        }

        private static void DropTarget_DragLeave(object sender, DragEventArgs e)
        {
            // DragLeave also bubbles up from the items; only leaving the control itself counts.
            var itemsControl = (ItemsControl)sender;
            if (!new Rect(itemsControl.RenderSize).Contains(e.GetPosition(itemsControl)))
            {
                RemoveAdorner();
            }
        }

        /// <summary>
        /// The insert index is the index of the item under the mouse, plus one when the mouse is on
        /// its second half; over no item it is the item count.
        /// </summary>
        private static DropInfo CreateDropInfo(ItemsControl itemsControl, DragEventArgs e)
        {
            int insertIndex = itemsControl.Items.Count;
            var container = FindContainer(itemsControl, e.OriginalSource, false) as FrameworkElement;
            if (container != null)
            {
                insertIndex = itemsControl.ItemContainerGenerator.IndexFromContainer(container);
                Point position = e.GetPosition(container);
                bool secondHalf = FlowsVertically(container)
                    ? position.Y > container.ActualHeight / 2
                    : position.X > container.ActualWidth / 2;
                if (secondHalf)
                {
                    insertIndex++;
                }
            }

            return new DropInfo
            {
                Data = e.Data.GetDataPresent(DataFormat) ? e.Data.GetData(DataFormat) : null,
                TargetCollection = itemsControl.ItemsSource,
                InsertIndex = insertIndex,
                Effects = DragDropEffects.None
            };
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Walks up from the element under the mouse to the item container holding it; null over
        /// empty space (or, when asked, inside a text box).
        /// </summary>
        private static DependencyObject FindContainer(ItemsControl itemsControl, object source, bool stopAtTextBox)
        {
            var current = source as DependencyObject;
            while (current != null && current != itemsControl)
            {
                if (stopAtTextBox && current is TextBoxBase)
                {
                    return null;
                }
                if (itemsControl.ItemContainerGenerator.IndexFromContainer(current) >= 0)
                {
                    return current;
                }
                current = current is Visual ? VisualTreeHelper.GetParent(current) : LogicalTreeHelper.GetParent(current);
            }
            return null;
        }

        /// <summary>
        /// Whether the items' panel lays them out top to bottom (otherwise left to right).
        /// </summary>
        private static bool FlowsVertically(DependencyObject container)
        {
            DependencyObject panel = VisualTreeHelper.GetParent(container);
            if (panel is StackPanel stackPanel)
            {
                return stackPanel.Orientation == Orientation.Vertical;
            }
            if (panel is VirtualizingStackPanel virtualizingPanel)
            {
                return virtualizingPanel.Orientation == Orientation.Vertical;
            }
            if (panel is WrapPanel wrapPanel)
            {
                return wrapPanel.Orientation == Orientation.Vertical;
            }
            return true;
        }

        /// <summary>
        /// Draws a line at the leading edge of the item at insertIndex, or at the trailing edge of
        /// the last item when inserting at the end.
        /// </summary>
        private static void ShowInsertionLine(ItemsControl itemsControl, int insertIndex)
        {
            int count = itemsControl.Items.Count;
            bool atEnd = insertIndex >= count;
            var container = count == 0 ? null : itemsControl.ItemContainerGenerator.ContainerFromIndex(atEnd ? count - 1 : insertIndex) as FrameworkElement;
            if (container == null)
            {
                RemoveAdorner();
                return;
            }

            if (adorner == null || adorner.AdornedElement != itemsControl)
            {
                RemoveAdorner();
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(itemsControl);
                if (layer == null)
                {
                    return;
                }
                adorner = new DropTargetInsertionAdorner(itemsControl);
                layer.Add(adorner);
            }

            Rect bounds = container.TransformToAncestor(itemsControl).TransformBounds(new Rect(container.RenderSize));
            if (FlowsVertically(container))
            {
                double y = atEnd ? bounds.Bottom : bounds.Top;
                adorner.SetLine(new Point(bounds.Left, y), new Point(bounds.Right, y));
            }
            else
            {
                double x = atEnd ? bounds.Right : bounds.Left;
                adorner.SetLine(new Point(x, bounds.Top), new Point(x, bounds.Bottom));
            }
        }

        private static void RemoveAdorner()
        {
            if (adorner != null)
            {
                AdornerLayer.GetAdornerLayer(adorner.AdornedElement)?.Remove(adorner);
                adorner = null;
            }
        }

        #endregion
    }
}
