// Stand-in for iWiiBoard.exe, the companion program that ImageViewerControl needs beside it
// (Window1.CheckFileExit shuts the program down without it). The real companion cannot be had
// here, so this program only exists to stand in that place and does nothing when run.
namespace iWiiBoard
{
    static class Program
    {
        static void Main()
        {
        }
    }
}
