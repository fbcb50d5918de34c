using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Note.Action.EventArgs;
using PELDEBEX.Client.Framework.Note.Editor.EventArgs;
using PELDEBEX.Client.Language;
using PELDEBEX.Client.Note.Provider.BuiltIn;
using PELDEBEX.Library.Chilkat;
using PELDEBEX.Library.Editor;
using PELDEBEX.ServerCluster;
using PELDEBEX.ServerCluster.Common;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PELDEBEX.Client.Note.Provider.BuiltIn.Tests
{
    // Sets the host up as example/ does and drives the note windows through BuiltInNoteProvider.
    public class NoteProviderTests : IDisposable
    {
        private static readonly List<KeyValuePair<string, NewNoteEventArgs>> m_events = new List<KeyValuePair<string, NewNoteEventArgs>>();

        private readonly BuiltInNoteProvider m_provider;

        static NoteProviderTests()
        {
            Global.Global.TempPath = Path.Combine(Path.GetTempPath(), "NoteProviderTests");
            Global.Global.LoginUserId = Guid.NewGuid();
            Global.Global.LoginContact = "Tester";
            ServerProvider.Server = new InMemoryServer();
            LanguageService.ChangeLanguage("en-US");
            foreach (string key in new[] { "Note.Action.EventKeys.NewNote", "Note.Action.EventKeys.UpdateNote" })
                ModuleInfoCollection.DefaultModule.RegisterSupportedEvent(key, (sender, e) => m_events.Add(new KeyValuePair<string, NewNoteEventArgs>(key, (NewNoteEventArgs)e)));
        }

        public NoteProviderTests()
        {
            m_events.Clear();
            m_provider = new BuiltInNoteProvider();
        }

        public void Dispose()
        {
            foreach (Form form in NoteWindows())
                form.Dispose();
        }

        #region Helpers

        private static INoteDB NoteDB
        {
            get { return ServerProvider.Server.NoteDB; }
        }

        private static Form[] NoteWindows()
        {
            return Application.OpenForms.OfType<frmNoteViewer>().ToArray<Form>();
        }

        private static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        private static void Type(Form form, string text)
        {
            Find<SimpleEditor>(form, "m_ctrlHtmlEditor").Html += text;
        }

        private static string StoredHtml(Guid noteId)
        {
            return File.ReadAllText(MhtLib.ConvertMhtToHtml(NoteDB.Read(noteId, false).TempLoc, Global.Global.TempPath));
        }

        private Guid ComposeAndSave(string subject, string text, ComposeNewNoteArgs args = null)
        {
            args = args ?? new ComposeNewNoteArgs();
            args.Title = subject;
            m_provider.composeNewNote(args);
            Form form = NoteWindows().Single();
            Type(form, text);
            Find<Button>(form, "m_cmdOk").PerformClick();
            return m_events.First(e => e.Key == "Note.Action.EventKeys.NewNote").Value.Note.Id;
        }

        #endregion Helpers

        [Fact]
        public void ComposeNewNote_SavesSubjectHtmlAndRelations_AndRaisesNewNote()
        {
            EntityBase entity = new EntityBase { Id = Guid.NewGuid(), EntityType = ItemType.NOTE };

            Guid noteId = ComposeAndSave("Subject 1", "Hello", new ComposeNewNoteArgs { Entities = new List<EntityBase> { entity } });

            Assert.Empty(NoteWindows());
            Assert.Equal("Subject 1", NoteDB.Read(noteId, false).Note.Subject);
            Assert.Contains("Tester</b><br/><br/>Hello", StoredHtml(noteId));
            Assert.Equal(entity.Id, NoteDB.Read(noteId, false).ItemRelation.Single().LeftId);
        }
    }
}
