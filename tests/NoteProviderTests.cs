/*
 * xUnit tests that set the client's global state up once, as the example host does, then open note
 * windows through BuiltInNoteProvider and work them through their named controls. They check what
 * the server stored, who holds each note and which note events were raised. Each test instance
 * reloads en-US, clears the event record and makes a new provider, and Dispose removes the windows
 * a test left open. Parallel runs are switched off for the assembly because all tests share the
 * login globals, the server, the event record and Application.OpenForms.
 */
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
using PELDEBEX.Library.CommonLibrary;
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
        /// <summary>
        /// Records every NewNote and UpdateNote raise in order, with its key. It is static because
        /// the recorders are registered only once, and it is cleared by each test's constructor.
        /// </summary>
        private static readonly List<KeyValuePair<string, NewNoteEventArgs>> m_events = new List<KeyValuePair<string, NewNoteEventArgs>>();

        private readonly BuiltInNoteProvider m_provider;

        /// <summary>
        /// Runs once for all tests, and the recorders stay on the shared DefaultModule.
        /// </summary>
        static NoteProviderTests()
        {
            Global.Global.TempPath = Path.Combine(Path.GetTempPath(), "NoteProviderTests");
            Global.Global.LoginUserId = Guid.NewGuid();
            Global.Global.LoginContact = "Tester";
            ServerProvider.Server = new InMemoryServer();
            foreach (string key in new[] { "Note.Action.EventKeys.NewNote", "Note.Action.EventKeys.UpdateNote" })
                ModuleInfoCollection.DefaultModule.RegisterSupportedEvent(key, (sender, e) => m_events.Add(new KeyValuePair<string, NewNoteEventArgs>(key, (NewNoteEventArgs)e)));
        }

        /// <summary>
        /// xUnit makes a new instance for each test, so this runs before every test. Loading en-US
        /// undoes any earlier switch to zh-CN.
        /// </summary>
        public NoteProviderTests()
        {
            LanguageService.ChangeLanguage("en-US");
            m_events.Clear();
            m_provider = new BuiltInNoteProvider();
        }

        /// <summary>
        /// Closes what the test left open, so the next test's NoteWindows().Single() finds only its
        /// own window.
        /// </summary>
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

        /// <summary>
        /// Searches nested controls by Name. A missing or differently typed control throws.
        /// </summary>
        private static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// Appends rather than replaces, as if typed after what the window already shows.
        /// </summary>
        private static void Type(Form form, string text)
        {
            Find<SimpleEditor>(form, "m_ctrlHtmlEditor").Html += text;
        }

        /// <summary>
        /// Reads with checkOut false, so the note's holder is left unchanged, then turns the MHT
        /// copy into an HTML file under TempPath.
        /// </summary>
        private static string StoredHtml(Guid noteId)
        {
            return File.ReadAllText(MhtLib.ConvertMhtToHtml(NoteDB.Read(noteId, false).TempLoc, Global.Global.TempPath));
        }

        /// <summary>
        /// Single() fails unless compose opened exactly one window. The id comes from the last
        /// NewNote event, so OK must raise that event before PerformClick returns.
        /// </summary>
        private Guid ComposeAndSave(string subject, string text, ComposeNewNoteArgs args = null)
        {
            args = args ?? new ComposeNewNoteArgs();
            args.Title = subject;
            m_provider.composeNewNote(args);
            Form form = NoteWindows().Single();
            Type(form, text);
            Find<Button>(form, "m_cmdOk").PerformClick();
            return m_events.Last(e => e.Key == "Note.Action.EventKeys.NewNote").Value.Note.Id;
        }

        private Form View(Guid noteId, bool readOnly = false)
        {
            m_provider.viewNote(new ViewNoteArgs { NoteItemId = noteId, CreationTime = DateTime.UtcNow, ReadOnly = readOnly, Subject = "Existing" });
            return NoteWindows().Single();
        }

        private static Guid CheckoutUser(Guid noteId)
        {
            return NoteDB.Read(noteId, false).Note.CheckoutUserId;
        }

        // Runs the action and answers every message box that it shows; returns how many it showed.
        private static int Answer(DialogResult answer, Action action)
        {
            int asked = 0;
            // A Windows Forms timer ticks on this thread, and the loop of a modal form opened by
            // action keeps pumping messages, so ticks still run while action waits.
            using (Timer timer = new Timer { Interval = 50 })
            {
                timer.Tick += (sender, e) =>
                {
                    // Setting DialogResult closes each modal form that has no result yet, so
                    // action can carry on. Disposing the timer stops any later answers.
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.DialogResult == DialogResult.None).ToArray())
                    {
                        box.DialogResult = answer;
                        asked++;
                    }
                };
                timer.Start();
                action();
            }
            return asked;
        }

        #endregion Helpers

        /// <summary>
        /// The stored text has the login contact in bold and two breaks, then the typed text. The
        /// one entity becomes the single relation, with its id as LeftId.
        /// </summary>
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

        [Fact]
        public void ViewNote_AddsToTheNote_AndKeepsTheOldText()
        {
            Guid noteId = ComposeAndSave("Subject 2", "Old text");
            Form form = View(noteId);

            Type(form, "New text");
            Find<Button>(form, "m_cmdOk").PerformClick();

            Assert.Empty(NoteWindows());
            // The pattern uses (.|\n) because . does not match a newline in .NET, and the old text
            // may sit on an earlier line.
            Assert.Matches("Old text(.|\\n)*Tester</b><br/><br/>New text", StoredHtml(noteId));
        }

        [Fact]
        public void CancelButton_ChecksTheNoteIn_AndRaisesUpdateNote()
        {
            Guid noteId = ComposeAndSave("Subject 3", "Text");
            Form form = View(noteId);
            Assert.Equal(Global.Global.LoginUserId, CheckoutUser(noteId));
            // Cleared after View, so only what Cancel raises is checked.
            m_events.Clear();

            Find<Button>(form, "m_cmdCancel").PerformClick();

            Assert.Empty(NoteWindows());
            Assert.Equal(Guid.Empty, CheckoutUser(noteId));
            Assert.Contains(m_events, e => e.Key == "Note.Action.EventKeys.UpdateNote" && e.Value.Note.Id == noteId);
        }

        [Fact]
        public void Close_ClosesEveryOpenNoteWindow()
        {
            Guid first = ComposeAndSave("First", "Text");
            Guid second = ComposeAndSave("Second", "Text");
            View(first);
            m_provider.viewNote(new ViewNoteArgs { NoteItemId = second });
            Assert.Equal(2, NoteWindows().Length);

            // Nothing was typed, so closing asks nothing and no box is answered.
            Assert.Equal(0, Answer(DialogResult.Cancel, m_provider.Close));

            Assert.Empty(NoteWindows());
        }

        [Fact]
        public void LanguageSwitch_RelabelsAnOpenNoteWindow()
        {
            m_provider.composeNewNote(new ComposeNewNoteArgs());
            Form form = NoteWindows().Single();

            // The window is already open. Its title and OK label must change to the zh-CN strings.
            LanguageService.ChangeLanguage("zh-CN");

            Assert.Equal("笔记", form.Text);
            Assert.Equal("确定(&O)", Find<Button>(form, "m_cmdOk").Text);
        }

        /// <summary>
        /// A file opened with an empty NoteItemId gets the bold header ending in the contact.
        /// Without body tags, the header is the whole text. Otherwise it goes before &lt;/body&gt;,
        /// after an &lt;hr&gt; when the body holds text, as in old&lt;hr&gt;&lt;b&gt;.
        /// </summary>
        [Theory]
        [InlineData("", "<b>", "Tester</b><br/><br/>")]
        [InlineData("<html><body></body></html>", "<html><body><b>", "Tester</b><br/><br/></body></html>")]
        [InlineData("<html><body>old</body></html>", "<html><body>old<hr><b>", "Tester</b><br/><br/></body></html>")]
        public void NewNoteFromAFile_GetsTheDatedHeader_BeforeTheBodyEnd(string html, string start, string end)
        {
            string mhtFile = MhtLib.ConvertHtmlBodyToMht(new HtmlTextItem(html, null), Global.Global.TempPath);

            m_provider.viewNote(new ViewNoteArgs { NoteItemId = Guid.Empty, MSGFilePath = mhtFile });

            string editorHtml = Find<SimpleEditor>(NoteWindows().Single(), "m_ctrlHtmlEditor").Html;
            Assert.StartsWith(start, editorHtml);
            Assert.EndsWith(end, editorHtml);
        }

        [Fact]
        public void ReadOnlyNote_OpensWithOkDisabled_AndNoHeader()
        {
            Form form = View(ComposeAndSave("Subject 4", "Text"), true);

            Assert.False(Find<Button>(form, "m_cmdOk").Enabled);
            Assert.DoesNotContain("Tester", Find<SimpleEditor>(form, "m_ctrlHtmlEditor").Html);
        }

        [Fact]
        public void NoteAlreadyOpen_IsNotOpenedTwice()
        {
            Guid noteId = ComposeAndSave("Subject 5", "Text");
            View(noteId);

            // The second request for the same id must leave a single window, or View's own
            // Single() fails.
            View(noteId);

            Assert.Single(NoteWindows());
        }

        [Theory]
        [InlineData(EntityRelationType.Duty, true)]
        [InlineData(EntityRelationType.None, false)]
        public void ParentEntity_IsStoredOnlyForDuty(EntityRelationType relation, bool stored)
        {
            EntityBase parent = new EntityBase { Id = Guid.NewGuid() };

            Guid noteId = ComposeAndSave("Subject 6", "Text", new ComposeNewNoteArgs { ParentEntity = parent, ParentRelation = relation });

            Assert.Equal(stored ? parent : null, NoteDB.Read(noteId, false).ParentEntity);
        }

        [Fact]
        public void SavingANoteThatAnotherUserHolds_AsksFirst()
        {
            Guid noteId = ComposeAndSave("Subject 7", "Text");
            Form form = View(noteId);
            Guid me = Global.Global.LoginUserId;
            // The note is handed to a new user id and back: check in, read with checkOut true as
            // that user, then restore the login. This leaves the open window's note held by
            // someone else.
            NoteDB.CheckIn(noteId);
            Global.Global.LoginUserId = Guid.NewGuid();
            NoteDB.Read(noteId, true);
            Global.Global.LoginUserId = me;
            Type(form, "Mine");

            // Saving asks one question. Answering No keeps the window open and keeps Mine out of
            // the stored text.
            Assert.Equal(1, Answer(DialogResult.No, () => Find<Button>(form, "m_cmdOk").PerformClick()));

            Assert.Single(NoteWindows());
            Assert.DoesNotContain("Mine", StoredHtml(noteId));
        }

        [Theory]
        [InlineData(DialogResult.Yes, true, false)]
        [InlineData(DialogResult.No, false, false)]
        [InlineData(DialogResult.Cancel, false, true)]
        public void ClosingWithUnsavedChanges_SavesDiscardsOrStays(DialogResult answer, bool saved, bool stays)
        {
            Guid noteId = ComposeAndSave("Subject 8", "Text");
            Form form = View(noteId);
            Type(form, "Unsaved");

            // One question each time: Yes saves and closes, No closes unsaved, and Cancel stays
            // open. Only with Cancel does the note stay checked out to the logged-in user.
            Assert.Equal(1, Answer(answer, form.Close));

            Assert.Equal(saved, StoredHtml(noteId).Contains("Unsaved"));
            Assert.Equal(stays, NoteWindows().Length == 1);
            Assert.Equal(stays ? Global.Global.LoginUserId : Guid.Empty, CheckoutUser(noteId));
        }
    }
}
