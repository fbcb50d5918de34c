// Plays the PELDEBEX client's part for the built-in note provider: log-in data, server connection,
// language, the note events and a main window from which notes are written, opened and closed.
using System;
using System.IO;
using System.Windows.Forms;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Note.Action.EventArgs;
using PELDEBEX.Client.Framework.Note.Editor.EventArgs;
using PELDEBEX.Client.Language;
using PELDEBEX.Client.Note.Provider.BuiltIn;
using PELDEBEX.ServerCluster;

namespace NoteHost
{
    internal static class Program
    {
        /// <summary>
        /// Windows Forms needs a single-threaded apartment on the UI thread for the clipboard, drag
        /// and drop and the common dialogs.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            PELDEBEX.Client.Global.Global.TempPath = Path.Combine(Path.GetTempPath(), "NoteHost");
            PELDEBEX.Client.Global.Global.LoginUserId = Guid.NewGuid();
            PELDEBEX.Client.Global.Global.LoginContact = Environment.UserName;
            ServerProvider.Server = new InMemoryServer();
            LanguageService.ChangeLanguage("en-US");
            // Stored in Global before Application.Run, so code that reaches the main window
            // through Global finds it once the message loop starts.
            PELDEBEX.Client.Global.Global.FrmMain = new MainForm();
            Application.Run(PELDEBEX.Client.Global.Global.FrmMain);
        }
    }

    internal sealed class MainForm : Form
    {
        #region Private Class Members Declaration

        /// <summary>
        /// Created after both note events are registered, and serves every compose and view request
        /// from this window.
        /// </summary>
        private readonly BuiltInNoteProvider m_provider;
        private readonly TextBox m_txtTitle = new TextBox { Name = "m_txtTitle", Width = 200 };
        private readonly CheckBox m_chkDialog = new CheckBox { Text = "as dialog", AutoSize = true };
        private readonly CheckBox m_chkReadOnly = new CheckBox { Text = "read-only", AutoSize = true };
        private readonly ComboBox m_cboLanguage = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Items = { "en-US", "zh-CN" } };
        /// <summary>
        /// FormattingEnabled must be true for the Format handler in the constructor to fire. The
        /// list holds NewNoteEventArgs objects and shows each note's subject.
        /// </summary>
        private readonly ListBox m_lstNotes = new ListBox { Dock = DockStyle.Fill, FormattingEnabled = true };

        #endregion Private Class Members Declaration

        public MainForm()
        {
            Text = "Note host";
            Width = 720;
            Height = 400;
            Button cmdNew = new Button { Text = "New note", AutoSize = true };
            Button cmdCloseAll = new Button { Text = "Close all", AutoSize = true };
            FlowLayoutPanel bar = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            bar.Controls.AddRange(new Control[] { m_txtTitle, cmdNew, m_chkDialog, m_chkReadOnly, cmdCloseAll, m_cboLanguage });
            // The filling list is added before the top bar because Windows Forms docks later-added
            // controls first. Added the other way round, the list would spread under the bar.
            Controls.Add(m_lstNotes);
            Controls.Add(bar);
            // Set before SelectedIndexChanged is hooked, so this first selection does not load
            // en-US again after Main has loaded it.
            m_cboLanguage.SelectedIndex = 0;

            // The event data itself becomes the list item. ViewNote and OnUpdateNote cast items
            // back to NewNoteEventArgs and read its Note and Timestamp.
            ModuleInfoCollection.DefaultModule.RegisterSupportedEvent("Note.Action.EventKeys.NewNote", (sender, e) => m_lstNotes.Items.Add(e));
            ModuleInfoCollection.DefaultModule.RegisterSupportedEvent("Note.Action.EventKeys.UpdateNote", OnUpdateNote);
            m_provider = new BuiltInNoteProvider();

            cmdNew.Click += (sender, e) => ComposeNewNote();
            cmdCloseAll.Click += (sender, e) => m_provider.Close();
            // DropDownList allows only the listed strings, so the cast always gives en-US or
            // zh-CN.
            m_cboLanguage.SelectedIndexChanged += (sender, e) => LanguageService.ChangeLanguage((string)m_cboLanguage.SelectedItem);
            m_lstNotes.Format += (sender, e) => e.Value = ((NewNoteEventArgs)e.ListItem).Note.Subject;
            m_lstNotes.DoubleClick += (sender, e) => ViewNote();
        }

        private void ComposeNewNote()
        {
            ComposeNewNoteArgs args = new ComposeNewNoteArgs { Title = m_txtTitle.Text };
            if (m_chkDialog.Checked)
                m_provider.onComposeNewNoteDialog(args);
            else
                m_provider.composeNewNote(args);
        }

        private void ViewNote()
        {
            // SelectedItem is null when nothing is selected, for example after a double-click on
            // the empty part of the list.
            NewNoteEventArgs item = (NewNoteEventArgs)m_lstNotes.SelectedItem;
            if (item == null)
                return;
            // The time kept from the NewNote event becomes the creation time. The read-only box is
            // read at the moment of opening.
            ViewNoteArgs args = new ViewNoteArgs { NoteItemId = item.Note.Id, CreationTime = item.Timestamp, ReadOnly = m_chkReadOnly.Checked, Subject = item.Note.Subject };
            if (m_chkDialog.Checked)
                m_provider.viewNoteDialog(args);
            else
                m_provider.viewNote(args);
        }

        // Shows a note's new subject; the list keeps the time that the NewNote event gave.
        private void OnUpdateNote(object sender, EventArgs e)
        {
            NewNoteEventArgs update = (NewNoteEventArgs)e;
            // Every matching entry is replaced, not just the first. With no match, the list is
            // left as it is.
            for (int i = 0; i < m_lstNotes.Items.Count; i++)
            {
                NewNoteEventArgs item = (NewNoteEventArgs)m_lstNotes.Items[i];
                if (item.Note.Id == update.Note.Id)
                    m_lstNotes.Items[i] = new NewNoteEventArgs(update.Note, Guid.Empty, false, false, item.Timestamp);
            }
        }
    }
}
