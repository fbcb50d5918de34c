namespace PELDEBEX.Client.Note.Provider.BuiltIn
{
    partial class ctrlNoteViewer
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private DevExpress.XtraEditors.LabelControl m_lblCreationDate;
        private bool m_changed;

        internal void LoadNote(NoteArgs args)
        {
            m_noteArgs = args;
            if (m_noteArgs != null) load(m_noteArgs);
        }

        #region Component Designer generated code

        private PELDEBEX.Library.Editor.SimpleEditor m_ctrlHtmlEditor;
        private DevExpress.XtraEditors.LabelControl m_lblSubject;
        private DevExpress.XtraEditors.TextEdit m_txtSubject;
        private DevExpress.XtraEditors.LabelControl m_lblInfo;
        private PELDEBEX.Library.Editor.SimpleEditor m_ctrlOldNotes;
        private DevExpress.XtraBars.PopupControlContainer popupControlContainer2;
        private DevExpress.XtraBars.PopupControlContainer popupControlContainer1; /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.m_lblCreationDate = new DevExpress.XtraEditors.LabelControl();
            this.m_ctrlHtmlEditor = new PELDEBEX.Library.Editor.SimpleEditor();
            this.m_lblSubject = new DevExpress.XtraEditors.LabelControl();
            this.m_txtSubject = new DevExpress.XtraEditors.TextEdit();
            this.m_lblInfo = new DevExpress.XtraEditors.LabelControl();
            this.m_ctrlOldNotes = new PELDEBEX.Library.Editor.SimpleEditor();
            this.popupControlContainer2 = new DevExpress.XtraBars.PopupControlContainer(this.components);
            this.popupControlContainer1 = new DevExpress.XtraBars.PopupControlContainer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.m_txtSubject.Properties)).BeginInit();
            this.m_ctrlOldNotes.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.popupControlContainer2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupControlContainer1)).BeginInit();
            this.SuspendLayout();
            // 
            // m_lblCreationDate
            // 
            this.m_lblCreationDate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_lblCreationDate.Location = new System.Drawing.Point(14, 559);
            this.m_lblCreationDate.Name = "m_lblCreationDate";
            this.m_lblCreationDate.Size = new System.Drawing.Size(43, 13);
            this.m_lblCreationDate.TabIndex = 6;
            this.m_lblCreationDate.Text = "Created:";
            // 
            // m_ctrlHtmlEditor
            // 
            this.m_ctrlHtmlEditor.AllowDrop = true;
            this.m_ctrlHtmlEditor.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_ctrlHtmlEditor.BackColor = System.Drawing.Color.Transparent;
            this.m_ctrlHtmlEditor.Html = "<html><head></head><BODY></BODY></html>";
            this.m_ctrlHtmlEditor.Location = new System.Drawing.Point(0, 301);
            this.m_ctrlHtmlEditor.Name = "m_ctrlHtmlEditor";
            this.m_ctrlHtmlEditor.ReadOnly = false;
            this.m_ctrlHtmlEditor.Size = new System.Drawing.Size(687, 237);
            this.m_ctrlHtmlEditor.TabIndex = 7;
            // 
            // m_lblSubject
            // 
            this.m_lblSubject.Location = new System.Drawing.Point(14, 23);
            this.m_lblSubject.Name = "m_lblSubject";
            this.m_lblSubject.Size = new System.Drawing.Size(40, 13);
            this.m_lblSubject.TabIndex = 8;
            this.m_lblSubject.Text = "Subject:";
            // 
            // m_txtSubject
            // 
            this.m_txtSubject.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_txtSubject.Location = new System.Drawing.Point(91, 20);
            this.m_txtSubject.Name = "m_txtSubject";
            this.m_txtSubject.Size = new System.Drawing.Size(574, 20);
            this.m_txtSubject.TabIndex = 9;
            // 
            // m_lblInfo
            // 
            this.m_lblInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_lblInfo.Location = new System.Drawing.Point(14, 282);
            this.m_lblInfo.Name = "m_lblInfo";
            this.m_lblInfo.Size = new System.Drawing.Size(113, 13);
            this.m_lblInfo.TabIndex = 11;
            this.m_lblInfo.Text = "Insert your notes here:";
            // 
            // m_ctrlOldNotes
            // 
            this.m_ctrlOldNotes.AllowDrop = true;
            this.m_ctrlOldNotes.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_ctrlOldNotes.BackColor = System.Drawing.Color.Transparent;
            this.m_ctrlOldNotes.Controls.Add(this.popupControlContainer2);
            this.m_ctrlOldNotes.Controls.Add(this.popupControlContainer1);
            this.m_ctrlOldNotes.Html = "<html><head></head><BODY></BODY></html>";
            this.m_ctrlOldNotes.Location = new System.Drawing.Point(0, 49);
            this.m_ctrlOldNotes.Name = "m_ctrlOldNotes";
            this.m_ctrlOldNotes.ReadOnly = true;
            this.m_ctrlOldNotes.Size = new System.Drawing.Size(687, 217);
            this.m_ctrlOldNotes.TabIndex = 12;
            // 
            // popupControlContainer2
            // 
            this.popupControlContainer2.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.popupControlContainer2.Location = new System.Drawing.Point(381, 245);
            this.popupControlContainer2.Name = "popupControlContainer2";
            this.popupControlContainer2.Size = new System.Drawing.Size(44, 40);
            this.popupControlContainer2.TabIndex = 12;
            this.popupControlContainer2.Visible = false;
            // 
            // popupControlContainer1
            // 
            this.popupControlContainer1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.popupControlContainer1.Location = new System.Drawing.Point(373, 237);
            this.popupControlContainer1.Name = "popupControlContainer1";
            this.popupControlContainer1.Size = new System.Drawing.Size(44, 40);
            this.popupControlContainer1.TabIndex = 7;
            this.popupControlContainer1.Visible = false;
            // 
            // ctrlNoteViewer
            // 
            this.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.Appearance.Font = new System.Drawing.Font("Tahoma", 8F);
            this.Appearance.Options.UseBackColor = true;
            this.Appearance.Options.UseFont = true;
            this.Controls.Add(this.m_ctrlOldNotes);
            this.Controls.Add(this.m_lblInfo);
            this.Controls.Add(this.m_txtSubject);
            this.Controls.Add(this.m_lblSubject);
            this.Controls.Add(this.m_ctrlHtmlEditor);
            this.Controls.Add(this.m_lblCreationDate);
            this.Name = "ctrlNoteViewer";
            this.Size = new System.Drawing.Size(687, 589);
            ((System.ComponentModel.ISupportInitialize)(this.m_txtSubject.Properties)).EndInit();
            this.m_ctrlOldNotes.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.popupControlContainer2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupControlContainer1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
