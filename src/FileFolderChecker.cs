/*
 * Filters a folder's top-level files by image extension and turns folder paths into flat name
 * fragments for storage file names. IsValidImageExtension is the single test behind
 * IsValidDirectory, GetImageFiles and GetFirstImagePath, and none of them looks into subfolders.
 */
using System.IO;
using System.Collections.Generic;
using System.Text;

namespace ImageViewerControl {
    class FileFolderChecker {

        public static bool IsValidDirectory(string path) {
            // A folder with no files returns false at once; otherwise it is valid as soon as one
            // file has an image extension.
            string[] files = Directory.GetFiles(path);
            bool hasFiles = false;
            bool hasImage = false;

            if (files.Length > 0) {
                hasFiles = true;
            } else {
                return false;
            }

            foreach (string file in files) {
                if (IsValidImageExtension(file)) {
                    hasImage = true;
                    break;
                }
            }

            if (hasFiles && hasImage) {
                return true;
            } else {
                return false;
            }
        }

        public static List<string> GetImageFiles(string path) {
            string[] files = Directory.GetFiles(path);
            List<string> fileList = new List<string>();

            foreach (string file in files) {
                if (IsValidImageExtension(file)) {
                    fileList.Add(file);
                }
            }
            return fileList;
        }

        public static bool IsValidImageExtension(string file) {
            // Lower-casing makes the match case-insensitive, so A.JPG passes; a name with no
            // extension gives an empty string and fails.
            string extension = Path.GetExtension(file).ToLower();
            if (extension == ".jpg" || extension == ".png" || extension == ".bmp" || extension == ".jpeg" || extension == ".gif") {
                return true;
            } else {
                return false;
            }
        }

        public static string GetFirstImagePath(string folderPath) {
            string[] files = Directory.GetFiles(folderPath, "*", System.IO.SearchOption.TopDirectoryOnly);
            foreach (string file in files) {
                if (IsValidImageExtension(file)) {
                    return file;
                }
            }
            return null;
        }

        public static string ReturnPathAsName(string folderPath) {
            // Drops each segment that contains a colon and joins the rest with no separator:
            // C:\Photos\Trips splits into C:, Photos and Trips, and returns PhotosTrips.
            string[] folderArray = folderPath.Split('\\');
            StringBuilder sb = new StringBuilder();
            foreach(string subfolder in folderArray) {
                if (!subfolder.Contains(":")) {
                    sb.Append(subfolder);
                }
            }
            return sb.ToString();
        }
    }
}
