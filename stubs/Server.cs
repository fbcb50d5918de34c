// Stand-in for the PELDEBEX server: its data types and an in-memory note store behind IClientImpl.
using System;
using System.Collections.Generic;
using System.IO;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.ServerCluster.Note;

namespace PELDEBEX.ServerCluster.Common
{
    public enum ItemType
    {
        NOTE
    }

    public enum ItemDirection
    {
        Right2Left
    }

    public enum EntityRelationType
    {
        None,
        Duty
    }

    public enum BinaryFileUploadType
    {
        Mht
    }

    public class EntityBase
    {
        public Guid Id { get; set; }
        public ItemType EntityType { get; set; }
    }

    public class ItemRelation
    {
        public ItemDirection Direction { get; set; }
        public ItemType LeftType { get; set; }
        public Guid LeftId { get; set; }
        public ItemType RightType { get; set; }
    }

    public class ItemNew
    {
        public Guid UserId { get; set; }
        public ItemDirection Direction { get; set; }
        public ItemType ItemType { get; set; }
        public bool IsKnown { get; set; }
        public bool IsRead { get; set; }
        public Guid ItemId { get; set; }
        public DateTime Timestamp { get; set; }
    }

    public class FileUploadArgs
    {
        public FileUploadArgs(EntityBase entity, BinaryFileUploadType uploadType, string path)
        {
            Path = path;
        }

        public string Path { get; }
    }
}

namespace PELDEBEX.ServerCluster.Note
{
    using PELDEBEX.ServerCluster.Common;

    public class Note
    {
        public Guid Id { get; set; }
        public Guid OwnerId { get; set; }
        public string Subject { get; set; }
        public Guid CheckoutUserId { get; set; }
        public Guid CommentId { get; set; }
        public Guid BinaryFileId { get; set; }

        internal Note Copy()
        {
            return (Note)MemberwiseClone();
        }
    }

    public class NoteLong
    {
        public Note Note { get; set; }
        public ItemRelation[] ItemRelation { get; set; }
        public EntityBase ParentEntity { get; set; }
        public FileUploadArgs FileUploadArgs { get; set; }
        public List<ItemNew> NoteItemNew { get; set; }
        public string TempLoc { get; set; }
    }
}

namespace PELDEBEX.ServerCluster
{
    using PELDEBEX.ServerCluster.Common;

    // Keeps notes in memory; the logged-in user of PELDEBEX.Client.Global is the one who checks out.
    public class InMemoryServer : IClientImpl, INoteDB, IItemNewDB
    {
        private class StoredNote
        {
            public NoteLong NoteLong;
            public byte[] Mht;
        }

        private readonly Dictionary<Guid, StoredNote> m_notes = new Dictionary<Guid, StoredNote>();

        public INoteDB NoteDB
        {
            get { return this; }
        }

        public IItemNewDB ItemNewDB
        {
            get { return this; }
        }

        public Guid Insert(NoteLong noteLong, ItemNew itemNew)
        {
            Note.Note note = noteLong.Note.Copy();
            if (note.Id == Guid.Empty)
                note.Id = Guid.NewGuid();

            List<ItemNew> itemNews = m_notes.TryGetValue(note.Id, out StoredNote old) ? old.NoteLong.NoteItemNew : new List<ItemNew>();
            itemNews.RemoveAll(it => it.UserId == itemNew.UserId && it.Direction == itemNew.Direction);
            itemNew.ItemId = note.Id;
            itemNew.Timestamp = DateTime.UtcNow;
            itemNews.Add(itemNew);

            m_notes[note.Id] = new StoredNote
            {
                NoteLong = new NoteLong { Note = note, ItemRelation = noteLong.ItemRelation, ParentEntity = noteLong.ParentEntity, NoteItemNew = itemNews },
                Mht = File.ReadAllBytes(noteLong.FileUploadArgs.Path)
            };
            return note.Id;
        }

        public NoteLong Read(Guid id, bool checkOut)
        {
            StoredNote stored = m_notes[id];
            Note.Note note = stored.NoteLong.Note;
            if (checkOut && !IsEditByOtherUser(id))
                note.CheckoutUserId = Client.Global.Global.LoginUserId;

            string tempLoc = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".mht");
            File.WriteAllBytes(tempLoc, stored.Mht);
            return new NoteLong
            {
                Note = note.Copy(),
                ItemRelation = stored.NoteLong.ItemRelation,
                ParentEntity = stored.NoteLong.ParentEntity,
                NoteItemNew = new List<ItemNew>(stored.NoteLong.NoteItemNew),
                TempLoc = tempLoc
            };
        }

        public void CheckIn(Guid id)
        {
            m_notes[id].NoteLong.Note.CheckoutUserId = Guid.Empty;
        }

        public bool IsEditByOtherUser(Guid id)
        {
            Guid holder = m_notes[id].NoteLong.Note.CheckoutUserId;
            return holder != Guid.Empty && holder != Client.Global.Global.LoginUserId;
        }

        public ItemNew Read(Guid itemId, ItemType itemType, Guid userId, ItemDirection direction)
        {
            return m_notes[itemId].NoteLong.NoteItemNew.Find(it => it.ItemType == itemType && it.UserId == userId && it.Direction == direction);
        }
    }
}
