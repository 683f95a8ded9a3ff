// Stand-in for GongSolutions.Wpf.DragDrop's insertion adorner: a line drawn where the dragged item
// would be inserted.
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>
    /// Draws a line between two points over the drop target.
    /// </summary>
    internal class DropTargetInsertionAdorner : Adorner
    {
        private static readonly Pen LinePen = new Pen(Brushes.Gray, 2);
        private Point start;
        private Point end;

        public DropTargetInsertionAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            IsHitTestVisible = false;
        }

        /// <summary>
        /// Moves the line and redraws it.
        /// </summary>
        public void SetLine(Point start, Point end)
        {
            this.start = start;
            this.end = end;
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawLine(LinePen, start, end);
        }
    }
}
