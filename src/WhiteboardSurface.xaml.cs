using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO;
using System.Windows.Ink;
using System.Collections.Generic;

namespace ImageViewerControl {
    /// <summary>
    /// Interaction logic for WhiteboardSurface.xaml
    /// </summary>
    public partial class WhiteboardSurface : UserControl {

        /// <summary>
        /// Static so all boards share one random sequence for first-time image placement.
        /// </summary>
        static Random ranNum = new Random();
        string imageFolderName;
        private string ImageFolderName { get => imageFolderName; set => imageFolderName = value; }

        string imageXmlFile;
        public string ImageXMLFile { get => imageXmlFile; set => imageXmlFile = value; }

        string folderPath;
        public string FolderPath { get => folderPath; set => folderPath = value; }
        double pictureScrollOffset;
        public double PictureScrollOffset { get => pictureScrollOffset; set => pictureScrollOffset = value; }

        /// <summary>
        /// Images currently on the board; this list is what gets saved as the folder's layout.
        /// </summary>
        public List<DraggableButton> buttonList = new List<DraggableButton>();

        private double horizontalValue = 0;
        private double verticalValue = 0;

        /// <summary>
        /// Null means no press has started on the canvas, false means pressed but not yet moved,
        /// true means a pan is in progress.
        /// </summary>
        private bool? moving = null;
        private Point startingPos = new Point(), endingPos = new Point();
        private double dx = 0, dy = 0;
        private bool posChanged = false;

        public WhiteboardSurface() {
            InitializeComponent();
        }

        public void ProcessImages(string path) {
            this.ImageFolderName = Path.GetFileName(path);
            // The layout file name joins the flattened path with the folder name again, e.g.
            // "C:\Pics\Trip" gives "PicsTripTrip.xml" in the user folder.
            this.ImageXMLFile = (System.Windows.Window.GetWindow(this) as Window1).UserFolderPath + "\\" + FileFolderChecker.ReturnPathAsName(path) + ImageFolderName + ".xml";
            FolderPath = path;
            Dictionary<string, Point> imageInfo = new Dictionary<string, Point>();
            if (File.Exists(ImageXMLFile)) {
                imageInfo = DataStore.GetXMLData(ImageXMLFile);
            }
            List<string> imageList = FileFolderChecker.GetImageFiles(path);

            Grid parentGrid = this.Parent as Grid;
            // With no saved layout, up to four images are scattered at random on the board and the
            // rest go to the side list.
            if (imageInfo.Count == 0) {
                if (imageList.Count >= 4) {
                    for (int i = 0; i < 4; i++) {
                        string img = imageList[i];
                        // The first-four branch starts X at 200 to keep them clear of the left
                        // edge; a parent under 200 wide or high gives a bound of 0, not a negative
                        // one that Random.Next would throw on.
                        double xoffset = 200 + ranNum.Next(Math.Max(0, (int)parentGrid.ActualWidth - 200));
                        double yoffset = ranNum.Next(Math.Max(0, (int)parentGrid.ActualHeight - 200));
                        AddImage(img, new Point(xoffset, yoffset));
                    }
                    // Placed images are removed so the loop below sends only the rest to the side
                    // list.
                    imageList.RemoveRange(0, 4);
                } else {
                    foreach (string img in imageList) {
                        double xoffset = ranNum.Next(Math.Max(0, (int)parentGrid.ActualWidth - 200));
                        double yoffset = ranNum.Next(Math.Max(0, (int)parentGrid.ActualHeight - 200));
                        AddImage(img, new Point(xoffset, yoffset));
                    }
                    imageList.RemoveRange(0, imageList.Count);
                }
            }

            // Images with a saved position go back on the board there; new images in the folder go
            // to the side list.
            foreach (string img in imageList) {
                if (imageInfo.ContainsKey(img)) {
                    AddImage(img, imageInfo[img]);
                } else {
                    AddImageToList(img, new Point(0, 0));
                }
            }
        }

        public void AddImage(string imagePath, Point xyPosition) {
            DraggableButton image = new DraggableButton();
            image.ImageContent = imagePath;
            image.IsInListBox = false;
            buttonList.Add(image);
            image.SetPosition(xyPosition.X.ToString(), xyPosition.Y.ToString());
            LayoutRoot.Children.Add(image);
        }
        #region Add image to list
        private void AddImageToList(string imagePath, Point xyPosition) {
            ImagePreview preview = new ImagePreview();
            preview.DisplayImage(imagePath);
            Window1 w = System.Windows.Window.GetWindow(this) as Window1;

            // Any saved notes for the image are drawn over its preview in the list.
            AddInkToImageInList(preview, imagePath);
            w.PictureListing.Items.Add(preview);
        }

        private void AddInkToImageInList(ImagePreview previewImage, string imagePath) {
            StrokeCollection sc = DataStore.GetInkDisplay(imagePath);
            if (sc != null) {
                previewImage.DisplayInk.Strokes = sc;
                previewImage.DisplayInk.Visibility = Visibility.Visible;
            }
        }

        private void AddImageToListAtIndex(string imagePath, Point xyPosition, int indexPosition) {
            ImagePreview preview = new ImagePreview();
            preview.DisplayImage(imagePath);
            Window1 w = System.Windows.Window.GetWindow(this) as Window1;
            AddInkToImageInList(preview, imagePath);
            w.PictureListing.Items.Insert(indexPosition, preview);
            // Saves the layout right away so the image taken off the board is no longer stored as
            // placed.
            DataStore.SaveImageInformation(ImageXMLFile, this.buttonList);
        }
        #endregion

        private void ClearImages() {
            foreach (DraggableButton btn in buttonList) {
                LayoutRoot.Children.Remove(btn);
            }
            LayoutRoot.Cursor = Cursors.Arrow;
            // Resets the pan state so the next mouse up without a fresh press is not read as a
            // pan.
            moving = null;
            buttonList.Clear();
        }

        public void RemoveImage(DraggableButton buttonToRemove) {
            LayoutRoot.Children.Remove(buttonToRemove);
            this.buttonList.Remove(buttonToRemove);
            // Maps the drop point to a list slot of 170 pixels each, the height of an ImagePreview:
            // a Y of 510 plus 0 scroll rounds to slot 3.
            double actualYValue = Canvas.GetTop(DataStore.ParentWindow.Shadow) + PictureScrollOffset;
            double panelHeight = 170;
            int totalPictures = DataStore.ParentWindow.PictureListing.Items.Count;
            double listingPosition = Math.Round((actualYValue / panelHeight));
            // Outside the list's range the image is appended at the end instead.
            if (listingPosition < totalPictures && listingPosition >= 0) {
                AddImageToListAtIndex(buttonToRemove.ImagePath, new Point(0, 0), (int)listingPosition);
            } else {
                AddImageToList(buttonToRemove.ImagePath, new Point(0, 0));
            }
        }

        /// <summary>
        /// Resizes the mini map when the control is being resized.
        /// </summary>
        /// <param name="sender">Control sending the event.</param>
        /// <param name="e">Arguments about the size update.</param>
        private void DisplaySizeChanged(object sender, SizeChangedEventArgs e) {
            this.MiniMapItem.Resize(canvasScroller.ActualWidth, canvasScroller.ActualHeight);
        }

        #region Canvas scrolling events
        /// <summary>
        /// Process that triggers when the canvas is clicked. This resets the panning state and
        /// starts tracking the users mouse.
        /// </summary>
        /// <param name="sender">The object that sent the event.</param>
        /// <param name="e">The actual event that was triggered.</param>
        private void CanvasDown(object sender, MouseButtonEventArgs e) {
            moving = false;
            LayoutRoot.Cursor = Cursors.Arrow;
            startingPos = e.GetPosition(LayoutRoot);
        }

        /// <summary>
        /// Process that triggers when the mouse is being moved on the canvas.
        /// This allows you to pan the view to a desired offset.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The Move event that has been triggered.</param>
        private void CanvasMove(object sender, MouseEventArgs e) {
            // The first move after a press switches to panning; posChanged then keeps panning
            // until mouse up.
            if (moving != null && !moving.Value) {
                moving = true;
                posChanged = true;
                LayoutRoot.Cursor = Cursors.ScrollAll;
            }
            if (posChanged) {
                endingPos = e.GetPosition(LayoutRoot);
                // Offset grows by the distance from the press point, so the view follows the drag
                // in the opposite direction.
                dx = startingPos.X - endingPos.X;
                dy = startingPos.Y - endingPos.Y;
                double y = this.canvasScroller.VerticalOffset + dy;
                double x = this.canvasScroller.HorizontalOffset + dx;
                this.canvasScroller.ScrollToHorizontalOffset(x);
                this.canvasScroller.ScrollToVerticalOffset(y);
            }
        }

        /// <summary>
        /// Process that triggers when the mouse is being released on the canvas. This has two potential
        /// actions that occur.
        /// 1. If no panning has been done, the images are saved and cleared and the whiteboard surface is hidden.
        /// 2. If panning has been done, the cursor is reset.
        /// </summary>
        /// <param name="sender">Object that has sent the event.</param>
        /// <param name="e">The MouseButton event that was sent.</param>
        private void CanvasUp(object sender, MouseButtonEventArgs e) {
            posChanged = false;
            // A click without a move closes the board, and the layout is saved before ClearImages
            // empties buttonList.
            if (moving == null || !moving.Value) {
                Window1 w = System.Windows.Window.GetWindow(this) as Window1;
                w.HideWhiteboard();
                DataStore.SaveImageInformation(ImageXMLFile, this.buttonList);
                ClearImages();
            } else {
                // Leaves moving true, so the next mouse up without a fresh mouse down also counts
                // as a pan.
                moving = true;
                LayoutRoot.Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Used to update the offset location of the scroll bars within the application.
        /// </summary>
        /// <param name="sender">Object that sent the event.</param>
        /// <param name="e">Arguments from when the scroll changed.</param>
        private void UpdateScrollOffsets(object sender, ScrollChangedEventArgs e) {
            this.horizontalValue = canvasScroller.HorizontalOffset;
            this.verticalValue = canvasScroller.VerticalOffset;
            this.MiniMapItem.UpdateMiniMap();
        }
        #endregion


    }
}
