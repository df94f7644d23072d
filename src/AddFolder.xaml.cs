/*
 * Lets the user pick a folder with a Windows Forms folder browser and hands the chosen path to
 * DataStore.AddFolder.
 */
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Windows.Resources;
using System.Windows.Shell;
using System.Windows.Automation.Peers;
using System.Windows.Automation;
using System.Windows.Ink;


namespace ImageViewerControl
{
	/// <summary>
	/// Interaction logic for AddFolder.xaml
	/// </summary>
    public partial class AddFolder : UserControl
    {
        public AddFolder()
		{
			// Required to initialize variables
			this.InitializeComponent();
		}
		/// <summary>
		/// Opens the dialog modally on a mouse press, so the control waits until the user closes
		/// it.
		/// </summary>
		private void AddNewFolder(object sender, MouseButtonEventArgs e)
		{
            var folderBrowser = new System.Windows.Forms.FolderBrowserDialog();
            // A cancelled or closed dialog returns something other than OK, so no folder is added.
            if (folderBrowser.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                DataStore.AddFolder(folderBrowser.SelectedPath);
            }
		}
    }
}
