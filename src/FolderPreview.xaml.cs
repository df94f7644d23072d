/*
 * Shows one folder as a clickable thumbnail tile. Assigning FolderPath picks the folder's first
 * image and its name. The image change starts a background call that posts DisplayImage back to
 * the UI thread, and DisplayImage loads a thumbnail, makes the tile visible and fades it in.
 * Clicks reach Window1 through DataStore to select or remove the folder, and the end of the zoom
 * storyboard asks Window1 to show that folder's board.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace ImageViewerControl {
    /// <summary>
    /// Interaction logic for FolderPreview.xaml
    /// </summary>
    public partial class FolderPreview : UserControl {

        private delegate void LoadImages(string arg);
        private delegate void UpdateUiDelegate(string imgPath);

        public static readonly System.Windows.DependencyProperty FolderImageProperty =
            System.Windows.DependencyProperty.Register("Folder Image", typeof(string),
            typeof(FolderPreview),
            new System.Windows.FrameworkPropertyMetadata(new System.Windows.PropertyChangedCallback(FolderImagePropertyChange)));

        public static readonly System.Windows.DependencyProperty FolderNameProperty = System.Windows.DependencyProperty.Register("Folder Name", typeof(string), typeof(FolderPreview), new System.Windows.FrameworkPropertyMetadata(new System.Windows.PropertyChangedCallback(FolderNamePropertyChange)));
        private string folderPath;
        /// <summary>
        /// Shared by all tiles; each constructor raises it, so it starts above the number of tiles
        /// created and serves as the next Z-index for ImageHover.
        /// </summary>
        public static int totalFoldersCount;

        public FolderPreview() {
            InitializeComponent();
            totalFoldersCount++;
            // Tiles start collapsed and become visible only in DisplayImage, once a thumbnail
            // exists.
            this.Visibility = System.Windows.Visibility.Collapsed;
        }

        public string FolderImage {
            get { return (string)GetValue(FolderImageProperty); }
            set { SetValue(FolderImageProperty, value); }
        }

        string userFolder;
        public string UserFolder { get => userFolder; set => userFolder = value; }

        public string FolderPath {
            get {
                return folderPath;
            }
            set {
                folderPath = value;
                // Null when the folder has no image, and DisplayImage then keeps the tile
                // collapsed.
                FolderImage = FileFolderChecker.GetFirstImagePath(value);
                FolderName = System.IO.Path.GetFileName(value);
            }
        }

        public string FolderName {
            get { return (string)GetValue(FolderNameProperty); }
            set { SetValue(FolderNameProperty, value); }
        }

        private static void FolderImagePropertyChange(System.Windows.DependencyObject source, System.Windows.DependencyPropertyChangedEventArgs e) {
            LoadImages loadImage = new LoadImages((source as FolderPreview).CreateBitmapImage);
            // Delegate BeginInvoke runs CreateBitmapImage on a thread-pool thread with no
            // completion callback, so the property change returns without waiting.
            loadImage.BeginInvoke((source as FolderPreview).FolderImage, null, null);
        }

        private void CreateBitmapImage(string path) {
            // Background priority lets pending input and layout run first; the image itself is
            // then decoded on the UI thread.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new UpdateUiDelegate(DisplayImage), path);
        }

        private void DeleteFolder(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            DataStore.RemoveFolder(FolderPath);
        }

        private static void FolderNamePropertyChange(System.Windows.DependencyObject source, System.Windows.DependencyPropertyChangedEventArgs e) {
            (source as FolderPreview).folderNameLabel.Content = (source as FolderPreview).FolderName;
        }

        private void ImageSelected(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            DataStore.ParentWindow.SelectedFolder(this);
        }

        /// <summary>
        /// Runs on the UI thread; the null path of a folder with no image collapses the tile, so it
        /// only becomes visible when an image path was found.
        /// </summary>
        private void DisplayImage(string imgPath) {
            if (imgPath == null) {
                this.Visibility = System.Windows.Visibility.Collapsed;
                return;
            }
            System.Windows.Media.Imaging.BitmapImage imagePrev = new System.Windows.Media.Imaging.BitmapImage();
            imagePrev.BeginInit();
            imagePrev.UriSource = new Uri(imgPath);
            // Decoding at 200 pixels wide keeps each thumbnail small in memory, and with only the
            // width set the height follows the image's aspect ratio.
            imagePrev.DecodePixelWidth = 200;
            imagePrev.EndInit();
            folderPreviewImage.Source = imagePrev;
            this.Visibility = System.Windows.Visibility.Visible;
            System.Windows.Media.Animation.Storyboard sb = this.FindResource("FadeImageIn") as System.Windows.Media.Animation.Storyboard;
            sb.Begin(this);
        }

        private void ImageHover(object sender, System.Windows.Input.MouseEventArgs e) {
            // Post-increment gives this tile the current count and leaves a higher one for the
            // next hovered tile, so the tile under the mouse always draws above earlier ones.
            System.Windows.Controls.Panel.SetZIndex(this, totalFoldersCount++);
        }

        /// <summary>
        /// Raised when the ZoomInImage storyboard ends; the board for this folder is shown only
        /// after the zoom-in effect completes.
        /// </summary>
        private void ZoomFinished(object sender, EventArgs e) {
            Window1 w = System.Windows.Window.GetWindow(this) as Window1;
            w.UpdateDisplay(FolderPath);
        }
    }
}
