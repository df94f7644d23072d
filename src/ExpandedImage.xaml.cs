/*
 * Shows one image as the background of an ink canvas and lets the user draw on it with a pen of
 * selectable color and size, or erase by point. Each change to the stroke collection is wrapped in
 * a command item and pushed onto a CommandStack, which the toolbar buttons and the Undo and Redo
 * routed commands step through. On load, strokes saved earlier for the same image are read from a
 * .Ink file under UserFolder. On close, the strokes are written back to that file and handed to
 * the Launcher's InkDisplay, and the control removes itself from ExpandedImageParentGrid.
 * ImageContent, UserFolder, Launcher and ExpandedImageParentGrid are read on load and close, so
 * they need to be set before then.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;

using NoteTable.Resource;

namespace ImageViewerControl
{
    /// <summary>
    /// Interaction logic for ExpandedImage.xaml
    /// </summary>
    public partial class ExpandedImage : UserControl
    {
        /// <summary>
        /// Button whose InkDisplay is given this canvas's strokes on each save.
        /// </summary>
        DraggableButton launcher;
        string userFolder;
        Grid expandedImageParentGrid;
        /// <summary>
        /// Created once in SetupToolBar and then mutated by SetupDrawingPen, so it has to exist
        /// before any color or size change.
        /// </summary>
        DrawingAttributes inkSurfaceAttributes;
        /// <summary>
        /// Bound to one particular stroke collection, so it is rebuilt whenever the canvas gets a
        /// new collection.
        /// </summary>
        private CommandStack _cmdStack;
        /// <summary>
        /// Incremented on every mouse up and stamped onto each command item, so items created
        /// during one press share a number.
        /// </summary>
        private int _editingOperationCount;
        /// <summary>
        /// Color and size are kept separately so that changing one reapplies the other unchanged.
        /// </summary>
        private System.Windows.Media.Color currentStrokeColor = Colors.Black;
        private int currentStrokeSize = 10;

        /// <summary>
        /// Built in LoadInkCanvas and reused by SaveInkCanvas, so a save relies on the load having
        /// run.
        /// </summary>
        string fileName;
        string filePath;

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Starts the stack on the canvas's initial collection; LoadInkCanvas replaces both if
            // a saved ink file exists.
            _cmdStack = new CommandStack(this.PictureInkCanvas.Strokes);
        }

        public ExpandedImage()
        {
            this.InitializeComponent();
            // Deferred to Loaded because it needs ImageContent and UserFolder, which are set after
            // construction.
            this.Loaded += LoadInkCanvas;
            // Must run before any pen change, because it creates the DrawingAttributes object that
            // SetupDrawingPen writes into.
            this.SetupToolBar();
            // Both commands share one handler pair; their enabled state follows the stack's
            // CanUndo and CanRedo.
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Undo, OnExecutedCommands, OnCanExecutedCommands));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Redo, OnExecutedCommands, OnCanExecutedCommands));
            // Subscribes to the initial collection; LoadInkCanvas moves this handler when it swaps
            // the collection.
            this.PictureInkCanvas.Strokes.StrokesChanged += Strokes_StrokesChanged;
            this.PictureInkCanvas.MouseUp += PictureInkCanvas_MouseUp;

        }

        // Dependency property for Image Content
        public static readonly DependencyProperty ImageContentProperty =
            DependencyProperty.Register("Image Content", typeof(string), typeof(ExpandedImage),
                new FrameworkPropertyMetadata(new PropertyChangedCallback(HandleImageContentChange)));

        public DraggableButton Launcher
        {
            get { return launcher; }
            set { launcher = value; }
        }

        public string ImageContent
        {
            get { return (string)GetValue(ImageContentProperty); }
            set { SetValue(ImageContentProperty, value); }
        }

        public string UserFolder
        {
            get { return userFolder; }
            set { userFolder = value; }
        }

        public Grid ExpandedImageParentGrid
        {
            get { return expandedImageParentGrid; }
            set { expandedImageParentGrid = value; }
        }

        private void ChangeStrokeSize(object sender, RoutedEventArgs e)
        {
            // The button's Content is parsed as the pen width and height, e.g. content "6" gives a
            // 6 by 6 pen; non-numeric content makes Convert throw.
            int strokeSize = Convert.ToInt32((sender as ToggleButton).Content);
            SetupDrawingPen(strokeSize, this.currentStrokeColor);

            // Strips the "Size" prefix, e.g. "Size4" gives "4", then unchecks Size1 to Size9
            // except that one so the buttons act as a single choice.
            string strokeName = (sender as ToggleButton).Name.Substring(4);
            for (int cnt = 1; cnt <= 9; cnt++)
            {
                if (strokeName != cnt.ToString())
                {
                    ToggleButton t = this.ToolbarGrid.FindName("Size" + cnt) as ToggleButton;
                    t.IsChecked = false;
                }
            }
        }

        private void CloseExpandedImage(object sender, RoutedEventArgs e)
        {
            // save ink 
            SaveInkCanvas();

            // Ink is saved before removal, because SaveInkCanvas still needs Launcher and the
            // canvas strokes.
            this.ExpandedImageParentGrid.Children.Remove(this);
        }

        // dependency property change event handler 
        private static void HandleImageContentChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            // load the image
            ImageBrush image = new ImageBrush();
            BitmapImage src = new BitmapImage();
            src.BeginInit();
            // new Uri with one argument needs an absolute path or URI; a relative path throws.
            src.UriSource = new Uri((source as ExpandedImage).ImageContent);
           
            // decode the src pixel according to the size of the ink canvased set on xaml 
            int imageHeight = (int)(source as ExpandedImage).PictureInkCanvas.ActualHeight;
            // Decoding at the canvas height keeps memory low; if the canvas has not been laid out
            // yet, ActualHeight is 0, which leaves the decode at the image's full size.
            src.DecodePixelHeight = imageHeight;

            src.EndInit();
            image.ImageSource = src;
            // Uniform keeps the aspect ratio, leaving empty bands on the longer side.
            image.Stretch = Stretch.Uniform;

            (source as ExpandedImage).PictureInkCanvas.Background = image;

        }

        // load ink file if there is any
        private void LoadInkCanvas(object sender, EventArgs e)
        {
            // There is one ink file per folder and image base name, saved in the user folder as
            // <name>.Ink.
            fileName = FileFolderChecker.ReturnPathAsName(System.IO.Path.GetDirectoryName(this.ImageContent)) + System.IO.Path.GetFileNameWithoutExtension(this.ImageContent);
            // For an image C:\Pics\a.jpg, fileName is ReturnPathAsName of "C:\Pics" followed by
            // "a", so images with the same base name in different folders get separate ink files.
            filePath = this.UserFolder + "\\\\" + fileName;

            if (File.Exists(filePath + ".Ink"))
            {
                // The file holds strokes in the format StrokeCollection.Save writes, which the
                // StrokeCollection stream constructor reads back.
                FileStream fs = new FileStream(filePath + ".Ink", FileMode.Open);
                // This replaces the canvas stroke collection with the loaded one, so the change
                // handler and the command stack move over to it.
                this.PictureInkCanvas.Strokes.StrokesChanged -= Strokes_StrokesChanged;
                this.PictureInkCanvas.Strokes = new StrokeCollection(fs);
                this.PictureInkCanvas.Strokes.StrokesChanged += Strokes_StrokesChanged;
                // The new stack starts empty, so there is no undo history from before the load.
                _cmdStack = new CommandStack(this.PictureInkCanvas.Strokes);
                fs.Close();
            }
        }

        private void StrokeColorChange(object sender, RoutedEventArgs e)
        {
            // Color clicks only change the pen while the pen tool is active; in eraser mode they
            // leave the pen as it was.
            if (this.PenButton.IsChecked == true)
            {
                ToggleButton clickedButton = sender as ToggleButton;
                // The chosen color is read from the button's Background, which has to be a
                // SolidColorBrush.
                System.Windows.Media.Color newStrokeColor = (clickedButton.Background as SolidColorBrush).Color;

                this.SetupDrawingPen(this.currentStrokeSize, newStrokeColor);

                // Strips the "Color" prefix, e.g. "Color3" gives "3", and unchecks every other
                // Color button from 1 to 9.
                string strokeColor = clickedButton.Name.Substring(5);
                for (int cnt = 1; cnt <= 9; cnt++)
                {
                    if (strokeColor != cnt.ToString())
                    {
                        ToggleButton t = this.ToolbarGrid.FindName("Color" + cnt) as ToggleButton;
                        t.IsChecked = false;
                    }
                }
            }
        }


        private void WindowResized(object sender, SizeChangedEventArgs e)
        {
            // get the new parent window size 
            // the Grid box that holds this expanded image
            Grid parentGrid = this.Parent as Grid;
            // Fills the Grid that hosts this control; the cast expects that parent to be a Grid.
            this.Width = parentGrid.ActualWidth;
            this.Height = parentGrid.ActualHeight;
        }

        private void SaveInkCanvas()
        {
            // The old file is deleted first because FileMode.CreateNew fails when the file already
            // exists, so every save rewrites the file whole.
            if (File.Exists(filePath + ".Ink"))
            {
                File.Delete(filePath + ".Ink");
            }
            FileStream fs = new FileStream(filePath + ".Ink", FileMode.CreateNew);
            this.PictureInkCanvas.Strokes.Save(fs);
            fs.Close();

            // update the ink display in launcher 
            this.Launcher.InkDisplay.Strokes = this.PictureInkCanvas.Strokes; 
        }

        private void SetupDrawingPen(int strokeSize, Color strokeColor)
        {
            this.currentStrokeSize = strokeSize;
            this.currentStrokeColor = strokeColor;
            this.inkSurfaceAttributes.Color = strokeColor;
            this.inkSurfaceAttributes.Height = strokeSize;
            this.inkSurfaceAttributes.Width = strokeSize;
            // FitToCurve smooths each stroke into curves instead of straight segments.
            this.inkSurfaceAttributes.FitToCurve = true;
            // Applies to strokes drawn from now on.
            this.PictureInkCanvas.DefaultDrawingAttributes = this.inkSurfaceAttributes;

        }

        private void SetupToolBar()
        {
            this.inkSurfaceAttributes = new DrawingAttributes();
            this.PenButton.IsChecked = true;
            this.Color1.IsChecked = true;
            this.Size4.IsChecked = true;
        }
        private void PenChecked(object sender, RoutedEventArgs e)
        {
            // Pen and eraser exclude each other; the pen's color and size tools are dimmed and
            // disabled while erasing.
            this.EraserButton.IsChecked = false;
            this.PenSubTools.Opacity = 1.0;
            this.PenSubTools.IsEnabled = true;
            this.PictureInkCanvas.EditingMode = InkCanvasEditingMode.Ink;

        }

        private void EraserChecked(object sender, RoutedEventArgs e)
        {
            this.PenButton.IsChecked = false;
            this.PenSubTools.Opacity = 0.3;
            this.PenSubTools.IsEnabled = false;
            this.PictureInkCanvas.EditingMode = InkCanvasEditingMode.EraseByPoint;
            // Erases with a 40 by 40 ellipse, removing only the parts of strokes it passes over.
            this.PictureInkCanvas.EraserShape = new EllipseStylusShape(40, 40);
        }

        #region Undo, Redo, Clear

        private void Strokes_StrokesChanged(object sender, StrokeCollectionChangedEventArgs e)
        {
            // Copies the added and removed strokes into collections the command item owns.
            var added = new StrokeCollection(e.Added);
            var removed = new StrokeCollection(e.Removed);

           
            // Clearing raises this event too, so Empty_Click becomes one undoable item holding all
            // removed strokes.
            CommandItem commandItem = new StrokesAddedOrRemovedCI(_cmdStack,this.PictureInkCanvas.EditingMode,added, removed,_editingOperationCount);
            _cmdStack.Enqueue(commandItem);
        }

        //筛选command的类型, 调用对应的Undo, Redo
        static void OnExecutedCommands(object sender, ExecutedRoutedEventArgs e)
        {
            // The sender is this control because the bindings were added to its own
            // CommandBindings.
            var expandedImage = (ExpandedImage)sender;
            if (e.Command == ApplicationCommands.Undo)
            {
                expandedImage.Undo(sender, e);
            }
            else if (e.Command == ApplicationCommands.Redo)
            {
                expandedImage.Redo(sender, e);
            }
        }

        static void OnCanExecutedCommands(object sender, CanExecuteRoutedEventArgs e)
        {
            var expandedImage = (ExpandedImage)sender;
            // Defaults to true; only Undo and Redo are bound here, and both replace it with the
            // stack's state.
            e.CanExecute = true;            
            if (e.Command == ApplicationCommands.Undo)
            {
                e.CanExecute = expandedImage._cmdStack.CanUndo;
            }
            else if (e.Command == ApplicationCommands.Redo)
            {
                e.CanExecute = expandedImage._cmdStack.CanRedo;
            }
        }

        private void Undo(object sender, RoutedEventArgs e)
        {
            _cmdStack.Undo();
        }

        private void Redo(object sender, RoutedEventArgs e)
        {
            _cmdStack.Redo();
        }
        #endregion


        /// <summary>
        /// The toolbar buttons go through the same stack as the keyboard commands.
        /// </summary>
        private void Undo_Click(object sender, RoutedEventArgs e)
        {
            Undo(sender, e);
        }

        private void Redo_Click(object sender, RoutedEventArgs e)
        {
            Redo(sender, e);
        }

        private void Empty_Click(object sender, RoutedEventArgs e)
        {
            // Removes every stroke; the removal is recorded through StrokesChanged, so Undo can
            // bring them back.
            this.PictureInkCanvas.Strokes.Clear();
        }

        private void PictureInkCanvas_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Marks the end of one pen or eraser press, so the next press gets a new count.
            _editingOperationCount++;
        }
    }
}
