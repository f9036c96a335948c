/*
 * Provides one wizard page for the A2L export: two text boxes take a mandatory export file name
 * and an optional source A2L file name, and a grid lists information objects, each row carrying
 * its IObjectBase in Tag. CheckFile validates both names, normalises them and writes them back to
 * their text box, project-relative where the input was relative. The Enter and Leave handlers keep
 * the last accepted text and restore it when validation fails. Grid edits reach the data model
 * through data accessors inside write transactions, but only while enableDataModelUpdate is true;
 * checking a row or changing its module runs ConfigureInformation without a dialog, and the
 * Configure button opens the parameter dialog.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TorneTec.Hbc.Data;
using torneTec.EIF.GUI.Definitions.Interfaces;
using System.Linq;
using System.Text.RegularExpressions;
using System.IO;
using torneTec.EIF.Tools.Palladion.Application;
using System.Drawing;

namespace torneTec.EIF.GUI.Exporter.A2L
{
    public partial class ConfigDialogCtrlA2L : UserControl, IFWizChildControls
    {
        #region Set/Get

        /// <summary>
        /// Gives code outside the control the grid and its columns; the handlers here cast each
        /// row's Tag to IObjectBase, so every row added must carry one.
        /// </summary>
        public DataGridView DataGridViewA2LInformation
        {
            get { return dataGridViewA2LInformation; }
        }
        public DataGridViewCheckBoxColumn ColSelected
        {
            get { return ColumnSelected; }
        }
        public DataGridViewTextBoxColumn ColInformationType
        {
            get { return ColumnInformationType; }
        }
        public DataGridViewComboBoxColumn ColSWModule
        {
            get { return ColumnSWModule; }
        }
        public DataGridViewButtonColumn ColConfig
        {
            get { return ColumnConfig; }
        }

        #endregion

        #region Private Members

        // Dialog title
        private string dlgTitle = "Exporter Configuration Manager";

        /// <summary>
        /// Accessors for the Enabled, SWModule and EntityTypeName members, looked up once in the
        /// constructor and applied to the object in a row's Tag.
        /// </summary>
        private IDataAccessor<bool> datEnabled;
        private IDataAccessor<string> datSWModule;
        private IDataAccessor<string> datEntityTypeName;
        private Access access;
        /// <summary>
        /// Set to Space by the KeyDown handler so that the content click the grid raises for the
        /// same key press does not toggle or open a second time; every content click resets it to
        /// None.
        /// </summary>
        private Keys pressedKey;

        // Check for enable/disable data model update
        public bool enableDataModelUpdate;
        /// <summary>
        /// Removed from the entity type name before it is passed to the parameter dialog, so
        /// "torneTec_EIF_Exporter_File_A2L_X" becomes "X".
        /// </summary>
        readonly string if_data_types_prefix = "torneTec_EIF_Exporter_File_A2L_";
        /// <summary>
        /// Last accepted export text, taken on Enter and restored by Leave when validation fails.
        /// </summary>
        private string oldExportFilename = "";
        /// <summary>
        /// Last accepted source text, with the same Enter and Leave roles as the export one.
        /// </summary>
        private string oldSourceFilename = "";
        /// <summary>
        /// Used by CheckFile to anchor relative paths at the project folder.
        /// </summary>
        private IFGUILibrary ifGUILib;

        #endregion

        /// <summary>
        /// The access object must be stored before anything else, since the accessor lookups below
        /// and every later transaction go through it.
        /// </summary>
        public ConfigDialogCtrlA2L(Access access)
        {
            this.access = access;
            InitializeComponent();
            // While the control is hidden, both Leave handlers skip validation, because they test
            // Visible.
            this.Visible = false;

            // Accessors are resolved by member name; the names must match the data model's
            // members.
            this.datEnabled = this.access.DataAspect.GetDataAccessor<bool>("Enabled");
            this.datSWModule = this.access.DataAspect.GetDataAccessor<string>("SWModule");
            this.datEntityTypeName = this.access.DataAspect.GetDataAccessor<string>("EntityTypeName");


            // Get gui library to get the project folder
            torneTec.EIF.Object.Object confGUILibObj = torneTec.EIF.Object.Object.CreateObject<torneTec.EIF.Object.Object>("torneTec.EIF.GuiConfiguration");
            ifGUILib = confGUILibObj.GetInterface<IFGUILibrary>();
        }

        /// <summary>
        /// The two text boxes are the page's controls, with two default values that are both null.
        /// </summary>
        public void GetControls(out Control[] controls, out object[] defValues)
        {
            controls = new Control[] { textBoxExportFileName, textBoxSourceFileName };
            defValues = new object[2];
        }

        /// <summary>
        /// Prefixes the given text, so "A2L" gives "Configure A2L".
        /// </summary>
        public string GetStepName(string text)
        {
            return "Configure " + text;
        }

        /// <summary>
        /// Checks the mandatory export name first and then the optional source name, stopping at
        /// the first failure with invalidCtrl set and pageParams left null. On success CheckFile
        /// has already rewritten both text boxes, so the dictionary holds the normalised names.
        /// Only true or false is returned here, never null.
        /// </summary>
        public Nullable<bool> GetValidatedParams(out object pageParams, out Control invalidCtrl, bool showMessages)
        {
            invalidCtrl = null;
            pageParams = null;

            string retError = "";
            if (!CheckFile(textBoxExportFileName.Text, false, out retError))
            {
                if (showMessages)
                {
                    MessageBox.Show(retError, dlgTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                invalidCtrl = textBoxExportFileName;
                return false;
            }

            if (!CheckFile(textBoxSourceFileName.Text, true, out retError))
            {
                if (showMessages)
                {
                    MessageBox.Show(retError, dlgTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                invalidCtrl = textBoxSourceFileName;
                return false;
            }

            Dictionary<string, object> dlgParams = new Dictionary<string, object>();
            // Keys are the controls' Name values, "textBoxExportFileName" and
            // "textBoxSourceFileName".
            dlgParams.Add(textBoxExportFileName.Name, textBoxExportFileName.Text);
            dlgParams.Add(textBoxSourceFileName.Name, textBoxSourceFileName.Text);
            pageParams = dlgParams;

            // Replays a SWModule value change for every row, so each row's module is written to
            // the data model and ConfigureInformation runs without a dialog; the handler does
            // nothing while enableDataModelUpdate is false.
            for (int i = 0; i < dataGridViewA2LInformation.RowCount; i++)
            {
                DataGridViewCellEventArgs ea = new DataGridViewCellEventArgs(ColumnSWModule.Index, i);
                this.dataGridViewA2LInformation_CellValueChanged(this, ea);
            }

            return true;
        }

        /// <summary>
        /// The id is the GUID of the runtime type, so a derived control gets its own id.
        /// </summary>
        public string GetHelpID()
        {
            return this.GetType().GUID.ToString();
        }

        /// <summary>
        /// allowEmpty also selects the mode. False checks an export name, which is required and
        /// must be writable; true checks a source name, which may be empty but must exist and end
        /// in ".a2l". On success the normalised path is written back to the matching text box.
        /// </summary>
        private bool CheckFile(string fileName, bool allowEmpty, out string retError)
        {
            retError = "";
            // Surrounding blanks are removed and forward slashes become backslashes, so "
            // out/x.a2l " becomes "out\x.a2l".
            fileName = fileName.Trim();
            fileName = fileName.Replace("/", "\\");

			if(!allowEmpty)
		    {
			    if (string.IsNullOrEmpty(fileName))
			    {
				    retError = "Please specify an Export filename.";
				    return false;
			    }
		    }
		    else {
				if(string.IsNullOrEmpty(fileName))
				{
					return true;
				}
		    }

            // Retrieves the fileName without directory
            string file = fileName.Substring(fileName.LastIndexOf("\\") + 1).Trim();

            // Only the part after the last backslash is tested, so "C:x.a2l" fails on its colon
            // while "C:\x.a2l" passes.
            if (regexInvalidFileNameChars.IsMatch(file))
            {
			    string errorStart = "The Export filename '" + file;
			    if (allowEmpty)
			    {
				    errorStart = "The Source A2L filename '" + file;
			    }
                retError = errorStart + "' contains characters that are not allowed for file names. A file name must not contain one of the following characters: \\ / : * ? \" < > |.";
                return false;
            }

            string dir="";

			// Source mode: an empty name has already returned true above, so a name is present
			// here.
			if (allowEmpty)//test en lecture
			{
				// The test is case-insensitive, so "Data.A2L" passes.
				if (!fileName.ToLower().EndsWith(".a2l"))
				{
					retError = "The Source A2L filename '" + fileName + "' has an invalid extension. Only files with \".a2l\" extension are allowed.";
					return false;
				}

                try
                {
                    // Retrieves the directory (mandatory)
                    dir = fileName.Substring(0, fileName.LastIndexOf("\\") + 1).Trim();
                    // FixPath merges repeated separators and always ends the directory with a
                    // backslash.
                    dir = FixPath(dir);
                    bool isProjectPath = false;

                    // The trailing backslash matters: Uri.MakeRelativeUri treats the last segment
                    // of a base without one as a file name and would produce a wrong relative
                    // path.
                    string projPath = ifGUILib.GetProjectFolder() + "\\";

                    // if relative path

                    if (dir.StartsWith(".") || (!dir.StartsWith("\\") && (dir.IndexOf(":") != 1)))
                    {
                        // A directory counts as relative when it starts with "." or when it
                        // neither starts with "\" nor has a colon at index 1. A bare "x.a2l" gives
                        // an empty directory, counts as relative and is looked up in the project
                        // folder; "C:\a\" and "\\srv\s\" stay absolute.
                        dir = projPath + dir;
                        isProjectPath = true;
                    }
                    // Resolves "." and ".." segments, so "C:\p\..\q\" becomes "C:\q\".
                    dir = Path.GetFullPath(dir);

                    if (!File.Exists(dir + file))
                    {
                        retError = "The Source A2L filename '" + fileName + "' was not found. Please select an existing A2L file.";
                        return false;
                    }

                    // Make relative path to project path if necessary
                    if (isProjectPath)
                    {
                        // With project "C:\p\", the directory "C:\p\sub\" gives "sub/" and then
                        // "sub\", the project folder itself gives "" (bare file name), and
                        // "C:\other\" gives "..\other\". UnescapeDataString turns escapes such as
                        // "%20" back into spaces.
                        Uri projuri = new Uri(projPath, UriKind.Absolute);
                        Uri uri = new Uri(dir, UriKind.Absolute);
                        Uri relativeUri = projuri.MakeRelativeUri(uri);
                        dir = Uri.UnescapeDataString(relativeUri.ToString()).Replace('/', '\\');
                    }

                    textBoxSourceFileName.Text = (dir + file).Replace('/', '\\');

                }
                catch (Exception ex)
                {
                    // Any failure while resolving or comparing the directory is reported as an
                    // invalid path, with the exception text appended.
                    retError = "The Source A2L file '" + fileName + "' has not a valid directory path. " + ex.Message;
                    return false;
                }
             
                return true;
            }
		
		
            // A name ending in a separator, such as "C:\out\", leaves an empty file part.
            if (string.IsNullOrEmpty(file))
            {
                retError = "Please specify an Export filename.";
                return false;
            }

            // Holds the absolute directory for the disk checks, while dir may become the
            // project-relative form shown in the text box.
            string dirNoTronque = "";

            try
            {
                // Retrieves the directory if any (optional)
                dir = fileName.Substring(0, fileName.LastIndexOf("\\") + 1).Trim();
                dirNoTronque = dir;

                // A bare export name has no directory, so it is not anchored to the project
                // folder; the disk checks further down are skipped and the bare name is accepted.
                if (!string.IsNullOrEmpty(dir))
                {
                    dir = FixPath(dir);
                    bool isProjectPath = false;

                    string projPath = ifGUILib.GetProjectFolder() + "\\";

                    // if relative path
                    if (dir.StartsWith(".") || (!dir.StartsWith("\\") && (dir.IndexOf(":") != 1)))
                    {
                        dir = projPath + dir;
                        isProjectPath = true;
                    }

                    dir = Path.GetFullPath(dir);
                    // The absolute form is kept here before dir is possibly made relative below.
                    dirNoTronque = dir;

                    // Make relative path to project path if necessary
                    if (isProjectPath)
                    {
                        Uri projuri = new Uri(projPath, UriKind.Absolute);
                        Uri uri = new Uri(dir, UriKind.Absolute);
                        Uri relativeUri = projuri.MakeRelativeUri(uri);
                        dir = Uri.UnescapeDataString(relativeUri.ToString()).Replace('/', '\\');
                    }
                }
            }
            catch (Exception ex)
            {
                retError = "The Export file '" + fileName + "' has not a valid directory path. " + ex.Message;
                return false;
            }
            // The name shown in the text box may be relative; the one below is always absolute and
            // is used for disk access.
            string textBoxFileName = (dir + file).Replace('/', '\\');
            string pathAndFilename = dirNoTronque + file;

            // Test to know if the directory exist and if it is a valid directory
            if (!string.IsNullOrEmpty(dir))
            {
                // An existing directory gets a write test; a missing one gets a create test
                // further down.
                if (Directory.Exists(dirNoTronque))
                {
                    try
                    {
                        // Opening in append mode and closing tests that the file can be written
                        // there. Only a file that this test created is deleted again; an export
                        // file that already existed stays.
                        bool existed = File.Exists(pathAndFilename);
                        // Append mode creates a missing file and leaves an existing one untouched,
                        // so an existing export file keeps its content.
                        StreamWriter sw = new StreamWriter(pathAndFilename, true);
                        sw.Close();
                        if (!existed)
                        {
                            File.Delete(pathAndFilename);
                        }
                    }
                    catch (Exception ex)
                    {
                        retError = "The Export file path '" + dir + "' is not a valid directory path. " + ex.Message;
                        return false;
                    }

                    // OK
                    textBoxExportFileName.Text = textBoxFileName;
                    return true;
                }

                // Most handlers below append the exception text to this prefix; a few replace it.
                retError = "The Export file path '" + dir + "' is not a valid directory path. ";

                try
                {
                    // Creating and deleting the directory checks the path is creatable. If
                    // creation succeeds the highest level it created is removed again with all
                    // below it, so nothing is left behind, and the method still returns true.
                    DirectoryInfo created = new DirectoryInfo(dirNoTronque);
                    // With only "C:\out" existing and dirNoTronque "C:\out\a\b\", the loop stops
                    // at "C:\out\a", so the delete below removes both "a" and "b".
                    while (created.Parent != null && !created.Parent.Exists)
                    {
                        created = created.Parent;
                    }
                    Directory.CreateDirectory(dirNoTronque);
                    // On success the directory is gone again, so a missing export directory passes
                    // validation without being left on disk.
                    created.Delete(true);
                }
                catch (PathTooLongException ex)
                {
                    // The more specific IOException subtypes must be caught before IOException
                    // itself, or the later catches would be unreachable and fail to compile.
                    retError += ex.Message;
                    return false;
                }
                catch (DirectoryNotFoundException ex)
                {
                    retError = ex.Message;
                    return false;
                }
                catch (DriveNotFoundException ex)
                {
                    retError += ex.Message;
                    return false;
                }
                catch (FileNotFoundException ex)
                {
                    retError += ex.Message;
                    return false;
                }
                catch (IOException ex)
                {
                    retError += ex.Message;
                    return false;
                }
                catch (UnauthorizedAccessException ex)
                {
                    retError = ex.Message;
                    return false;
                }
                catch (ArgumentException ex)
                {
                    retError += ex.Message;
                    return false;
                }
                catch (NotSupportedException ex)
                {
                    retError = "The Export file path '" + dir + "' contains a colon character (:) that is not part of a drive label (ex: \"C:\\\")." + ex.Message;
                    return false;

                }
                catch (Exception ex)
                {
                    retError += ex.Message;
                    return false;
                }
            }

            // Reached when there is no directory part; the bare file name is accepted without any
            // disk check.
            textBoxExportFileName.Text = textBoxFileName;
            return true;

        }
		/// <summary>
		/// Splits on runs of slashes or backslashes, drops blank pieces, and joins the rest with a
		/// backslash after each piece, so "a//b\ \c" becomes "a\b\c\" and "" becomes "". Pieces are
		/// kept untrimmed. A leading "\\srv\share" comes back as "\\srv\share\"; "C:\x" gives
		/// "C:\x\".
		/// </summary>
		public static string FixPath(string dir)
        {
            string directory = "";
            Regex regex = new Regex(@"[\\\/]+", RegexOptions.Compiled);
            string[] files = regex.Split(dir);
            foreach (string file in files)
            {
                if (!string.IsNullOrEmpty(file.Trim()))
                {
                    directory += file + "\\";
                }
            }
            // A leading "\\" is restored for UNC paths, and a single leading "\" for rooted ones,
            // since splitting removed them; a path holding a colon keeps neither.
            if (dir.Trim().StartsWith(@"\\") && !dir.Contains(@":"))
            {
                directory = @"\\" + directory;
            }
            else if (dir.Trim().StartsWith(@"\") && !dir.Contains(@":"))
            {
                directory = @"\" + directory;
            }
            return directory;
        }

        /// <summary>
        /// Calling the Enter handler first takes the current text as the restore value, so the
        /// Leave call after the dialog can revert. The dialog is prefilled with the file part only
        /// if it has no invalid characters, and with the directory only if it exists.
        /// </summary>
        private void buttonExportFileNameOpen_Click(object sender, EventArgs e)
        {
            textBoxExportFileName_Enter(null, null);

            string file = textBoxExportFileName.Text;
            int nDirSep = file.LastIndexOf("\\") + 1;
            string strFileName = file.Substring(nDirSep).Trim();
            string strDir = file.Substring(0, nDirSep).Trim();
            if (regexInvalidFileNameChars.IsMatch(strFileName))
            {
                strFileName = "";
            }
            if (!Directory.Exists(strDir))
            {
                strDir = "";
            }

            SaveFileDialog d = new SaveFileDialog();

            d.RestoreDirectory = true;
            d.CheckPathExists = true;
            d.DefaultExt = ".a2l";
            d.Filter = "ASAP2 File (*.a2l)|*.a2l|All files (*.*)|*.*";
            d.FileName = strFileName;
            d.InitialDirectory = strDir;

            if (DialogResult.OK == d.ShowDialog(this))
            {
                textBoxExportFileName.Text = d.FileName;
                // A chosen name goes through the same validation as typed text; Leave checks only
                // when the control is visible and the text changed.
                textBoxExportFileName_Leave(null, null);
            }
        }


        /// <summary>
        /// Works like the export button but with an open dialog; although "All files" can be
        /// picked, a name without the ".a2l" extension is then rejected by the Leave validation.
        /// </summary>
        private void buttonSourceFileNameOpen_Click(object sender, EventArgs e)
        {
            textBoxSourceFileName_Enter(null, null);

            string file = textBoxSourceFileName.Text;
            int nDirSep = file.LastIndexOf("\\") + 1;
            string strFileName = file.Substring(nDirSep).Trim();
            string strDir = file.Substring(0, nDirSep).Trim();
            if (regexInvalidFileNameChars.IsMatch(strFileName))
            {
                strFileName = "";
            }
            if (!Directory.Exists(strDir))
            {
                strDir = "";
            }

            OpenFileDialog d = new OpenFileDialog();

            d.RestoreDirectory = true;
            d.CheckPathExists = true;
            d.DefaultExt = ".a2l";
            d.Filter = "ASAP2 File (*.a2l)|*.a2l|All files (*.*)|*.*";
            d.FileName = strFileName;
            d.InitialDirectory = strDir;

            if (DialogResult.OK == d.ShowDialog(this))
            {
                textBoxSourceFileName.Text = d.FileName;
                textBoxSourceFileName_Leave(null, null);
            }
        }

        /// <summary>
        /// Set focus to dataGridViewA2LInformation or "Export filename" of the configuration panel
        /// </summary>
        private void dataGridViewA2LInformation_VisibleChanged(object sender, EventArgs e)
        {
            // Whenever this control becomes visible, focus ends on the export text box with its
            // text selected.
            if (this.Visible == true)
            {
                //set focus to configured A2L-Information
                this.ActiveControl = dataGridViewA2LInformation;
                this.ActiveControl = textBoxExportFileName;
                textBoxExportFileName.SelectAll();
            }
        }

        /// <summary>
        /// handle control is activate by mouse or tab navigation
        /// </summary>
        private void dataGridViewA2LInformation_Enter(object sender, EventArgs e)
        {
            // Restores the normal highlight colours when the grid gains focus.
            dataGridViewA2LInformation.DefaultCellStyle.SelectionBackColor = SystemColors.Highlight;
            dataGridViewA2LInformation.DefaultCellStyle.SelectionForeColor = SystemColors.HighlightText;
        }

        /// <summary>
        /// handle control is deactivate
        /// </summary>
        private void dataGridViewA2LInformation_Leave(object sender, EventArgs e)
        {
            // Without focus the selected row loses its highlight; a disabled grid is also drawn in
            // grey.
            if (dataGridViewA2LInformation.Enabled == true)
            {
                dataGridViewA2LInformation.DefaultCellStyle.SelectionBackColor = SystemColors.Control;
                dataGridViewA2LInformation.DefaultCellStyle.SelectionForeColor = this.ForeColor;
                dataGridViewA2LInformation.DefaultCellStyle.BackColor = SystemColors.Window;
                dataGridViewA2LInformation.DefaultCellStyle.ForeColor = this.ForeColor;
            }
            else
            {
                dataGridViewA2LInformation.DefaultCellStyle.SelectionBackColor = SystemColors.Control;
                dataGridViewA2LInformation.DefaultCellStyle.SelectionForeColor = SystemColors.GrayText;
                dataGridViewA2LInformation.DefaultCellStyle.BackColor = SystemColors.Control;
                dataGridViewA2LInformation.DefaultCellStyle.ForeColor = SystemColors.GrayText;
            }
        }

        /// <summary>
        /// Setting the cell value raises CellValueChanged, which stores Enabled when model updates
        /// are on; a checked row is then configured without a dialog.
        /// </summary>
        private void SelectCheckBox(int rowIndex, bool selected)
        {
            //selected state changed
            dataGridViewA2LInformation.Rows[rowIndex].Cells[ColumnSelected.Index].Value = selected;
            if (selected)
            {
                ConfigureInformation(rowIndex, false);
            }
        }

        private void OpenIFDataConfig(int rowIndex)
        {
            ConfigureInformation(rowIndex, true);
        }

        /// <summary>
        /// Reads the object's member names in a read transaction and drops the five bookkeeping
        /// names; Except also removes duplicates. Only when members remain is the parameter dialog
        /// built. It is shown only if showConfDialog is true and is disposed in both cases.
        /// AutoInstall = false keeps Windows Forms from installing its synchronization context when
        /// controls are created.
        /// </summary>
        private void ConfigureInformation(int rowIndex, bool showConfDialog)
        {
            WindowsFormsSynchronizationContext.AutoInstall = false;
            IObjectBase ifData = (IObjectBase)dataGridViewA2LInformation.Rows[rowIndex].Tag;

            IAccessTransaction tr = this.access.TransactionAspect.StartReadTransaction();
            IEnumerable<string> lstrMemberNames =
                this.access.DataAspect.GetDataAccessor<IEnumerable<string>>("DataAccessorNames").GetValue(ifData)
                    .Except(new string[] { "DataAccessorNames", "EntityTypeName", "IsDeleted", "Enabled", "SWModule" });
            this.access.TransactionAspect.EndReadTransaction(tr);

            if (lstrMemberNames.Any())
            {
                Application.DoEvents();

                tr = this.access.TransactionAspect.StartReadTransaction();
                string strEntityTypeName = this.datEntityTypeName.GetValue(ifData);
                this.access.TransactionAspect.EndReadTransaction(tr);

                // The dialog gets the type name without the prefix and the module currently chosen
                // in the row.
                IFDATAParamsDialog dlgParams = new IFDATAParamsDialog(lstrMemberNames, strEntityTypeName.Replace(if_data_types_prefix, ""), access, ifData, (String)dataGridViewA2LInformation.Rows[rowIndex].Cells[this.ColSWModule.Index].Value);
                if (showConfDialog)
                {
                    dlgParams.ShowDialog(this);
                }
                dlgParams.Dispose();

                Application.DoEvents();
            }
        }

        /// <summary>
        /// Header clicks and a grid without a current row are ignored.
        /// </summary>
        private void dataGridViewA2LInformation_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if ((e.RowIndex < 0) || (dataGridViewA2LInformation.CurrentRow == null))
            {
                return;
            }

            // The clicked row's edited value holds the check box's new state, also while the
            // grid is still editing the cell.
            bool selected = (bool)dataGridViewA2LInformation.Rows[e.RowIndex].Cells[ColumnSelected.Index].EditedFormattedValue;

            // After a space press the key handler has already acted, so this click only resets
            // pressedKey.
            if (pressedKey != Keys.Space)
            {
                if (dataGridViewA2LInformation.Columns[e.ColumnIndex].Index == this.ColSelected.Index)
                {
                    SelectCheckBox(e.RowIndex, selected);
                    // Ending the edit commits the check box state to the cell at once.
                    dataGridViewA2LInformation.EndEdit();
                }
                if (dataGridViewA2LInformation.Columns[e.ColumnIndex].Index == this.ColConfig.Index)
                {
                    OpenIFDataConfig(e.RowIndex);
                }
            }
            pressedKey = Keys.None;
        }

        /// <summary>
        /// Space on the check box column flips the committed Value, unlike the click path, which
        /// reads the edited value; space on the Configure column opens the dialog.
        /// </summary>
        private void dataGridViewA2LInformation_KeyDown(object sender, KeyEventArgs e)
        {
            if (dataGridViewA2LInformation.CurrentRow == null)
            {
                return;
            }

            if (e.KeyCode == Keys.Space)
            {
                if (dataGridViewA2LInformation.CurrentCell.ColumnIndex == this.ColSelected.Index)
                {
                    bool selected = !(bool)dataGridViewA2LInformation.CurrentRow.Cells[ColumnSelected.Index].Value;
                    SelectCheckBox(dataGridViewA2LInformation.CurrentRow.Index, selected);
                }
                if (dataGridViewA2LInformation.CurrentCell.ColumnIndex == this.ColConfig.Index)
                {
                    OpenIFDataConfig(dataGridViewA2LInformation.CurrentRow.Index);
                }
                pressedKey = Keys.Space;
            }
        }

        /// <summary>
        /// Writes the Selected column to Enabled and the SWModule column to SWModule in one write
        /// transaction; other columns change nothing. A module change also reconfigures the row
        /// without a dialog, after the transaction has ended.
        /// </summary>
        private void dataGridViewA2LInformation_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // A negative row index comes from the header row.
            if (e.RowIndex < 0)
            {
                return; //column header
            }

            if (!enableDataModelUpdate)
            {
                return;
            }

            bool imported = false;

            IObjectBase ifData = (IObjectBase)dataGridViewA2LInformation.Rows[e.RowIndex].Tag;

            IAccessTransaction tr = this.access.TransactionAspect.StartWriteTransaction(true);
            if (dataGridViewA2LInformation.Columns[e.ColumnIndex].Index == this.ColSelected.Index)
            {
                this.datEnabled.SetValue(ifData, (Boolean)dataGridViewA2LInformation.Rows[e.RowIndex].Cells[e.ColumnIndex].Value);
            }
            if (dataGridViewA2LInformation.Columns[e.ColumnIndex].Index == this.ColSWModule.Index)
            {
                this.datSWModule.SetValue(ifData, (String)dataGridViewA2LInformation.Rows[e.RowIndex].Cells[e.ColumnIndex].Value);
                imported = true;
            }
            this.access.TransactionAspect.EndWriteTransaction(tr);

            if (imported)
            {
                ConfigureInformation(e.RowIndex, false);
            }

            Application.DoEvents();
        }

        /// <summary>
        /// Committing at once makes check box and combo box edits raise CellValueChanged
        /// immediately rather than when the cell is left.
        /// </summary>
        private void dataGridViewA2LInformation_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            //commit checkbox changes directly
            if (dataGridViewA2LInformation.IsCurrentCellDirty)
            {
                dataGridViewA2LInformation.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        /// <summary>
        /// Get the old Export filename before data manipulation with mouse.
        /// </summary>
        private void textBoxExportFileName_Enter(object sender, EventArgs e)
        {
            // Also called directly by the browse button to take the restore value before the
            // dialog.
            oldExportFilename = textBoxExportFileName.Text;
        }

        /// <summary>
        /// Check if Export filename is valid
        /// </summary>
        private void textBoxExportFileName_Leave(object sender, EventArgs e)
        {
            // Nothing is checked while hidden or when the text is unchanged. On success CheckFile
            // may have rewritten the text, so the normalised form becomes the new restore value.
            if ((this.Visible == true) && (textBoxExportFileName.Text != oldExportFilename))
            {
                string retError = "";
                if (!CheckFile(textBoxExportFileName.Text, false, out retError))
                {
                    MessageBox.Show(retError, dlgTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    textBoxExportFileName.Text = oldExportFilename;
                }
                else
                {
                    oldExportFilename = textBoxExportFileName.Text;
                }
            }
        }

        /// <summary>
        /// Get the old Source A2L filename before data manipulation with mouse.
        /// </summary>
        private void textBoxSourceFileName_Enter(object sender, EventArgs e)
        {
            // Also called directly by the browse button to take the restore value before the
            // dialog.
            oldSourceFilename = textBoxSourceFileName.Text;
        }

        /// <summary>
        /// Check if Source A2L filename is valid
        /// </summary>
        private void textBoxSourceFileName_Leave(object sender, EventArgs e)
        {
            // Same pattern as the export box, but in source mode, so an emptied box is accepted.
            if ((this.Visible == true) && (textBoxSourceFileName.Text != oldSourceFilename))
            {
                string retError = "";
                if (!CheckFile(textBoxSourceFileName.Text, true, out retError))
                {
                    MessageBox.Show(retError, dlgTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    textBoxSourceFileName.Text = oldSourceFilename;
                }
                else
                {
                    oldSourceFilename = textBoxSourceFileName.Text;
                }
            }
        }
    }
}
