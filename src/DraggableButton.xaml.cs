/*
 * Shows an image thumbnail on a canvas that the user can drag, click to enlarge, or drop onto the
 * window's list box. Setting ImageContent loads a 200-pixel-wide bitmap into InkDisplay through an
 * asynchronous delegate and the dispatcher. It then adds any ink strokes DataStore holds for the
 * path, makes the control visible and plays its ZoomImage storyboard. The mouse down, move and up
 * handlers share the dragging, imageMoved and IsOverListBox flags. Moving repositions the button,
 * auto-scrolls the parent ScrollViewer and shows a shadow near the list box; releasing opens an
 * ExpandedImage overlay, clamps the button inside the canvas, or hands it to the whiteboard's
 * RemoveImage.
 */
using System;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Ink;
using System.Windows.Threading;

namespace ImageViewerControl
{
    public partial class DraggableButton : UserControl
    {
        /// <summary>
        /// Changing this value calls HandleImageContentChange, which starts loading the bitmap for
        /// the new path.
        /// </summary>
        public static readonly DependencyProperty ImageContentProperty = DependencyProperty.Register("Image Content", typeof(String), typeof(DraggableButton), new FrameworkPropertyMetadata(new PropertyChangedCallback(HandleImageContentChange)));

        /// <summary>
        /// Set on mouse down; ButtonMove drags only while this is true.
        /// </summary>
        Boolean dragging = false;
        /// <summary>
        /// True once the pointer has moved at least one unit from where it was pressed; while
        /// false, MouseUpButton treats the gesture as a click.
        /// </summary>
        Boolean imageMoved = false;
        /// <summary>
        /// Set by ButtonMove while the pointer is within 200 units of the window's left edge and
        /// the list box is open; read on mouse up to drop the image there.
        /// </summary>
        Boolean IsOverListBox = false;
        /// <summary>
        /// Shared by all instances: it counts constructed buttons and also supplies the next
        /// Z-index on each press, so each press gives a higher index than any earlier one and the
        /// last pressed button is drawn on top.
        /// </summary>
        public static int totalChildrenCount;

        /// <summary>
        /// offsetX/offsetY hold the grab point inside the button; positionX/positionY back
        /// xPosition and yPosition, the button's canvas coordinates.
        /// </summary>
        double offsetX, offsetY, positionX, positionY;
        Point initialPos, finalPos;
        string imagePath;

        bool isInListBox;
        Button senderObject = new Button();
        /// <summary>
        /// One overlay per button, reused each time the image is enlarged.
        /// </summary>
        ExpandedImage expandedImage = new ExpandedImage();

        public DraggableButton()
        {
            InitializeComponent();
            // Starts collapsed; GenerateBitmapImage makes it visible once the image has loaded.
            SetupButton();
            totalChildrenCount++;
        }

        private void SetupButton()
        {
            this.Visibility = Visibility.Collapsed;
        }

        private void MouseDownButton(object sender, MouseButtonEventArgs e)
        {
            dragging = true;
            senderObject = sender as Button;
            // Start point that ButtonMove compares against to tell a click from a drag.
            initialPos = Mouse.GetPosition(ParentCanvas);
            // Keeping the grab offset lets the button follow the pointer without its top-left
            // corner jumping to it.
            offsetX = e.GetPosition(senderObject).X;
            offsetY = e.GetPosition(senderObject).Y;
            Panel.SetZIndex(this, totalChildrenCount++);
        }

        private void ButtonMove(object sender, MouseEventArgs e)
        {
            
            // Moves are ignored while the button sits in the list box.
            if (dragging && !IsInListBox)
            {
                Canvas parentCanvas = this.Parent as Canvas;
                ScrollViewer parentScrollViewer = parentCanvas.Parent as ScrollViewer;
                double xPos = e.GetPosition(ParentCanvas).X;
                double yPos = e.GetPosition(ParentCanvas).Y;
                // Example: a pointer at (350, 220) with a grab offset of (20, 10) places the
                // button and its grid at (330, 210).
                Canvas.SetLeft(senderObject, (xPos - offsetX));
                Canvas.SetTop(senderObject, (yPos - offsetY));
                Canvas.SetLeft(ButtonGrid, (xPos - offsetX));
                Canvas.SetTop(ButtonGrid, (yPos - offsetY));
                xPosition = (xPos - offsetX);
                yPosition = (yPos - offsetY);

                Window1 parentWindow = Window.GetWindow(this) as Window1;
                double xposToWindow = e.GetPosition(parentWindow).X;
                double yposToWindow = e.GetPosition(parentWindow).Y;

                
                //detect distance moved
                finalPos = Mouse.GetPosition(ParentCanvas);
                // Less than one unit of travel on both axes still counts as a click.
                if ((Math.Abs(finalPos.X - initialPos.X) < 1) && (Math.Abs(finalPos.Y - initialPos.Y) < 1))
                    imageMoved = false;
                else
                    imageMoved = true;

                //scrolling
                if (xposToWindow > parentWindow.ActualWidth - 100)
                    parentScrollViewer.ScrollToHorizontalOffset(parentScrollViewer.HorizontalOffset + 10);
                else
                {
                    // Within 100 units of either side edge the view scrolls 10 units per move
                    // event toward that edge. Near the left edge it also opens a collapsed list
                    // box if the pointer is within 100 units of the window's vertical middle, for
                    // example between 200 and 400 in a window 600 high.
                    if (xposToWindow < 100)
                    {
                        if (parentWindow.IsListBoxExpanded == false && yposToWindow > 0.5 * parentWindow.ActualHeight - 100 && yposToWindow < 0.5 * parentWindow.ActualHeight + 100)
                        {
                            parentWindow.ShowListBox(true);
                        }
                        parentScrollViewer.ScrollToHorizontalOffset(parentScrollViewer.HorizontalOffset - 10);
                    }
                }

                // The same 100-unit margins scroll the view vertically by 10 units per move event.
                if (yposToWindow > parentWindow.ActualHeight - 100)
                    parentScrollViewer.ScrollToVerticalOffset(parentScrollViewer.VerticalOffset + 10);
                else
                {
                    if (yposToWindow < 100)
                        parentScrollViewer.ScrollToVerticalOffset(parentScrollViewer.VerticalOffset - 10);
                }

                //if it's in the list box, put a shadow of the image there and let the user decide whether to put it in or not
                if (xposToWindow < 200 && parentWindow.IsListBoxExpanded)
                {
                    // Subtracting the scroll offsets turns the button's canvas position into a
                    // position in the visible area, where the shadow is drawn.
                    Canvas.SetLeft(parentWindow.Shadow, xPos - offsetX - parentScrollViewer.HorizontalOffset);
                    Canvas.SetTop(parentWindow.Shadow, yPos - offsetY - parentScrollViewer.VerticalOffset);
                    parentWindow.Shadow.Visibility = Visibility.Visible;
                    IsOverListBox = true;
                }
                else
                {
                    parentWindow.Shadow.Visibility = Visibility.Hidden;
                    IsOverListBox = false;
                }
            }
        }

        private void MouseUpButton(object sender, MouseButtonEventArgs e)
        {
            // A press and release without movement opens the enlarged view.
            if (!imageMoved)    
            {
                DisplayLargerImage();
            }

            // Dragging state is reset only for buttons that are on the canvas.
            if (!IsInListBox)
            {    
                dragging = false;
                imageMoved = false;

                Canvas parentCanvas = this.Parent as Canvas;

                // Clamps the button back inside the canvas. SetPosition updates xPosition and
                // yPosition, so each later check sees the corrected values; for example, on a
                // canvas 3000 wide a 200-wide button at x 2900 moves to 2800.
                if (yPosition < 0)
                    SetPosition(xPosition.ToString(),0.ToString());
                if (yPosition + senderObject.ActualHeight > parentCanvas.ActualHeight)
                    SetPosition(xPosition.ToString(), (parentCanvas.ActualHeight - senderObject.ActualHeight).ToString());
                if (xPosition + senderObject.ActualWidth > parentCanvas.ActualWidth)
                    SetPosition((parentCanvas.ActualWidth - senderObject.ActualWidth).ToString(), yPosition.ToString());
                if (xPosition < 0)
                    SetPosition(0.ToString(),yPosition.ToString());
            }

            // Dropped over the open list box: the shadow is hidden and the whiteboard's
            // RemoveImage is given this button.
            if (IsOverListBox)
            {
                Window1 parentWindow = DataStore.ParentWindow;
                parentWindow.Shadow.Visibility = Visibility.Hidden;
                parentWindow.whiteBoard.RemoveImage(this);
            }
        }

        public string ImagePath
        {
            get { return imagePath; }
            set { imagePath = value; }
        }

        public bool IsInListBox
        {
            get { return isInListBox; }
            set { isInListBox = value; }
        }

        public double xPosition
        {
            get { return positionX; }
            set { positionX = value; }
        }

        public double yPosition
        {
            get { return positionY; }
            set { positionY = value; }
        }

        public string ImageContent
        {
            get
            {
                return (string)GetValue(ImageContentProperty);
            }
            set
            {
                // ImagePath is set before SetValue, so the path is already current when the change
                // callback queues the load that uses it for the ink lookup.
                ImagePath = value;
                SetValue(ImageContentProperty, value);
            }
        }

        /// <summary>
        /// Coordinates arrive as strings and are parsed with double.Parse under the current
        /// culture, matching the ToString calls in MouseUpButton; MainImageButton and ButtonGrid
        /// move together.
        /// </summary>
        public void SetPosition(string x, string y)
        {
            xPosition = double.Parse(x);
            yPosition = double.Parse(y);
            Canvas.SetLeft(MainImageButton, xPosition);
            Canvas.SetTop(MainImageButton, yPosition);
            Canvas.SetLeft(ButtonGrid, xPosition);
            Canvas.SetTop(ButtonGrid, yPosition);
        }

        private static void HandleImageContentChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            // The delegate's BeginInvoke runs CreateBitmapImage asynchronously, and that method
            // only posts GenerateBitmapImage back to the dispatcher at Background priority. This
            // way the bitmap and brush are built on the thread that owns InkDisplay.
            LoadImages load = ((source as DraggableButton).CreateBitmapImage);
            
            load.BeginInvoke((source as DraggableButton).ImageContent, null, null);    
        }

        delegate void LoadImages(string arg);

        private void CreateBitmapImage(String path)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new UpdateUiDelegate(GenerateBitmapImage), path);
        }    
       
        private delegate void UpdateUiDelegate(String imgPath);

        private void GenerateBitmapImage(String img)
        {
            ImageBrush openImage = new ImageBrush();
            BitmapImage source = new BitmapImage();
            source.BeginInit();
            source.UriSource = new Uri(img);
            // Decoding at width 200 keeps memory small; with only the width given, WPF scales the
            // height to keep the aspect ratio.
            source.DecodePixelWidth = 200;
            source.EndInit();
            openImage.ImageSource = source;
            openImage.Stretch = Stretch.Uniform;
            InkDisplay.Background = openImage;

            // Strokes stored for this path in DataStore are drawn over the image; when there are
            // none, InkDisplay keeps its current strokes.
            StrokeCollection inkStroke = DataStore.GetInkDisplay(this.ImagePath);
            if (inkStroke != null)
            {

                InkDisplay.Strokes = inkStroke;
            }

            // Only now does the collapsed control appear, animated by the ZoomImage resource.
            this.Visibility = Visibility.Visible;
            Storyboard s = this.FindResource("ZoomImage") as Storyboard;
            s.Begin(this);
        }

        private void DisplayLargerImage()
        {
            Window parentWindow = Window.GetWindow(this);
            // Removing the handler before adding it keeps a single SizeChanged handler however
            // often the image is enlarged.
            parentWindow.SizeChanged -= new SizeChangedEventHandler(parentWindow_SizeChanged);
            parentWindow.SizeChanged += new SizeChangedEventHandler(parentWindow_SizeChanged);
            expandedImage.Width = parentWindow.ActualWidth;
            expandedImage.Height = parentWindow.ActualHeight;
            expandedImage.Launcher = this;
            expandedImage.ImageContent = ImagePath;
            // The overlay gets an ImageViewerControl subfolder of the per-user application data
            // folder.
            expandedImage.UserFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\ImageViewerControl";

            Grid parentGrid = parentWindow.FindName("LayoutRoot") as Grid;
            expandedImage.ExpandedImageParentGrid = parentGrid;
            
                // The reused overlay is added to LayoutRoot only when it is not already one of its
                // children.
                if (!parentGrid.Children.Contains(expandedImage))
                {
                    parentGrid.Children.Add(expandedImage);
                }
        }

        void parentWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps the overlay covering the whole window as the window is resized.
            expandedImage.Width = (sender as Window).ActualWidth;
            expandedImage.Height = (sender as Window).ActualHeight;
        }
    }
}
