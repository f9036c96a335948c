using System.Text.RegularExpressions;
namespace torneTec.EIF.GUI.Exporter.A2L
{
    partial class ConfigDialogCtrlA2L
    {
        /// <summary> 
        /// Erforderliche Designervariable.
        /// </summary> 
        private System.ComponentModel.IContainer components = null;

        static Regex regexInvalidFileNameChars = new Regex("[" + Regex.Escape("\\/:*?\"<>|") + "]", RegexOptions.Compiled);

        /// <summary> 
        /// Verwendete Ressourcen bereinigen.
        /// </summary> 
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigDialogCtrlA2L));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            this.labelDescription = new System.Windows.Forms.Label();
            this.buttonExportFileNameOpen = new System.Windows.Forms.Button();
            this.textBoxExportFileName = new System.Windows.Forms.TextBox();
            this.labelExportFileName = new System.Windows.Forms.Label();
            this.groupBoxInformation = new System.Windows.Forms.GroupBox();
            this.dataGridViewA2LInformation = new System.Windows.Forms.DataGridView();
            this.ColumnSelected = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.ColumnInformationType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnSWModule = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.ColumnConfig = new System.Windows.Forms.DataGridViewButtonColumn();
            this.labelSourceFileName = new System.Windows.Forms.Label();
            this.textBoxSourceFileName = new System.Windows.Forms.TextBox();
            this.buttonSourceFileNameOpen = new System.Windows.Forms.Button();
            this.groupBoxInformation.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewA2LInformation)).BeginInit();
            this.SuspendLayout();
            // 
            // labelDescription
            // 
            this.labelDescription.Location = new System.Drawing.Point(0, 236);
            this.labelDescription.Name = "labelDescription";
            this.labelDescription.Size = new System.Drawing.Size(478, 39);
            this.labelDescription.TabIndex = 7;
            this.labelDescription.Text = resources.GetString("labelDescription.Text");
            // 
            // buttonExportFileNameOpen
            // 
            this.buttonExportFileNameOpen.Location = new System.Drawing.Point(448, 0);
            this.buttonExportFileNameOpen.Name = "buttonExportFileNameOpen";
            this.buttonExportFileNameOpen.Size = new System.Drawing.Size(32, 20);
            this.buttonExportFileNameOpen.TabIndex = 2;
            this.buttonExportFileNameOpen.Text = "...";
            this.buttonExportFileNameOpen.UseVisualStyleBackColor = true;
            this.buttonExportFileNameOpen.Click += new System.EventHandler(this.buttonExportFileNameOpen_Click);
            // 
            // textBoxExportFileName
            // 
            this.textBoxExportFileName.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.textBoxExportFileName.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystem;
            this.textBoxExportFileName.Location = new System.Drawing.Point(110, 0);
            this.textBoxExportFileName.Name = "textBoxExportFileName";
            this.textBoxExportFileName.Size = new System.Drawing.Size(332, 20);
            this.textBoxExportFileName.TabIndex = 1;
            this.textBoxExportFileName.Enter += new System.EventHandler(this.textBoxExportFileName_Enter);
            this.textBoxExportFileName.Leave += new System.EventHandler(this.textBoxExportFileName_Leave);
            // 
            // labelExportFileName
            // 
            this.labelExportFileName.AutoSize = true;
            this.labelExportFileName.Location = new System.Drawing.Point(0, 3);
            this.labelExportFileName.Name = "labelExportFileName";
            this.labelExportFileName.Size = new System.Drawing.Size(82, 13);
            this.labelExportFileName.TabIndex = 0;
            this.labelExportFileName.Text = "Export filename:";
            // 
            // groupBoxInformation
            // 
            this.groupBoxInformation.Controls.Add(this.dataGridViewA2LInformation);
            this.groupBoxInformation.Location = new System.Drawing.Point(2, 56);
            this.groupBoxInformation.Name = "groupBoxInformation";
            this.groupBoxInformation.Size = new System.Drawing.Size(476, 177);
            this.groupBoxInformation.TabIndex = 6;
            this.groupBoxInformation.TabStop = false;
            this.groupBoxInformation.Text = "Additional information to integrate in the exported A2L file";
            // 
            // dataGridViewA2LInformation
            // 
            this.dataGridViewA2LInformation.AllowUserToAddRows = false;
            this.dataGridViewA2LInformation.AllowUserToDeleteRows = false;
            this.dataGridViewA2LInformation.AllowUserToResizeRows = false;
            this.dataGridViewA2LInformation.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridViewA2LInformation.BorderStyle = System.Windows.Forms.BorderStyle.None;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewA2LInformation.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridViewA2LInformation.ColumnHeadersHeight = 24;
            this.dataGridViewA2LInformation.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dataGridViewA2LInformation.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnSelected,
            this.ColumnInformationType,
            this.ColumnSWModule,
            this.ColumnConfig});
            this.dataGridViewA2LInformation.GridColor = System.Drawing.SystemColors.ControlLight;
            this.dataGridViewA2LInformation.Location = new System.Drawing.Point(6, 24);
            this.dataGridViewA2LInformation.MultiSelect = false;
            this.dataGridViewA2LInformation.Name = "dataGridViewA2LInformation";
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            this.dataGridViewA2LInformation.RowHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.dataGridViewA2LInformation.RowHeadersVisible = false;
            this.dataGridViewA2LInformation.RowTemplate.DefaultCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridViewA2LInformation.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridViewA2LInformation.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewA2LInformation.Size = new System.Drawing.Size(464, 147);
            this.dataGridViewA2LInformation.TabIndex = 0;
            this.dataGridViewA2LInformation.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewA2LInformation_CellContentClick);
            this.dataGridViewA2LInformation.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewA2LInformation_CellValueChanged);
            this.dataGridViewA2LInformation.CurrentCellDirtyStateChanged += new System.EventHandler(this.dataGridViewA2LInformation_CurrentCellDirtyStateChanged);
            this.dataGridViewA2LInformation.VisibleChanged += new System.EventHandler(this.dataGridViewA2LInformation_VisibleChanged);
            this.dataGridViewA2LInformation.Enter += new System.EventHandler(this.dataGridViewA2LInformation_Enter);
            this.dataGridViewA2LInformation.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dataGridViewA2LInformation_KeyDown);
            this.dataGridViewA2LInformation.Leave += new System.EventHandler(this.dataGridViewA2LInformation_Leave);
            // 
            // ColumnSelected
            // 
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.ColumnSelected.DefaultCellStyle = dataGridViewCellStyle3;
            this.ColumnSelected.HeaderText = "";
            this.ColumnSelected.MinimumWidth = 24;
            this.ColumnSelected.Name = "ColumnSelected";
            this.ColumnSelected.Width = 24;
            // 
            // ColumnInformationType
            // 
            this.ColumnInformationType.HeaderText = "Information type";
            this.ColumnInformationType.Name = "ColumnInformationType";
            this.ColumnInformationType.ReadOnly = true;
            this.ColumnInformationType.Width = 180;
            // 
            // ColumnSWModule
            // 
            this.ColumnSWModule.HeaderText = "Software Module";
            this.ColumnSWModule.Name = "ColumnSWModule";
            this.ColumnSWModule.Width = 200;
            // 
            // ColumnConfig
            // 
            this.ColumnConfig.HeaderText = "Configure";
            this.ColumnConfig.Name = "ColumnConfig";
            this.ColumnConfig.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.ColumnConfig.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.ColumnConfig.Text = "...";
            this.ColumnConfig.UseColumnTextForButtonValue = true;
            this.ColumnConfig.Width = 56;
            // 
            // labelSourceFileName
            // 
            this.labelSourceFileName.AutoSize = true;
            this.labelSourceFileName.Location = new System.Drawing.Point(0, 28);
            this.labelSourceFileName.Name = "labelSourceFileName";
            this.labelSourceFileName.Size = new System.Drawing.Size(108, 13);
            this.labelSourceFileName.TabIndex = 3;
            this.labelSourceFileName.Text = "Source A2L filename:";
            // 
            // textBoxSourceFileName
            // 
            this.textBoxSourceFileName.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.textBoxSourceFileName.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystem;
            this.textBoxSourceFileName.Location = new System.Drawing.Point(110, 25);
            this.textBoxSourceFileName.Name = "textBoxSourceFileName";
            this.textBoxSourceFileName.Size = new System.Drawing.Size(332, 20);
            this.textBoxSourceFileName.TabIndex = 4;
            this.textBoxSourceFileName.Enter += new System.EventHandler(this.textBoxSourceFileName_Enter);
            this.textBoxSourceFileName.Leave += new System.EventHandler(this.textBoxSourceFileName_Leave);
            // 
            // buttonSourceFileNameOpen
            // 
            this.buttonSourceFileNameOpen.Location = new System.Drawing.Point(448, 25);
            this.buttonSourceFileNameOpen.Name = "buttonSourceFileNameOpen";
            this.buttonSourceFileNameOpen.Size = new System.Drawing.Size(32, 20);
            this.buttonSourceFileNameOpen.TabIndex = 5;
            this.buttonSourceFileNameOpen.Text = "...";
            this.buttonSourceFileNameOpen.UseVisualStyleBackColor = true;
            this.buttonSourceFileNameOpen.Click += new System.EventHandler(this.buttonSourceFileNameOpen_Click);
            // 
            // ConfigDialogCtrlA2L
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.textBoxSourceFileName);
            this.Controls.Add(this.textBoxExportFileName);
            this.Controls.Add(this.buttonSourceFileNameOpen);
            this.Controls.Add(this.labelDescription);
            this.Controls.Add(this.buttonExportFileNameOpen);
            this.Controls.Add(this.groupBoxInformation);
            this.Controls.Add(this.labelExportFileName);
            this.Controls.Add(this.labelSourceFileName);
            this.Name = "ConfigDialogCtrlA2L";
            this.Size = new System.Drawing.Size(480, 275);
            this.groupBoxInformation.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewA2LInformation)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private System.Windows.Forms.Label labelDescription;
        private System.Windows.Forms.Button buttonExportFileNameOpen;
        private System.Windows.Forms.TextBox textBoxExportFileName;
        private System.Windows.Forms.Label labelExportFileName;
        private System.Windows.Forms.GroupBox groupBoxInformation;
        private System.Windows.Forms.DataGridView dataGridViewA2LInformation;
        private System.Windows.Forms.Label labelSourceFileName;
        private System.Windows.Forms.TextBox textBoxSourceFileName;
        private System.Windows.Forms.Button buttonSourceFileNameOpen;
        private System.Windows.Forms.DataGridViewCheckBoxColumn ColumnSelected;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnInformationType;
        private System.Windows.Forms.DataGridViewComboBoxColumn ColumnSWModule;
        private System.Windows.Forms.DataGridViewButtonColumn ColumnConfig;
    }
}
