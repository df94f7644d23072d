/*
 * Thumbnail tile that shows one image and starts a drag in the parent Window1. DisplayImage starts
 * a delegate asynchronously, and that delegate only queues bitmap creation back onto the UI thread
 * at Background priority. A mouse press marks the tile as dragging. The first move after it gives
 * the window's DraggableCanvas mouse capture and makes this tile the window's SelectedButton.
 * UpdatePosition scrolls the given ScrollViewer while the pointer is near an edge of the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace ImageViewerControl
{
	/// <summary>
	/// Interaction logic for ImagePreview.xaml
	/// </summary>
	public partial class ImagePreview : UserControl
	{
        string imagePath;
        ImagePreview selectedImage;

        public string ImagePath
        {
            get { return imagePath; }
            set { imagePath = value; }
        }

        public ImagePreview SelectedImage
        {
            get { return selectedImage; }
            set { selectedImage = value; }
        }
		
        bool dragging = false;

        public ImagePreview()
		{
			// Required to initialize variables
			this.InitializeComponent();
		}

        public void DisplayImage(string path)
        {
            this.ImagePath = path;
            LoadImages li = new LoadImages(CreateBitmapImage);
            // The asynchronous call only queues work on the dispatcher, so the decode itself still
            // runs on the UI thread, after higher-priority input and rendering.
            li.BeginInvoke(path, null, null);
           
        }

        private delegate void LoadImages(string arg);
        private delegate void UpdateUiDelegate(string imgPath);

        private void CreateBitmapImage(string path)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new UpdateUiDelegate(GenerateBitmapImage), path);
        }

        private void GenerateBitmapImage(string img)
        {
            BitmapImage src = new BitmapImage();
            src.BeginInit();
            src.UriSource = new Uri(img);
            // Setting only the width to 200 px scales the height to keep the aspect ratio and
            // keeps memory small.
            src.DecodePixelWidth = 200;
            src.EndInit();
            PreviewImage.Source = src;
            // The ink overlay is shown only once an image is set.
            DisplayInk.Visibility = Visibility.Visible;
        }

        private void ImageMouseDown(object sender, MouseButtonEventArgs e)
        {
            this.SelectedImage = this;
            dragging = true;
        }

        private void ImageMouseMove(object sender, MouseEventArgs e)
        {

            Window1 parentWindow = Window.GetWindow(this) as Window1;

            // The drag is handed to the window once per press; resetting the flag stops later
            // moves from capturing again.
            if (dragging == true)
            {
                parentWindow.DraggableCanvas.IsHitTestVisible = true;
                
                parentWindow.DraggableCanvas.CaptureMouse();

                parentWindow.SelectedButton = this;
                this.dragging = false;

            }
        }

        private void ImageMouseUp(object sender, MouseButtonEventArgs e)
        {
            this.dragging = false;
        }

        /// <summary>
        /// Each axis is checked separately against a 100-unit band at the window edges: in an
        /// 800-wide window, X = 750 is past 700 and scrolls right by 10, and X = 50 scrolls left by
        /// 10.
        /// </summary>
        public void UpdatePosition(Window1 parentWindow, ScrollViewer parentScroller, Point position)
        {
            double newMouseLeft = position.X;
            double newMouseTop = position.Y;

            // scrolling
            if (newMouseLeft > parentWindow.ActualWidth - 100)
            {
                parentScroller.ScrollToHorizontalOffset(parentScroller.HorizontalOffset + 10);
                
            }

            else if (newMouseLeft < 100)
            {
                parentScroller.ScrollToHorizontalOffset(parentScroller.HorizontalOffset - 10);
            }

            if (newMouseTop > parentWindow.ActualHeight - 100)
            {
                parentScroller.ScrollToVerticalOffset(parentScroller.VerticalOffset + 10);
            }

            else if (newMouseTop < 100)
            {
                parentScroller.ScrollToVerticalOffset(parentScroller.VerticalOffset - 10);
            }
        }
	}
}
