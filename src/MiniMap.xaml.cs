/*
 * Draws a small map of the whiteboard in which the Dragger rectangle stands for the visible part
 * of the whiteboard's scroll viewer. Dragging the Dragger or clicking in MiniMapRectangle moves it
 * and scrolls the viewer in proportion through UpdateScrollViewer, while UpdateMiniMap places the
 * Dragger from the viewer's current offsets. SetupScrollViewer resolves the parent Grid, its
 * WhiteboardSurface, the canvasScroller and LayoutRoot into fields. MiniMapClick, DraggerDown,
 * ResetMapPosition and Resize call it first; UpdateMiniMap and the move and release handlers rely
 * on an earlier call.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Ink;

namespace ImageViewerControl
{
    public partial class MiniMap : UserControl
    {
        /// <summary>
        /// offsetX/offsetY hold the grab point inside the Dragger and are subtracted from the
        /// pointer so the Dragger does not jump.
        /// </summary>
        double offsetX, offsetY, dX, dY;
        Boolean dragging = false;
        ScrollViewer parentSurface;
        Canvas contentCanvas;
        WhiteboardSurface ws;
        Grid parentGrid;
        Rectangle senderObject;

        /// <summary>
        /// Last dragged Dragger position, recorded before any boundary check.
        /// </summary>
        public double xPosition { get; set; }

        public double yPosition { get; set; }

        public MiniMap()
        {
            InitializeComponent();
        }

        private void CanvasMouseMove(object sender, MouseEventArgs e)
        {
            
            if (dragging)
            {
                double xPosMiniMap = e.GetPosition(MiniMapRectangle).X;
                double yPosMiniMap = e.GetPosition(MiniMapRectangle).Y;

                // Each axis moves only if the Dragger stays inside the map, so at one edge it
                // still slides along the other axis; the width check allows one extra unit.
                if (xPosMiniMap - offsetX >= 0 && (xPosMiniMap - offsetX + senderObject.ActualWidth <= MiniMapRectangle.ActualWidth + 1))
                {
                    Canvas.SetLeft(senderObject, xPosMiniMap - offsetX);
                }
                if (yPosMiniMap - offsetY >= 0 && yPosMiniMap - offsetY + senderObject.ActualHeight <= MiniMapRectangle.ActualHeight)
                {
                    Canvas.SetTop(senderObject, yPosMiniMap - offsetY);
                }
                UpdateScrollViewer();
                this.xPosition = e.GetPosition(MiniMapRectangle).X - offsetX;
                this.yPosition = e.GetPosition(MiniMapRectangle).Y - offsetY;
            }
            
        }

        private void DraggerDown(object sender, MouseButtonEventArgs e)
        {
            SetupScrollViewer();
            dragging = true;
            // Capturing the mouse keeps move events arriving when the pointer leaves the Dragger.
            senderObject.CaptureMouse();
            offsetX = e.GetPosition(senderObject).X;
            offsetY = e.GetPosition(senderObject).Y;
            dX = e.GetPosition(MiniMapRectangle).X;
            dY = e.GetPosition(MiniMapRectangle).Y;
        }

        private void DraggerUp(object sender, MouseButtonEventArgs e)
        {
            // Ends the drag, so CanvasMouseMove stops moving the Dragger.
            dragging = false;
            if (senderObject.CaptureMouse())
                senderObject.ReleaseMouseCapture();
           
        }

        private void MiniMapClick(object sender, MouseButtonEventArgs e)
        {
            SetupScrollViewer();
            // Centres the Dragger on the click, then clamps it and scrolls; for example, a click
            // at x 100 with a 40-wide Dragger sets its left to 80.
            Canvas.SetLeft(Dragger, e.GetPosition(MiniMapRectangle).X - (Dragger.Width * 0.5));
            Canvas.SetTop(Dragger, e.GetPosition(MiniMapRectangle).Y - (Dragger.Height * 0.5));
            RespectBoundaries();
            UpdateScrollViewer();
        }

        public void ResetMapPosition()
        {
            SetupScrollViewer();
            Canvas.SetLeft(Dragger, 0);
            Canvas.SetTop(Dragger, 0);
            RespectBoundaries();
            UpdateScrollViewer();
        }

        private void RespectBoundaries()
        {
            // Both positions are read once before clamping, so every check compares against the
            // original values.
            double distFromLeft = Canvas.GetLeft(Dragger);
            double distFromTop = Canvas.GetTop(Dragger);

            if (distFromLeft + Dragger.ActualWidth > MiniMapRectangle.ActualWidth)
                Canvas.SetLeft(Dragger, MiniMapRectangle.ActualWidth - Dragger.ActualWidth);

            if (distFromLeft < 0)
                Canvas.SetLeft(Dragger, 0);

            if (distFromTop < 0)
                Canvas.SetTop(Dragger, 0);

            if (distFromTop + Dragger.ActualHeight > MiniMapRectangle.ActualHeight)
                Canvas.SetTop(Dragger, MiniMapRectangle.ActualHeight - Dragger.ActualHeight);
        }

        public void Resize(double w, double h)
        {
            SetupScrollViewer();
            // The map has a fixed 200 by 133 size, and the Dragger takes the viewer's share of
            // 3000 by 2000; for example, a viewer 1200 wide gives 200 / (3000 / 1200) = 80.
            MiniMapRectangle.Width = 200;
            MiniMapRectangle.Height = 133;
            Dragger.Width = MiniMapRectangle.Width / (3000 / parentSurface.ActualWidth);
            Dragger.Height = MiniMapRectangle.Height / (2000 / parentSurface.ActualHeight);
            RespectBoundaries();
        }

        private void SetupScrollViewer()
        {
            parentGrid = this.Parent as Grid;
            ws = parentGrid.Parent as WhiteboardSurface;
            senderObject = Dragger;
            parentSurface = ws.canvasScroller;
            contentCanvas = ws.LayoutRoot;
        }

        public void UpdateMiniMap()
        {
            // The scale is content size over map size: a 3000-wide canvas on a 200-wide map gives
            // 15, so a horizontal offset of 600 puts the Dragger at 40.
            double contentScaleX = contentCanvas.ActualWidth / MiniMapRectangle.ActualWidth;
            double contentScaleY = contentCanvas.ActualHeight / MiniMapRectangle.ActualHeight;
            Canvas.SetLeft(Dragger, parentSurface.HorizontalOffset / contentScaleX);
            Canvas.SetTop(Dragger, parentSurface.VerticalOffset / contentScaleY);
            RespectBoundaries();
        }

        private void UpdateScrollViewer()
        {
            // This is the inverse of UpdateMiniMap: the Dragger position is multiplied by the same
            // scale, so a left of 40 scrolls to 600.
            double contentScaleX = contentCanvas.ActualWidth / MiniMapRectangle.ActualWidth;
            double contentScaleY = contentCanvas.ActualHeight / MiniMapRectangle.ActualHeight;
            parentSurface.ScrollToHorizontalOffset(Canvas.GetLeft(Dragger) * contentScaleX);
            parentSurface.ScrollToVerticalOffset(Canvas.GetTop(Dragger) * contentScaleY);
        }
    }
}
