/*
 * Carries what a note window needs, built in one of two ways. It can be empty, for composing a new
 * note, or filled from a stored note whose file is converted to HTML in the temporary folder
 * during construction. An empty NoteId marks a new note. ShowNote and the viewer use that to
 * decide whether to register the window and whether a save raises a new-note event.
 */
using System;
using System.Collections.Generic;

using PELDEBEX.ServerCluster.Common;
using PELDEBEX.Library.CommonLibrary;
using PELDEBEX.Library.Chilkat;

using PELDEBEX.Client.Global;

namespace PELDEBEX.Client.Note.Provider.BuiltIn
{
    public class NoteArgs : EventArgs
    {
        private string m_Body;

        public bool IsNew
        {
            // True only for objects from the compose constructors, which never assign NoteId and
            // so leave it Guid.Empty.
            get { return NoteId == Guid.Empty; }
        }

        /// <summary>
        /// Body defaults to an empty string and the creation time to the current UTC time.
        /// </summary>
        public NoteArgs()
            : this(string.Empty, DateTime.UtcNow)
        {
        }

        /// <summary>
        /// Entities starts as an empty list so callers can add to it without a null check; Subject
        /// is left null here.
        /// </summary>
        public NoteArgs(string body, DateTime createDate)
        {
            Body = body;
            CreationTime = createDate;
            Entities = new List<EntityBase>();

            ReadOnly = false;

            CommentId = Guid.Empty;
        }

        public NoteArgs(Guid noteId, Guid commentId, string mhtFile, DateTime creationTime, bool readOnly, string subject)
        {
            NoteId = noteId;
            CommentId = commentId;

            // Conversion runs here, and the resulting path is what the viewer loads; this
            // constructor never sets Body, so it stays null.
            HtmlFile = MhtLib.ConvertMhtToHtml(mhtFile, Global.Global.TempPath);

            CreationTime = creationTime;

            Entities = new List<EntityBase>();

            ReadOnly = readOnly;

            Subject = subject;
        }

        public string Subject { get; set; }

        public string Body
        {
            get { return m_Body; }
            set { m_Body = value; }
        }

        /// <summary>
        /// The private setters on CreationTime, NoteId, CommentId and ReadOnly fix these values to
        /// whatever the chosen constructor gave them.
        /// </summary>
        public DateTime CreationTime { get; private set; }

        public Guid NoteId { get; private set; }

        public Guid CommentId { get; private set; }

        public IList<EntityBase> Entities { get; set; }

        public EntityBase ParentEntity { get; set; }

        public EntityRelationType ParentRelation { get; set; }

        public string HtmlFile { get; set; }

        public bool ReadOnly { get; private set; }
    }
}
