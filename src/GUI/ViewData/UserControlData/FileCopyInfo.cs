/*
 * Pairs a source file path with a destination file path.
 */
namespace TachiFox.GUI.ViewData.UserControlData
{
    public class FileCopyInfo
    {
        public string SourceFilePath { get; set; }

        public string DestionationFilePath { get; set; }
    }
}
