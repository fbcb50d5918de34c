/*
 * Routes compose and view requests to the note window. Each entry point fills a NoteArgs and hands
 * it to ShowNote.Show, with a flag that chooses a modal or a modeless window. Viewing needs a file
 * on disk, so when the caller supplies no path the note is first read from the server's note store
 * and its temporary location is used. Close passes to ShowNote.CloseAll, which closes the windows
 * ShowNote has registered.
 */
using System;

using PELDEBEX.Client.Note.Editor;
using PELDEBEX.Client.Framework.Note.Editor.EventArgs;


using PELDEBEX.ServerCluster.Note;
using PELDEBEX.Client.Access.Proxy;


using PELDEBEX.Library.Chilkat;

namespace PELDEBEX.Client.Note.Provider.BuiltIn
{
    public class BuiltInNoteProvider : NoteProvider
    {
        /// <summary>
        /// Server connection taken once when the provider is created; the view methods use it to
        /// fetch a note whose file path is missing.
        /// </summary>
        private readonly IClientImpl m_appServer = ServerProvider.Server;

        #region Public Method Member

        /// <summary>
        /// The parameterless NoteArgs leaves NoteId as Guid.Empty, so the window opens as a new,
        /// unsaved note and ShowNote does not register it; the body starts empty and the window is
        /// modeless.
        /// </summary>
        public override void composeNewNote(ComposeNewNoteArgs args)
        {
            NoteArgs noteArgs = new NoteArgs();
            noteArgs.Entities = args.Entities;
            noteArgs.ParentEntity = args.ParentEntity;
            noteArgs.ParentRelation = args.ParentRelation;
            noteArgs.Body = string.Empty;
            noteArgs.Subject = args.Title;
            ShowNote.Show(noteArgs, false);
        }

        /// <summary>
        /// Same as composeNewNote, except the window is shown modally and the call blocks until it
        /// closes.
        /// </summary>
        public override void onComposeNewNoteDialog(ComposeNewNoteArgs args)
        {
            NoteArgs noteArgs = new NoteArgs();
            noteArgs.Entities = args.Entities;
            noteArgs.ParentEntity = args.ParentEntity;
            noteArgs.ParentRelation = args.ParentRelation;
            noteArgs.Body = string.Empty;
            noteArgs.Subject = args.Title;
            ShowNote.Show(noteArgs, true);
        }


        public override void viewNote(ViewNoteArgs args)
        {
            // With no path supplied, the note is read and its TempLoc is written back into args,
            // so the caller's args object also ends up holding the path.
            if( String.IsNullOrEmpty( args.MSGFilePath ) )
            {
                NoteLong note_long = m_appServer.NoteDB.Read(args.NoteItemId, true);
                args.MSGFilePath = note_long.TempLoc;
            }

            // The path goes to NoteArgs, whose constructor converts it into an HTML file before
            // any window exists.
            NoteArgs noteArgs = new NoteArgs(args.NoteItemId, args.CommentId, args.MSGFilePath, args.CreationTime, args.ReadOnly, args.Subject);
            ShowNote.Show(noteArgs, false);
        }

        public override void viewNoteDialog(ViewNoteArgs args)
        {
            if (String.IsNullOrEmpty(args.MSGFilePath))
            {
                NoteLong note_long = m_appServer.NoteDB.Read(args.NoteItemId, true);
                args.MSGFilePath = note_long.TempLoc;
            }

            NoteArgs noteArgs = new NoteArgs(args.NoteItemId, args.CommentId, args.MSGFilePath, args.CreationTime, args.ReadOnly, args.Subject);
            ShowNote.Show(noteArgs, true);
        }


        public override void Close()
        {
            ShowNote.CloseAll();
        }

        #endregion Public Method Member
    }
}
