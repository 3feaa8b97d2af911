// Stand-in for the host's dialog helper (CALVETIX.Visual.Dialogs.IPEDialogHelper): the file open dialog the plug-in uses.
using System.IO;
using System.Windows.Forms;

namespace CALVETIX.Visual.Dialogs
{
    public static class IPEDialogHelper
    {
        public class FileOpenParams
        {
            public FileOpenParams(string initialDirectory, string filter, int initialFilterIndex, bool allowMultiSelect, bool checkFileExists)
            {
                InitialDirectory = initialDirectory;
                Filter = filter;
                InitialFilterIndex = initialFilterIndex;
                AllowMultiSelect = allowMultiSelect;
                CheckFileExists = checkFileExists;
            }

            internal string InitialDirectory { get; }
            internal string Filter { get; }
            internal int InitialFilterIndex { get; }
            internal bool AllowMultiSelect { get; }
            internal bool CheckFileExists { get; }
        }

        /// <summary>The chosen file, or an empty string if the user cancelled. A file given as initial directory opens its folder.</summary>
        public static string AskForFile(FileOpenParams parameters)
        {
            using (var dialog = new OpenFileDialog())
            {
                dialog.InitialDirectory = File.Exists(parameters.InitialDirectory) ? Path.GetDirectoryName(parameters.InitialDirectory) : parameters.InitialDirectory;
                dialog.Filter = parameters.Filter;
                dialog.FilterIndex = parameters.InitialFilterIndex;
                dialog.Multiselect = parameters.AllowMultiSelect;
                dialog.CheckFileExists = parameters.CheckFileExists;
                return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : string.Empty;
            }
        }
    }
}
