/*
 * Keeps at most one window per saved note, in a static table keyed by note id and guarded by one
 * lock. Show re-centres a registered window, or else creates, loads and displays a new one,
 * registering it only when its id is non-empty. A registered window's Closed event removes its
 * entry through frm_Closed. CloseAll closes every registered window and then empties the table.
 */
using System;
using System.Collections;

using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Note;

using PELDEBEX.Client.Global;
using PELDEBEX.Library.CommonLibrary;
using PELDEBEX.Library.Chilkat;

namespace PELDEBEX.Client.Note.Provider.BuiltIn
{
    internal class ShowNote
    {
        #region Private Class Members Declaration

        /// <summary>
        /// Note id to open frmNoteViewer; holds only windows whose note id is not Guid.Empty.
        /// </summary>
        private static readonly Hashtable m_frmNoteViewerTable = new Hashtable();

        private static readonly object m_lockFrmViewNote = new object();

        #endregion Private Class Members Declaration

        public static void Show(NoteArgs args, bool isDialog)
        {
            frmNoteViewer frmNoteViewer;

            using (TimedLock.Lock(m_lockFrmViewNote))
            {
                // An already open note's window is only re-centred, not shown again, and the new
                // args are ignored.
                if (m_frmNoteViewerTable.ContainsKey(args.NoteId))
                {
                    frmNoteViewer = (frmNoteViewer)m_frmNoteViewerTable[args.NoteId];
                    PELDEBEX.Library.FormLibrary.Common.centerFormStartPosition(frmNoteViewer, Global.Global.FrmMain);
                }
                else
                {
                    frmNoteViewer = new frmNoteViewer();
                    frmNoteViewer.LoadNote(args);

                    // Unsaved notes all share Guid.Empty. Registering one would make a second
                    // compose find it and re-centre it instead of opening another window.
                    if (args.NoteId != Guid.Empty)
                    {
                        m_frmNoteViewerTable[args.NoteId] = frmNoteViewer;
                        frmNoteViewer.Closed += frm_Closed;
                    }

                    PELDEBEX.Library.FormLibrary.Common.centerFormStartPosition(frmNoteViewer, Global.Global.FrmMain);

                    // The display call runs inside the lock, so with isDialog true the lock stays
                    // taken until the modal window closes.
                    if (isDialog)
                        frmNoteViewer.ShowDialog();
                    else
                        frmNoteViewer.Show();
                }
            }
        }

        public static void CloseAll()
        {
            using (TimedLock.Lock(m_lockFrmViewNote))
            {
                // Enumerates a copy, because closing a form raises Closed, and its handler removes
                // entries from the live table during the loop.
                IDictionaryEnumerator en = new Hashtable(m_frmNoteViewerTable).GetEnumerator();
                while (en.MoveNext())
                {
                    frmNoteViewer frm = (frmNoteViewer)en.Value;
                    frm.Close();
                }

                // Also drops entries whose close was cancelled in FormClosing, since those windows
                // never raised Closed.
                m_frmNoteViewerTable.Clear();
            }
        }

        /// <summary>
        /// The sender carries no key, so the entry is found by reference comparison; removing it
        /// lets the next Show for that note build a fresh window.
        /// </summary>
        private static void frm_Closed(object sender, EventArgs e)
        {
            using (TimedLock.Lock(m_lockFrmViewNote))
            {
                IDictionaryEnumerator en = m_frmNoteViewerTable.GetEnumerator();
                object objectToDelete = null;

                while (en.MoveNext())
                {
                    if (sender == en.Value)
                    {
                        objectToDelete = en.Key;
                        break;
                    }
                }

                if (objectToDelete != null)
                    m_frmNoteViewerTable.Remove(objectToDelete);
            }
        }
    }
}
