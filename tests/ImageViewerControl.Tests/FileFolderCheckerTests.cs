/*
 * Tests FileFolderChecker's static helpers against real folders under a fresh temporary root.
 * xUnit builds a new class instance for each test, so the constructor creates the root and Dispose
 * deletes it recursively with everything below it. Folder builds one named subfolder of files for
 * each case.
 */
using System;
using System.IO;
using Xunit;

namespace ImageViewerControl.Tests
{
    /// <summary>
    /// The folder rules that starting (job 1), adding a folder (job 2) and opening one (job 4)
    /// rest on.
    /// </summary>
    public class FileFolderCheckerTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits without hyphens, so repeated runs never share a root.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "ivc-" + Guid.NewGuid().ToString("N"));

        public FileFolderCheckerTests()
        {
            Directory.CreateDirectory(root);
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        /// <summary>
        /// Each file is written empty, so the checks below depend on file names alone.
        /// </summary>
        private string Folder(string name, params string[] files)
        {
            string folder = Path.Combine(root, name);
            Directory.CreateDirectory(folder);
            foreach (string file in files)
            {
                File.WriteAllText(Path.Combine(folder, file), "");
            }
            return folder;
        }

        [Fact]
        public void OnlyAFolderWithAnImageAtItsTopLevelCountsAsAnImageFolder()
        {
            Assert.False(FileFolderChecker.IsValidDirectory(Folder("empty")));
            Assert.False(FileFolderChecker.IsValidDirectory(Folder("notes", "a.txt", "b.doc")));
            Assert.True(FileFolderChecker.IsValidDirectory(Folder("pictures", "a.txt", "b.png")));
        }

        [Fact]
        public void ImagesAreFoundByExtensionInAnyCase()
        {
            string folder = Folder("mixed", "A.JPG", "b.Jpeg", "c.png", "d.bmp", "e.gif", "f.txt", "g.tif");
            var images = FileFolderChecker.GetImageFiles(folder).ConvertAll(Path.GetFileName);
            // Sorting removes any reliance on listing order, and ordinal order puts "A.JPG" first
            // because 'A' sorts below every lower-case letter.
            images.Sort(StringComparer.Ordinal);
            Assert.Equal(new[] { "A.JPG", "b.Jpeg", "c.png", "d.bmp", "e.gif" }, images);
            // Here the non-image "f.txt" is skipped and "A.JPG" is returned as the first image.
            Assert.Equal("A.JPG", Path.GetFileName(FileFolderChecker.GetFirstImagePath(Folder("one", "f.txt", "A.JPG"))));
            Assert.Null(FileFolderChecker.GetFirstImagePath(Folder("none", "f.txt")));
        }

        [Fact]
        public void APathIsFlattenedAsLayoutAndNoteFilesAreNamed()
        {
            Assert.Equal("PicsTrip", FileFolderChecker.ReturnPathAsName("C:\\Pics\\Trip"));
        }
    }
}
