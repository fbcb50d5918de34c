/*
 * Hosts the note editor control with OK and Cancel buttons, and decides what happens to the note
 * when the window closes. LoadNote copies ids, related entities and the read-only flag before the
 * window is shown. Save either asks about an edit by another user, checks the note back in when
 * nothing changed, or writes the edited HTML as MHT, inserts it, reads it back and announces new
 * notes. Cancel checks a saved note back in and raises UpdateNote events. FormClosing calls one of
 * the two, depending on unsaved edits and the user's answer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using log4net;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.ServerCluster.Note;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Note.Editor.EventArgs;
using PELDEBEX.Client.Note.Editor;
using PELDEBEX.Client.Framework.Note.Action.EventArgs;

using System.Drawing.Printing;


using PELDEBEX.Client.Config;
using PELDEBEX.Client.Global;
using PELDEBEX.Client.Language;
using PELDEBEX.Library.CommonLibrary;
using PELDEBEX.Library.Chilkat;
using PELDEBEX.Library.FormLibrary;

namespace PELDEBEX.Client.Note.Provider.BuiltIn
{
    public sealed class frmNoteViewer : XtraForm
    {
        #region Private Class Members Declaration

        private SimpleButton m_cmdCancel;
        private SimpleButton m_cmdOk;
        private ctrlNoteViewer m_ctrlNoteViewer;
        private IList<EntityBase> m_entities;
        /// <summary>
        /// When true, closing skips the discard prompt; it starts as the read-only flag and is set
        /// after a successful insert or a Cancel click.
        /// </summary>
        private bool m_ifSafeToDiscard;
        /// <summary>
        /// True while Save is inserting, so a Save call made in that time takes the no-change
        /// branch and writes nothing.
        /// </summary>
        private bool m_ifSaving;
        /// <summary>
        /// Guid.Empty until the first save, when Insert's result replaces it; later saves read the
        /// stored note and raise no NewNote event.
        /// </summary>
        private Guid m_noteId;
        private EntityBase m_parentEntity;
        private EntityRelationType m_parentRelation;
        private Guid m_commentId;
        private DateTime m_createdOn;

        private static readonly IClientImpl m_appServer = ServerProvider.Server;

        private static readonly log4net.ILog m_logger =
            log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion Private Class Members Declaration

        // Required designer variable.
        private readonly IContainer components = null;

        #region Construction and Destruction

        /// <summary>
        /// The language subscription goes through the type, so it is static, and Dispose removes it
        /// so the service no longer references the form.
        /// </summary>
        public frmNoteViewer()
        {
            InitializeComponent();

            Config.Layout.InstanceOf().LoadLayout("Note", "frmNoteViewer", this);

            ChangeUILanguage();

            Load += frmNoteViewer_Load;
            FormClosing += frmNoteViewer_FormClosing;
            if (m_cmdOk != null) m_cmdOk.Click += m_cmdOk_Click;
            if (m_cmdCancel != null) m_cmdCancel.Click += m_cmdCancel_Click;

            LanguageService.OnLanguageChanged += LanguageService_OnLanguageChanged;
        }

        private void frmNoteViewer_Load(object sender, EventArgs e)
        {
            m_ctrlNoteViewer.ScrollToBottom();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                LanguageService.OnLanguageChanged -= LanguageService_OnLanguageChanged;
            }
            base.Dispose(disposing);
        }

        #endregion Construction and Destruction

        #region Method Members Declaration

        /// <summary>
        /// Must run before the window is shown. A read-only note disables OK and counts as safe to
        /// discard, so closing it never prompts.
        /// </summary>
        internal void LoadNote(NoteArgs args)
        {
            m_entities = args.Entities;
            m_parentEntity = args.ParentEntity;
            m_parentRelation = args.ParentRelation;
            m_ifSafeToDiscard = args.ReadOnly;
            if (m_cmdOk != null) m_cmdOk.Enabled = !args.ReadOnly;
            m_noteId = args.NoteId;
            m_createdOn = args.CreationTime.ToLocalTime();
            m_commentId = args.CommentId;

            m_ctrlNoteViewer.LoadNote(args);
        }

        private bool Save()
        {
            INoteDB noteDB = ServerProvider.Server.NoteDB;

            // Applies only to an editable note that has been saved. Yes returns true and lets the
            // window close without writing anything; No returns false and keeps it open.
            if (m_cmdOk.Enabled && m_noteId != Guid.Empty && noteDB.IsEditByOtherUser(m_noteId))
            {
                // 该笔记已经被他人修改过了.
                string strCaption = LanguageService.GetString("Message.frmNoteViewer.1");
                string strMsg = LanguageService.GetString("Message.frmNoteViewer.2");

                if (DialogResult.Yes == PELDEBEXMessageBox.Show(strMsg, strCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Warning))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else if (m_ifSaving || m_ctrlNoteViewer.Changed == false)
            {
                if (m_cmdOk.Enabled && m_noteId != Guid.Empty)
                {
                    noteDB.CheckIn(m_noteId);
                    NoteLong no = noteDB.Read(m_noteId, false);
                    if (no.NoteItemNew.Count > 0)
                    {
                        foreach (ItemNew it in no.NoteItemNew)
                        {
                            NewNoteEventArgs args = new NewNoteEventArgs(no.Note, it.UserId, it.IsKnown, it.IsRead,
                                                                         it.Timestamp);
                            ModuleInfoCollection.DefaultModule.RaiseSupportedEvent("Note.Action.EventKeys.UpdateNote",
                                                                                   null, args);
                        }
                    }
                    else
                    {
                        NewNoteEventArgs args = new NewNoteEventArgs(no.Note, Guid.Empty, false, true,
                                                                     DateTime.UtcNow);
                        ModuleInfoCollection.DefaultModule.RaiseSupportedEvent("Note.Action.EventKeys.UpdateNote", null,
                                                                               args);
                    }
                }
                return true;
            }

            try
            {
                m_ifSaving = true;
                Cursor = Cursors.WaitCursor;

                // The editor HTML and its base URL become an MHT file in the temporary folder,
                // which is then attached as the note's upload.
                HtmlTextItem htmlTextItem = new HtmlTextItem(m_ctrlNoteViewer.NoteText, m_ctrlNoteViewer.BaseUrl);

                string mhtFilePath = MhtLib.ConvertHtmlBodyToMht(htmlTextItem, Global.Global.TempPath);

                string subject = m_ctrlNoteViewer.Subject;

                // An existing note is re-read, so the fields not set below keep their stored
                // values.
                ServerCluster.Note.Note note = m_noteId == Guid.Empty
                                                   ? new ServerCluster.Note.Note()
                                                   : ServerProvider.Server.NoteDB.Read(m_noteId, false).Note;

                bool isNew = m_noteId == Guid.Empty;

                // The saved record always has the current user as owner and no checkout user.
                note.OwnerId = Global.Global.LoginUserId;
                note.Subject = subject;
                note.Id = m_noteId;
                note.CheckoutUserId = Guid.Empty;

                note.CommentId = m_commentId;
                note.BinaryFileId = Guid.Empty;

                NoteLong noteLong = new NoteLong {Note = note};

                #region 插入ItemRelation.

                // Each related entity gets a relation with the entity on the left and the note on
                // the right; with no entities ItemRelation is left unset.
                if (m_entities != null && m_entities.Count > 0)
                {
                    List<ItemRelation> relations = new List<ItemRelation>();

                    foreach (EntityBase eb in m_entities)
                    {
                        ItemRelation ir = new ItemRelation();

                         ir.Direction = ItemDirection.Right2Left;
                        ir.LeftType = eb.EntityType;
                        ir.LeftId = eb.Id;
                        ir.RightType = ItemType.NOTE;
                        relations.Add(ir);
                    }

                    noteLong.ItemRelation = relations.ToArray();
                }

                #endregion 插入ItemRelation.

                // A parent entity is sent only for the Duty relation type.
                if (m_parentEntity != null && m_parentRelation == EntityRelationType.Duty)
                    noteLong.ParentEntity = m_parentEntity;

                #region 插入ItemNew.

                ItemNew itemNew = new ItemNew();
                itemNew.UserId = Global.Global.LoginUserId;
                itemNew.Direction = ItemDirection.Right2Left;
                itemNew.ItemType = ItemType.NOTE;
                // Known only when the note is tied to at least one entity; ItemId is still
                // Guid.Empty for a new note.
                itemNew.IsKnown = m_entities != null && m_entities.Count > 0;
                itemNew.IsRead = false;
                itemNew.ItemId = m_noteId;

                #endregion 插入ItemNew.

                // The upload is tied to the first entity, or to none when the list is null or
                // empty.
                noteLong.FileUploadArgs = new FileUploadArgs((m_entities == null || m_entities.Count == 0) ? null : m_entities[0], BinaryFileUploadType.Mht, mhtFilePath);

                try
                {
                    // The returned id replaces m_noteId. The note and its ItemNew row are then
                    // re-read, so the event carries stored values such as the timestamp.
                    m_noteId = noteDB.Insert(noteLong, itemNew);
                    noteLong = noteDB.Read(m_noteId, false);
                    itemNew = m_appServer.ItemNewDB.Read(noteLong.Note.Id, itemNew.ItemType, itemNew.UserId,
                                                         itemNew.Direction);
                }
                catch (Exception ex)
                {
                    m_logger.Error("Failed to add note item!", ex);
                    // The finally block still resets the cursor and m_ifSaving; FormClosing turns
                    // this false into a cancelled close.
                    return false;
                }

                NewNoteEventArgs args = new NewNoteEventArgs(noteLong.Note, itemNew.UserId, itemNew.IsKnown, false,
                                                             itemNew.Timestamp);
                
                // Only a first save raises NewNote.
                if (isNew)
                    ModuleInfoCollection.DefaultModule.RaiseSupportedEvent("Note.Action.EventKeys.NewNote", null, args);

                // With Changed cleared and the form marked safe, the next FormClosing skips the
                // prompt and runs Cancel, which checks the note in.
                m_ctrlNoteViewer.Changed = false;
                m_ifSafeToDiscard = true;
            }
            finally
            {
                Cursor = Cursors.Default;
                m_ifSaving = false;
            }
            return true;
        }

        /// <summary>
        /// For a saved note, does what Save's no-change branch does but without checking that OK is
        /// enabled; a new note needs nothing. Exceptions are logged and shown and return false,
        /// which FormClosing turns into a cancelled close.
        /// </summary>
        private bool Cancel()
        {
            try
            {
                if (m_noteId != Guid.Empty)
                {
                    ServerProvider.Server.NoteDB.CheckIn(m_noteId);

                    NoteLong noteLong = m_appServer.NoteDB.Read(m_noteId, false);

                    if (noteLong.NoteItemNew.Count > 0)
                    {
                        foreach (ItemNew it in noteLong.NoteItemNew)
                        {
                            NewNoteEventArgs args = new NewNoteEventArgs(noteLong.Note, it.UserId, it.IsKnown, it.IsRead,
                                                                         it.Timestamp);
                            ModuleInfoCollection.DefaultModule.RaiseSupportedEvent("Note.Action.EventKeys.UpdateNote",
                                                                                   null, args);
                        }
                    }
                    else
                    {
                        NewNoteEventArgs args = new NewNoteEventArgs(noteLong.Note, Guid.Empty, false, true,
                                                                     DateTime.UtcNow);
                        ModuleInfoCollection.DefaultModule.RaiseSupportedEvent("Note.Action.EventKeys.UpdateNote", null,
                                                                               args);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                m_logger.Error(ex);
                PELDEBEXMessageBox.Show(ex.Message);
                return false;
            }
        }

        #endregion Method Members Declaration

        #region Event Handler Declaration

        /// <summary>
        /// Prompts only when edits exist and the form is not marked safe: Yes saves, No runs
        /// Cancel, and the third choice keeps the window open. Otherwise Cancel runs and its result
        /// is ignored. The layout is stored only when the close goes ahead.
        /// </summary>
        private void frmNoteViewer_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!m_ifSafeToDiscard && m_ctrlNoteViewer.Changed)
            {
                string strMsg = LanguageService.GetString("Form.Note.Provider.BuiltIn.frmNoteViewer.Message.DiscardWarning.Text");
                string strCaption = LanguageService.GetString("Form.Note.Provider.BuiltIn.frmNoteViewer.Message.DiscardWarning.Title");

                DialogResult dialogResult = PELDEBEXMessageBox.Show(this, strMsg, strCaption, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);

                if (dialogResult == DialogResult.Yes)
                {
                    if (!Save())
                    {
                        e.Cancel = true;
                    }
                }
                else if (dialogResult == DialogResult.No)
                {
                    if (!Cancel())
                    {
                        e.Cancel = true;
                    }
                }
                else
                {
                    e.Cancel = true;
                }
            }
            else
            {
                Cancel();
            }
            
            if (!e.Cancel)
            {
                Config.Layout.InstanceOf().SaveLayout("Note", "frmNoteViewer", this);
            }
        }


        /// <summary>
        /// Close still passes through FormClosing, which runs Cancel when no unsaved edits remain.
        /// </summary>
        private void m_cmdOk_Click(object sender, EventArgs e)
        {
            bool result = Save();

            if (result)
                Close();
        }

        /// <summary>
        /// Marking the form safe stops FormClosing from prompting, and FormClosing then runs Cancel
        /// once more.
        /// </summary>
        private void m_cmdCancel_Click(object sender, EventArgs e)
        {
            Cancel();
            m_ifSafeToDiscard = true;
            Close();
        }

        #endregion Event Handler Declaration

        #region 实现语言更换

        private delegate void ChangeUILanguageDlg();

        /// <summary>
        /// The event may be raised off the UI thread, so the update is posted to the form's thread
        /// with BeginInvoke.
        /// </summary>
        private void LanguageService_OnLanguageChanged(object sender, string newLanguage)
        {
            if (InvokeRequired)
                BeginInvoke(new ChangeUILanguageDlg(ChangeUILanguage));
            else
                ChangeUILanguage();
        }

        private void ChangeUILanguage()
        {
            // With the service disabled, the designer's default texts remain.
            if (!LanguageService.Enabled) return;

            Text = LanguageService.GetString("Form.Note.Provider.BuiltIn.frmNoteViewer.Title");
            m_cmdOk.Text = LanguageService.GetString("Common.Button.Ok");
            m_cmdCancel.Text = LanguageService.GetString("Common.Button.Cancel");
        }

        #endregion 实现语言更换

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmNoteViewer));
            m_cmdOk = new DevExpress.XtraEditors.SimpleButton();
            m_cmdCancel = new DevExpress.XtraEditors.SimpleButton();
            m_ctrlNoteViewer = new ctrlNoteViewer();
            this.SuspendLayout();
            // 
            // m_cmdOk
            // 
            this.m_cmdOk.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.m_cmdOk.Location = new System.Drawing.Point(506, 552);
            this.m_cmdOk.Name = "m_cmdOk";
            this.m_cmdOk.Size = new System.Drawing.Size(75, 23);
            this.m_cmdOk.TabIndex = 1;
            this.m_cmdOk.Text = "&OK";
            // 
            // m_cmdCancel
            // 
            this.m_cmdCancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.m_cmdCancel.Location = new System.Drawing.Point(587, 552);
            this.m_cmdCancel.Name = "m_cmdCancel";
            this.m_cmdCancel.Size = new System.Drawing.Size(75, 23);
            this.m_cmdCancel.TabIndex = 1;
            this.m_cmdCancel.Text = "&Cancel";
            // 
            // m_ctrlNoteViewer
            // 
            this.m_ctrlNoteViewer.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left) | AnchorStyles.Right)));
            this.m_ctrlNoteViewer.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.m_ctrlNoteViewer.Appearance.Font = new System.Drawing.Font("Tahoma", 8F);
            this.m_ctrlNoteViewer.Appearance.Options.UseBackColor = true;
            this.m_ctrlNoteViewer.Appearance.Options.UseFont = true;
            this.m_ctrlNoteViewer.Location = new System.Drawing.Point(0, 0);
            this.m_ctrlNoteViewer.Name = "m_ctrlNoteViewer";
            this.m_ctrlNoteViewer.Size = new System.Drawing.Size(675, 587);
            this.m_ctrlNoteViewer.TabIndex = 0;
            // 
            // frmNoteViewer
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.ClientSize = new System.Drawing.Size(675, 587);
            this.Controls.Add(this.m_cmdCancel);
            this.Controls.Add(this.m_cmdOk);
            this.Controls.Add(this.m_ctrlNoteViewer);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmNoteViewer";
            this.Text = "Note viewer";
            this.ResumeLayout(false);

        }

        #endregion Windows Form Designer generated code
    }
}
