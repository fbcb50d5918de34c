/*
 * Runs a note editor control with a subject box, a read-only pane for earlier note HTML and an
 * editable HTML editor below it. LoadNote passes NoteArgs to load, which either turns the editor
 * into a single full-height pane for a new note or puts the stored HTML in the old-notes pane and
 * starts a fresh entry in the editor. When editable, each path adds a bold heading with the local
 * time and the login contact. Edits to the subject or the editor set the shared m_changed flag,
 * except while load is filling the controls. NoteText returns the editor HTML for new notes, and
 * otherwise the old-notes pane after merging the editor into it.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using PELDEBEX.Client.Global;
using DevExpress;
using System.IO;
using PELDEBEX.Client.Language;
using PELDEBEX.Library.CommonLibrary;
using PELDEBEX.Library.Editor;

namespace PELDEBEX.Client.Note.Provider.BuiltIn
{
    public sealed partial class ctrlNoteViewer : DevExpress.XtraEditors.XtraUserControl
    {
        /// <summary>
        /// Cleared while load sets the controls so that filling them from code does not mark the
        /// note as changed.
        /// </summary>
        private bool m_raiseChangeEvent = true;
        private string m_baseUrl;
        internal string NoteText
        {
            get
            {
                if (!m_isNew) 
                {
                    // The editor is merged into the old-notes pane before reading, so for existing
                    // notes the result is the pane's HTML, not the editor's.
                    m_ctrlOldNotes.Merge(m_ctrlHtmlEditor);
                    return m_ctrlOldNotes.Html;
                }
                return m_ctrlHtmlEditor.Html;
            }
        }
        internal string Subject
        {
            get
            {
                return this.m_txtSubject.Text;
            }
        }

        public string BaseUrl
        {
            get { return m_baseUrl; }
            private set { m_baseUrl = value; }
        }
        internal bool Changed
        {
            get
            {
                return m_changed;
            }
            set
            {
                m_changed = value;
            }
        }
        /// <summary>
        /// Starts true, so before any load NoteText returns the editor HTML.
        /// </summary>
        private bool m_isNew = true;
        public ctrlNoteViewer()
        {
            InitializeComponent();
            InitEvents();
            changeUILanguage();
            LanguageService.OnLanguageChanged += new LanguageChangedDlg(LanguageService_OnLanguageChanged);
        }

        private void InitEvents()
        {
            this.m_ctrlHtmlEditor.ContentChanged+=new Action<string>(m_ctrlHtmlEditor_ContentChanged);
            this.m_txtSubject.EditValueChanged += new EventHandler(m_txtSubject_EditValueChanged);
        }

        private void m_txtSubject_EditValueChanged(object sender, EventArgs e)
        {
            if (m_raiseChangeEvent)
                m_changed = true;
        }

        private void load(NoteArgs args)
        {
            // Turned back on at the end of load; the subject and HTML writes below would otherwise
            // set m_changed.
            m_raiseChangeEvent = false;
            m_ctrlHtmlEditor.ReadOnly = args.ReadOnly;
            HtmlTextItem htmlItem = new HtmlTextItem();
            if (!string.IsNullOrEmpty(args.Subject))
            {
                this.m_txtSubject.Text = args.Subject;
            }
            else this.m_txtSubject.Text = String.Empty;
            if (args.IsNew)
            {
                m_isNew = true;
                m_ctrlOldNotes.Visible = false;
                // For a new note the hidden old-notes pane gives up its space: the label moves to
                // its top, and the editor moves down by the subject box height and grows by the
                // pane's height, e.g. y 49 + 20 = 69 and height 237 + 217 = 454.
                m_lblInfo.Location = new System.Drawing.Point(m_lblSubject.Location.X, m_ctrlOldNotes.Location.Y);
                m_ctrlHtmlEditor.Location = new System.Drawing.Point(m_ctrlOldNotes.Location.X, m_ctrlOldNotes.Location.Y + m_txtSubject.Size.Height);
                m_ctrlHtmlEditor.Size = new System.Drawing.Size(m_ctrlHtmlEditor.Size.Width, m_ctrlHtmlEditor.Size.Height + m_ctrlOldNotes.Size.Height);
                m_ctrlHtmlEditor.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                m_lblInfo.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                if (!string.IsNullOrEmpty(args.HtmlFile))
                {
                    htmlItem.HtmlText = File.ReadAllText(args.HtmlFile);
                    htmlItem.BaseUrl = Path.GetDirectoryName(args.HtmlFile);
                    BaseUrl = htmlItem.BaseUrl;
                }
                else
                {
                    htmlItem.HtmlText = args.Body;
                    htmlItem.BaseUrl = null;
                    BaseUrl = htmlItem.BaseUrl;
                }
                
                if(!args.ReadOnly)
                {
                    string noteHtmlNew;
                    int posBodyEnd;
                    // Content that is already there gets a horizontal rule above the new heading,
                    // so the new entry is kept apart from it.
                    if (IsEmptyHtml(htmlItem.HtmlText)) 
                    {
                        noteHtmlNew = string.Format("<b>{0} - {1}</b><br/><br/>", DateTime.UtcNow.ToLocalTime(), Global.Global.LoginContact);
                    } else 
                    {
                        noteHtmlNew = string.Format("<hr><b>{0}{1} - {2}</b><br/><br/>", Environment.NewLine, DateTime.UtcNow.ToLocalTime(), Global.Global.LoginContact);
                    }
                    // The heading goes before the first closing body tag, found without regard to
                    // case; e.g. in "<html><body>x</body></html>" the tag is at 13, so the heading
                    // lands after "x". With no closing tag it is appended at the end.
                    posBodyEnd = htmlItem.HtmlText.ToLower().IndexOf("</body>");
                    if (posBodyEnd > -1) htmlItem.HtmlText = string.Format("{0}{1}{2}", htmlItem.HtmlText.Substring(0, posBodyEnd), noteHtmlNew, htmlItem.HtmlText.Substring(posBodyEnd));
                    else htmlItem.HtmlText = string.Format("{0}{1}", htmlItem.HtmlText, noteHtmlNew);
                }
                m_ctrlHtmlEditor.Html = htmlItem.HtmlText;
            }
            else 
            {
                m_isNew = false;
                if (!string.IsNullOrEmpty(args.HtmlFile))
                {
                    htmlItem.HtmlText = File.ReadAllText(args.HtmlFile);
                    htmlItem.BaseUrl = Path.GetDirectoryName(args.HtmlFile);
                    BaseUrl = htmlItem.BaseUrl;
                }
                else
                {
                    htmlItem.HtmlText = args.Body;
                    htmlItem.BaseUrl = null;
                    BaseUrl = htmlItem.BaseUrl;
                }
                m_ctrlOldNotes.Html = htmlItem.HtmlText;
                m_ctrlOldNotes.ReadOnly = true;
                if (!args.ReadOnly)
                {
                    // The stored content stays in the read-only pane, so the editor holds only the
                    // new entry's heading.
                    var noteHtmlNew = string.Format("<b>{0} - {1}</b><br/><br/>",DateTime.UtcNow.ToLocalTime(), Global.Global.LoginContact);
                    this.m_ctrlHtmlEditor.Html = noteHtmlNew;
                }
            }
            this.m_lblCreationDate.Text = args.CreationTime.ToLocalTime().ToString();
            m_raiseChangeEvent = true;
        }

        private static bool IsEmptyHtml(string htmlText)
        {
            // Empty when there is no text, or when "</body>" starts right after the six characters
            // of "<body>", e.g. "<body></body>" gives 0 + 6 == 6. The match is case-sensitive, and
            // text holding neither tag gives 5 against -1, so it is not empty.
            return string.IsNullOrEmpty(htmlText) || htmlText.IndexOf("<body>") + 6 == htmlText.IndexOf("</body>");
        }

        private void m_ctrlHtmlEditor_ContentChanged(string html)
        {
            if (m_raiseChangeEvent)
                m_changed = true;
        }
        private NoteArgs m_noteArgs;
        private void LanguageService_OnLanguageChanged(object sender, string newLanguage)
        {
            // The event can be raised off the UI thread, so the relabel is posted to the control's
            // thread with BeginInvoke.
            if (this.InvokeRequired) this.BeginInvoke(new changeUILanguageDlg(changeUILanguage));
            else changeUILanguage();
        }
        private delegate void changeUILanguageDlg();
        private void changeUILanguage()
        {
            // With the language service off, the label keeps its current text.
            if (!LanguageService.Enabled) return;
            this.m_lblCreationDate.Text = LanguageService.GetString("Form.Note.Provider.BuiltIn.ctrlNoteVeiwer.m_lblCreationDate");
        }

        public void ScrollToBottom()
        {
            this.m_ctrlHtmlEditor.ScrollToBottom();
        }

    }
}
