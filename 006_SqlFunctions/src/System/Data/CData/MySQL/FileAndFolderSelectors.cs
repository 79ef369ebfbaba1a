/*
 * Two modal property-grid editors: one shows an open-file dialog and the other a folder browser.
 * Each returns the chosen path when the dialog ends with OK, and otherwise returns the incoming
 * value unchanged, so cancelling leaves the property as it was.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace System.Data.CData.MySQL {
    public class FileSelector : UITypeEditor {

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
            OpenFileDialog fileBrowserDialog = new OpenFileDialog();
            // Turning off the existence check lets a user type the name of a file that does not
            // exist yet and still get it back.
            fileBrowserDialog.CheckFileExists = false;

            DialogResult result = fileBrowserDialog.ShowDialog();

            if (result == DialogResult.OK) {
                return fileBrowserDialog.FileName;
            } else {
                return value;
            }
        }
    }

    /// <summary>
    /// Folder counterpart of FileSelector. It returns SelectedPath on OK.
    /// </summary>
    public class FolderSelector : UITypeEditor {

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
            FolderBrowserDialog fileBrowserDialog = new FolderBrowserDialog();

            DialogResult result = fileBrowserDialog.ShowDialog();

            if (result == DialogResult.OK) {
                return fileBrowserDialog.SelectedPath;
            } else {
                return value;
            }
        }
    }
}
