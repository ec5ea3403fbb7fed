using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Utilities.FileFolderDialog
{
    /// <summary>
    /// The file and folder choosers. Needs Windows Forms.
    /// </summary>
    public static class ChooseDialogTool
    {
        /// <summary>
        /// Lets the user pick files (filter in the "Text|*.ext" form; "" shows all); the paths
        /// chosen, none when cancelled.
        /// </summary>
        public static List<string> OpenSelectFileDialog(string filter = "", bool isMultiselect = false)
        {
            using (var dialog = new OpenFileDialog { Filter = string.IsNullOrEmpty(filter) ? "(*.*)|*.*" : filter, Multiselect = isMultiselect })
            {
                return dialog.ShowDialog() == DialogResult.OK ? dialog.FileNames.ToList() : new List<string>();
            }
        }

        public static List<string> OpenSelectFileDialog(bool isMultiselect)
        {
            return OpenSelectFileDialog("", isMultiselect);
        }

        /// <summary>
        /// Lets the user pick a folder, starting at selectedPath; null when cancelled.
        /// </summary>
        public static string OpenSelectFolderDialog(string selectedPath)
        {
            using (var dialog = new FolderBrowserDialog { SelectedPath = selectedPath ?? "" })
            {
                return dialog.ShowDialog() == DialogResult.OK ? dialog.SelectedPath : null;
            }
        }
    }
}
