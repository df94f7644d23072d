using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;


namespace ImageViewerControl
{
    public partial class Window1 : System.Windows.Window
    {
     private  const int SW_HIDE = 0;
        private const int SW_SHOWNORMAL = 1;
        private const int SW_SHOWMINIMIZED = 2;
        private const int SW_SHOWMAXIMIZED = 3;
        private const int SW_SHOWNOACTIVATE = 4;
        private const int SW_RESTORE = 9;
        private const int SW_SHOWDEFAULT = 10;

        [System.Runtime.InteropServices.DllImport("user32.dll")]
          private static extern bool SetForegroundWindow(IntPtr hWnd);
    
    [System.Runtime.InteropServices.DllImport("user32.dll")]
          private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

            [System.Runtime.InteropServices.DllImport("user32.dll")]
          private static extern bool IsIconic(IntPtr hWnd);

        private FolderPreview activeFolder;
        private bool isListBoxExpanded;
        private ImagePreview selectedButton;
        private string userFolderPath;
        private string startingFolderPath;

        private List<string> folderList = new List<string>();
        private Dictionary<string, FolderPreview> foldersAndPaths = new Dictionary<string, FolderPreview>();
        private bool singleClick = true;


        /// <summary>
        /// Brings an already running instance to the front, otherwise sets up the window
        /// </summary>
        public Window1()
        {
            string processName = Process.GetCurrentProcess().ProcessName;
            Process[] processes = Process.GetProcessesByName(processName);
            if (processes.Length > 1)
            {
                Process current = Process.GetCurrentProcess();
                int index = 0;
                // GetProcessesByName also returns this process; when it is listed first, the other
                // instance is at index 1. With three or more copies only the first other one found
                // is brought forward.
                if (processes[0].Id == current.Id)
                {
                    index = 1;
                }
                // MainWindowHandle is zero when the other process has no main window yet; the
                // calls below then act on no window.
                IntPtr handle = processes[index].MainWindowHandle;
                if (IsIconic(handle))
                {
                    // A minimised window has to be restored first, since bringing it to the
                    // foreground alone leaves it minimised.
                    ShowWindowAsync(handle, SW_RESTORE);
                }
                SetForegroundWindow(handle);
                // Closing from the constructor ends this second copy before InitializeComponent
                // runs, so no controls or paths are set up.
                Close();
            }
            else
            {
                InitializeComponent();
                Topmost = true;
                SetupPaths();
                SetupDesignSurface();
                CheckFileExit();
            }
        }


        /// <summary>
        /// Shuts the application down when the companion program is missing
        /// </summary>
        private void CheckFileExit()
        {
            // BaseDirectory normally ends with a separator already, so the joined path has a
            // doubled backslash, which Windows accepts.
            if (!File.Exists(AppDomain.CurrentDomain.BaseDirectory + "\\iWiiBoard.exe"))
            {
                // Shutdown is asked for after the window is fully set up, so the constructor still
                // returns normally.
                Application.Current.Shutdown();
            }
        }


        /// <summary>
        /// Get and sets the expandability of the images list
        /// </summary>
        public bool IsListBoxExpanded
        {
            get { return isListBoxExpanded; }
            set { isListBoxExpanded = value; }
        }


        /// <summary>
        /// Gets and sets the top represenation of the dragged item
        /// </summary>
        public ImagePreview SelectedButton
        {
            get { return selectedButton; }
            set { selectedButton = value; }
        }


        /// <summary>
        /// Gets and sets the root level folder path.  This is the application folder located in the Application Data folder
        /// </summary>
        public string UserFolderPath
        {
            get { return userFolderPath; }
            set { userFolderPath = value; }
        }
        /// <summary>
        /// Gets and sets the path of where folders should remain
        /// </summary>
        public string StartingFolderPath
        {
            get { return startingFolderPath; }
            set { startingFolderPath = value; }
        }


        /// <summary>
        /// Moves the shadow of the dragged image and updates the position of the selected image.
        /// </summary>
        /// <param name="sender">The calling control's parent</param>
        /// <param name="e"></param>
        private void CanvasMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // The 50 offset centres the 100 by 100 Shadow rectangle on the pointer.
            double xPos = e.GetPosition(whiteBoard.canvasScroller).X - 50;
            double yPos = e.GetPosition(whiteBoard.canvasScroller).Y - 50;

            Shadow.SetValue(Canvas.LeftProperty, xPos);
            Shadow.SetValue(Canvas.TopProperty, yPos);

            if (SelectedButton != null)
            {
                SelectedButton.UpdatePosition(this, whiteBoard.canvasScroller, new Point(xPos, yPos));
            }


            Shadow.Visibility = Visibility.Visible;

        }


        /// <summary>
        /// When the item is released the image is placed in the whitebaord and removed from the work tray
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CanvasUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Marking the event handled keeps the release from reaching controls underneath the
            // drag canvas.
            e.Handled = true;
            //REMARKS:  Position should use same calculation logic from the ImagePreview class however for 
            //some reason e.GetPosition is not being recalulated for the current canvas Scroll position.
            double xPos = e.GetPosition(this).X - 50 + whiteBoard.canvasScroller.HorizontalOffset;
            double yPos = e.GetPosition(this).Y - 50 + whiteBoard.canvasScroller.VerticalOffset;
           
            // SelectedButton is read here without a null check, so a drag must always set it
            // before the release.
            whiteBoard.AddImage(SelectedButton.ImagePath, new Point(xPos,yPos));
            // Positions are saved at every drop, so the board survives a crash between drops.
            DataStore.SaveImageInformation(whiteBoard.ImageXMLFile, whiteBoard.buttonList);
            // Switching hit testing off lets clicks reach the controls below again once the drag
            // ends.
            DraggableCanvas.IsHitTestVisible = false;
            Shadow.IsHitTestVisible = false;
            PictureListing.Items.Remove(PictureListing.SelectedItem);            
            Shadow.Visibility = Visibility.Hidden;
            PictureListing.CaptureMouse();
        }


        /// <summary>
        /// Saves the folder listing for the applications persistence 
        /// </summary>
        private void SaveFolderInfo(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Runs on Closing, so the folder list is stored on any normal close, even one started
            // from Shutdown.
            DataStore.SaveFolderListing(folderList);
        }


        /// <summary>
        /// Sets up the interface for button and buttonfolder containers
        /// </summary>
        private void SetupDesignSurface()
        {
            ListContainer.Visibility = Visibility.Hidden;
            whiteBoard.Visibility = Visibility.Collapsed;
            exitButton.Visibility = Visibility.Visible;
            // The list starts at TranslateTransform X 0, which is the shown position, so this flag
            // matches it.
            IsListBoxExpanded = true;
        }


        /// <summary>
        /// Shows and hides the slide out control
        /// </summary>
        private void thumbClicked(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (IsListBoxExpanded)
            {
                ShowListBox(false);
            }
            else
            {
                ShowListBox(true);
            }
        }


        /// <summary>
        /// Checks the folder for a valid image and then adds it to the folder listing
        /// </summary>
        /// <param name="path">The file system's accepted full file path</param>
        public void AddFolder(string path)
        {
            if (FileFolderChecker.IsValidDirectory(path))
            {
                // Keys are the exact path strings, so the same folder given with different casing
                // or a trailing backslash counts as new.
                if (foldersAndPaths.ContainsKey(path))
                {
                    MessageBox.Show("文件夹已存在.");
                }
                else
                {
                    // folderList and foldersAndPaths must stay in step; RemoveFolder removes from
                    // both.
                    folderList.Add(path);
                    AddFolderPreview(path);
                }
            }
            else
            {
                MessageBox.Show("文件夹没有图片.");
            }
        }

        /// <summary>
        /// Adds folder preview to the list listing
        /// </summary>
        /// <param name="folder"></param>
        private void AddFolderPreview(string folder)
        {
            FolderPreview buttonFolder = new FolderPreview();
            buttonFolder.FolderPath = folder;
            buttonFolder.UserFolder = UserFolderPath;
            // Dictionary.Add throws on a duplicate path; in GetFolderListing a repeated stored
            // entry lands in the empty catch and is skipped.
            foldersAndPaths.Add(folder, buttonFolder);
            FolderWrapPanel.Children.Add(buttonFolder);
        }

        /// <summary>
        /// Gets the preview folder from user profile and adds an add button for image selection.
        /// </summary>
        private void GetFolderListing()
        {
            folderList = DataStore.GetFolderListing(UserFolderPath);
            // The add-folder tile is placed first so it stays ahead of every folder preview.
            FolderWrapPanel.Children.Add(new AddFolder());

            foreach (string s in folderList)
            {

                // A folder that is unreadable or gone is skipped silently so the rest of the list
                // still loads.
                try
                {
                    if (FileFolderChecker.IsValidDirectory(s))
                    {
                        AddFolderPreview(s);
                    }
                }
                catch
                {
                }
            }
        }


        /// <summary>
        /// Hides the whiteboard and displays button on images list
        /// </summary>
        public void HideWhiteboard()
        {
            // singleClick is false only while a folder is zoomed in; it alternates with
            // SelectedFolder, so a hide without a prior select does nothing, and activeFolder is
            // always set here.
            if (!singleClick)
            {
                whiteBoard.Visibility = Visibility.Collapsed;
                ListContainer.Visibility = Visibility.Hidden;
                exitButton.Visibility = Visibility.Visible;
                PictureListing.Items.Clear();
                Storyboard board = activeFolder.FindResource("ZoomOutImage") as Storyboard;
                board.Begin(activeFolder);
                singleClick = !singleClick;
                ShowListBox(true);
            }
        }

        internal void RemoveFolder(string path)
        {
            MessageBoxResult result = MessageBox.Show("确定要删除该文件夹吗?", "删除文件夹?", MessageBoxButton.YesNoCancel);
            if (result == MessageBoxResult.Yes)
            {
                // The indexer throws if the path was never added; callers pass paths of existing
                // previews.
                FolderPreview folder = foldersAndPaths[path];
                FolderWrapPanel.Children.Remove(folder);
                folderList.Remove(path);
                foldersAndPaths.Remove(path);
                // Saved straight away, unlike adding, which is saved only on close.
                DataStore.SaveFolderListing(folderList);

            }

        }


        /// <summary>
        /// Starts the zoom in animation of the selected folder
        /// </summary>
        /// <param name="sender"></param>
        public void SelectedFolder(FolderPreview sender)
        {
            // While one folder is zoomed in, clicks on other folders are ignored until
            // HideWhiteboard resets the flag.
            if (singleClick)
            {
               
                activeFolder = sender;
                
                Storyboard board = activeFolder.FindResource("ZoomInImage") as Storyboard;
                board.Begin(activeFolder);
                singleClick = !singleClick;
            }
        }



        #region Private methods

        /// <summary>
        /// Forms the generic directory path for personal data stroage
        /// </summary>
        private void SetupPaths()
        {
            DataStore.ParentWindow = this;
            StartingFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            UserFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\ImageViewerControl";
            // The doubled backslash in the literal adds two separators; Windows path handling
            // accepts this.
            DataStore.FolderXML = UserFolderPath + "\\\\folder.xml";
            if (!Directory.Exists(UserFolderPath))
            {
                Directory.CreateDirectory(UserFolderPath);
            }
            GetFolderListing();
        }

        /// <summary>
        /// Shows and hides the images listbox.
        /// </summary>
        /// <param name="show">determines if the control is being opend or closed</param>
        public void ShowListBox(bool show)
        {
            if (show)
            {
                Storyboard moveListRight = this.FindResource("MoveListRight") as Storyboard;
                moveListRight.Begin(this);
                IsListBoxExpanded = true;
            }
            else
            {
                // Slides the list 200 to the left, its full width, leaving it off the left edge.
                Storyboard moveListLeft = this.FindResource("MoveListLeft") as Storyboard;
                moveListLeft.Begin(this);
                IsListBoxExpanded = false;
            }
        }



        /// <summary>
        /// Updates the whiteboard based off of a folder path and also fills the panel.
        /// </summary>
        /// <param name="path"></param>
        public void UpdateDisplay(string path)
        {
            whiteBoard.Visibility = Visibility.Visible;
            ListContainer.Visibility = Visibility.Visible;
            exitButton.Visibility = Visibility.Visible;
            whiteBoard.ProcessImages(path);
            // Each new folder starts with the board scrolled to its top left corner.
            whiteBoard.canvasScroller.ScrollToHorizontalOffset(0);
            whiteBoard.canvasScroller.ScrollToVerticalOffset(0);
        }

        /// <summary>
        /// Passes the scroll position of the images list on to the whiteboard
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChangeListboxScroll(object sender, ScrollChangedEventArgs e)
        {
            // Only wired to the ScrollViewer in the list template, so the cast always succeeds
            // there.
            var scroller = sender as ScrollViewer;
            whiteBoard.PictureScrollOffset = scroller.VerticalOffset;
        }

        /// <summary>
        /// Adds a new folder to the image listbox
        /// </summary>
        private void AddNewFolder(object sender, RoutedEventArgs e)
        {   
          System.Windows.Forms.FolderBrowserDialog dlg =new   System.Windows.Forms.FolderBrowserDialog();
          dlg.Description = "选择图片文件夹.";
          if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string folder = dlg.SelectedPath;
                AddFolder(folder);
            }
        }

        private void OnExit(object sender, RoutedEventArgs e)
        {
            
                Application.Current.Shutdown();
            
        }

        /// <summary>
        /// 删除用户文件夹下的.Ink文件.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDelete(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show("确认删除所有文件夹?", "删除所有内容?", MessageBoxButton.YesNoCancel);
            if (result == MessageBoxResult.Yes)
            {
                try
                {
                    string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\ImageViewerControl";
                    string[] files = Directory.GetFiles(folder);
                    foreach (string file in files)
                    {
                        // The comparison is case-sensitive, so files ending in ".ink" are left in
                        // place.
                        if (Path.GetExtension(file) == ".Ink")
                        {
                            File.Delete(file);
                        }
                    }
                }
                catch
                {

                    // One failed file stops the loop; files before it stay deleted and those after
                    // it remain.
                    MessageBox.Show("删除失败.");
                }
            }
            
        }
        #endregion
    }
}
