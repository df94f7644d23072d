/*
 * Persists viewer state as small XML files and reads it back: where images sit on a folder's
 * board, the list of watched folders, and the saved ink strokes for each image. Every member is
 * static, so ParentWindow and FolderXML act as shared settings that must be assigned before
 * SaveFolderListing, AddFolder or RemoveFolder run. SaveImageInformation and GetXMLData write and
 * read the same shape: a root ImageViewerControl element holding one Image element per picture,
 * with X and Y attributes and the image path as its text. SaveFolderListing and GetFolderListing
 * pair up the same way with Folder elements.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Xml;
using System.Windows;
using System.Windows.Ink;
using System.IO;

namespace ImageViewerControl {
    class DataStore {

        /// <summary>
        /// Window that AddFolder and RemoveFolder forward to; it stays null until assigned, so it
        /// must be set before either call.
        /// </summary>
        static Window1 parentWindow;
        public static Window1 ParentWindow { get => parentWindow; set => parentWindow = value; }

        /// <summary>
        /// Full path written by SaveFolderListing; nothing here derives it, so it has to be set
        /// before that call.
        /// </summary>
        static string folderXml;
        public static string FolderXML { get => folderXml; set => folderXml = value; }

        /// <summary>
        /// Method to store the image coordinates and path to the XML file associated
        /// with that image.
        /// </summary>
        /// <param name="path">Path to the image's XML file.</param>
        /// <param name="buttonList">The list of images and coordinates to save.</param>
        public static void SaveImageInformation(string path, List<DraggableButton> buttonList) {

            XmlDocument doc = new XmlDocument();
            XmlElement elem = doc.CreateElement("ImageViewerControl");
            // One Image element per button, in list order; an empty list still writes a root
            // element with no children.
            foreach (DraggableButton b in buttonList) {
                XmlElement images = doc.CreateElement("Image");
                XmlAttribute xAttr = doc.CreateAttribute("X");
                images.SetAttributeNode(xAttr);
                xAttr.Value = b.xPosition.ToString();

                XmlAttribute yAttr = doc.CreateAttribute("Y");
                images.SetAttributeNode(yAttr);
                yAttr.Value = b.yPosition.ToString();

                images.InnerText = b.ImagePath;
                elem.AppendChild(images);
            }
            doc.AppendChild(elem);
            // Save replaces any existing file, so each call stores the whole current set rather
            // than appending to it.
            doc.Save(path);
        }

        /// <summary>
        /// Method to retrieve stored information in the XML file opened.
        /// </summary>
        /// <param name="path">Path to the XML file containing the image info.</param>
        /// <returns>Dictionary containing the mapping for all saved images.</returns>
        public static Dictionary<string, Point> GetXMLData(string path) {
            Dictionary<string, Point> imagePositions = new Dictionary<string, Point>();
            XmlDocument doc = new XmlDocument();
            // With no resolver, Load fetches no external resources, such as DTDs, that the file
            // refers to.
            doc.XmlResolver = null;
            doc.Load(path);
            XmlNodeList imageList = doc.GetElementsByTagName("Image");
            foreach (XmlNode image in imageList) {
                XmlElement elem = (XmlElement)image;
                string imageLocation = elem.InnerText;
                string xPos = "";
                string yPos = "";
                if (elem.HasAttributes) {
                    xPos = elem.Attributes["X"].InnerText;
                    yPos = elem.Attributes["Y"].InnerText;
                }
                // Keys are image paths, so each path may appear only once in the file;
                // WhiteboardSurface looks positions up by the full paths that GetImageFiles
                // returns.
                imagePositions.Add(imageLocation, new Point(Convert.ToDouble(xPos), Convert.ToDouble(yPos)));
            }
            return imagePositions;
        }

        public static StrokeCollection GetInkDisplay(string imagePath) {
            string storageLocation = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\ImageViewerControl";
            // The note file name joins the image's flattened folder path with its base name, as
            // ExpandedImage saves it, so images of the same name in different folders keep apart.
            string fileName = FileFolderChecker.ReturnPathAsName(Path.GetDirectoryName(imagePath)) + Path.GetFileNameWithoutExtension(imagePath);
            string locationOnSystem = storageLocation + "\\\\" + fileName + ".Ink";
            // A missing .Ink file yields null rather than an empty collection, and
            // AddInkToImageInList tests for null before showing any ink.
            if (System.IO.File.Exists(locationOnSystem)) {
                FileStream fs = new FileStream(locationOnSystem, FileMode.Open, FileAccess.Read);
                //load data into the stroke collection
                StrokeCollection strokes = new StrokeCollection(fs);

                fs.Close();
                return strokes;
            } else {
                return null;
            }
        }
        public static List<string> GetFolderListing(string path) {
            string folder = path + "\\\\folder.xml";
            List<string> folderList = new List<string>();
            if (File.Exists(folder)) {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(folder);
                XmlNodeList nodeList = doc.GetElementsByTagName("Folder");
                foreach (XmlNode node in nodeList) {
                    XmlElement elem = (XmlElement)node;
                    folderList.Add(elem.InnerText);
                }
                return folderList;
            } else {
                // With no folder.xml yet, an empty file is created and a default listing is built:
                // every subfolder of My Pictures at any depth, followed by My Pictures itself as
                // the last entry.
                File.Create(folder).Close();
                folderList = new List<string>(Directory.GetDirectories(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), "*", SearchOption.AllDirectories));
                folderList.Add(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures));
                return folderList;
            }
        }

        public static void SaveFolderListing(List<string> folderList) {
            string path = FolderXML;
            XmlDocument doc = new XmlDocument();
            XmlElement elem = doc.CreateElement("ImageViewerControl");
            foreach (string folder in folderList) {
                XmlElement folderElem = doc.CreateElement("Folder");
                folderElem.InnerText = folder;
                elem.AppendChild(folderElem);
            }
            doc.AppendChild(elem);
            doc.Save(path);
        }

        /// <summary>
        /// AddFolder and RemoveFolder let controls that hold no window reference, such as
        /// FolderPreview, reach Window1.
        /// </summary>
        public static void AddFolder(string path) {
            ParentWindow.AddFolder(path);
        }

        internal static void RemoveFolder(string path) {
            ParentWindow.RemoveFolder(path);
        }
    }
}
