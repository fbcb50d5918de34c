// Stand-in for the PELDEBEX client that loads the note provider: the NoteProvider type it calls,
// its event data, its event bus, its server connection, its log-in data, layouts and language strings.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using PELDEBEX.Client.Framework.Note.Editor.EventArgs;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.Client.Note.Editor
{
    public abstract class NoteProvider
    {
        public abstract void composeNewNote(ComposeNewNoteArgs args);
        public abstract void onComposeNewNoteDialog(ComposeNewNoteArgs args);
        public abstract void viewNote(ViewNoteArgs args);
        public abstract void viewNoteDialog(ViewNoteArgs args);
        public abstract void Close();
    }
}

namespace PELDEBEX.Client.Framework.Note.Editor.EventArgs
{
    public class ComposeNewNoteArgs
    {
        public IList<EntityBase> Entities { get; set; }
        public EntityBase ParentEntity { get; set; }
        public EntityRelationType ParentRelation { get; set; }
        public string Title { get; set; }
    }

    public class ViewNoteArgs
    {
        public Guid NoteItemId { get; set; }
        public Guid CommentId { get; set; }
        public string MSGFilePath { get; set; }
        public DateTime CreationTime { get; set; }
        public bool ReadOnly { get; set; }
        public string Subject { get; set; }
    }
}

namespace PELDEBEX.Client.Framework.Note.Action.EventArgs
{
    public class NewNoteEventArgs : System.EventArgs
    {
        public NewNoteEventArgs(ServerCluster.Note.Note note, Guid userId, bool isKnown, bool isRead, DateTime timestamp)
        {
            Note = note;
            Timestamp = timestamp;
        }

        public ServerCluster.Note.Note Note { get; }
        public DateTime Timestamp { get; }
    }
}

namespace PELDEBEX.Client.Framework
{
    public class ModuleInfoCollection
    {
        private readonly Dictionary<string, EventHandler> m_handlers = new Dictionary<string, EventHandler>();

        public static ModuleInfoCollection DefaultModule { get; } = new ModuleInfoCollection();

        public void RegisterSupportedEvent(string key, EventHandler handler)
        {
            m_handlers.TryGetValue(key, out EventHandler handlers);
            m_handlers[key] = handlers + handler;
        }

        public void RaiseSupportedEvent(string key, object sender, System.EventArgs args)
        {
            if (m_handlers.TryGetValue(key, out EventHandler handlers))
                handlers(sender, args);
        }
    }
}

namespace PELDEBEX.Client.Access.Proxy
{
    public interface IClientImpl
    {
        INoteDB NoteDB { get; }
        IItemNewDB ItemNewDB { get; }
    }

    public interface INoteDB
    {
        ServerCluster.Note.NoteLong Read(Guid id, bool checkOut);
        Guid Insert(ServerCluster.Note.NoteLong noteLong, ItemNew itemNew);
        void CheckIn(Guid id);
        bool IsEditByOtherUser(Guid id);
    }

    public interface IItemNewDB
    {
        ItemNew Read(Guid itemId, ItemType itemType, Guid userId, ItemDirection direction);
    }

    public static class ServerProvider
    {
        public static IClientImpl Server { get; set; }
    }
}

namespace PELDEBEX.Client.Global
{
    public static class Global
    {
        public static string TempPath { get; set; }
        public static Form FrmMain { get; set; }
        public static Guid LoginUserId { get; set; }
        public static string LoginContact { get; set; }
    }
}

namespace PELDEBEX.Client.Config
{
    public class Layout
    {
        private static readonly Layout m_instance = new Layout();

        private readonly Dictionary<string, Rectangle> m_bounds = new Dictionary<string, Rectangle>();

        public static Layout InstanceOf()
        {
            return m_instance;
        }

        public void LoadLayout(string module, string name, Form form)
        {
            // Given back once the form is loaded, so that its font scaling does not scale them again.
            if (m_bounds.TryGetValue(module + "/" + name, out Rectangle bounds))
                form.Load += (sender, e) => form.Bounds = bounds;
        }

        public void SaveLayout(string module, string name, Form form)
        {
            m_bounds[module + "/" + name] = form.Bounds;
        }
    }
}

namespace PELDEBEX.Client.Language
{
    public delegate void LanguageChangedDlg(object sender, string newLanguage);

    public static class LanguageService
    {
        private static readonly Dictionary<string, string> m_strings = new Dictionary<string, string>();

        public static event LanguageChangedDlg OnLanguageChanged;

        public static bool Enabled { get; private set; }

        // Loads Language/<language>.txt (key=value lines) beside the program and tells every listener.
        public static void ChangeLanguage(string language)
        {
            m_strings.Clear();
            foreach (string line in File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Language", language + ".txt")))
            {
                int pos = line.IndexOf('=');
                if (pos > 0)
                    m_strings[line.Substring(0, pos)] = line.Substring(pos + 1);
            }
            Enabled = true;
            OnLanguageChanged?.Invoke(null, language);
        }

        public static string GetString(string key)
        {
            return m_strings.TryGetValue(key, out string value) ? value : key;
        }
    }
}
