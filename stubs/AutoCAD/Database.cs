// Stand-in for AutoCAD's .NET API, written for this project (runs without AutoCAD): the drawing database,
// object ids, symbol tables and transactions, all kept in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// Keeps a whole drawing in memory. A Database registers each object it holds by handing out
    /// increasing handles, and each ObjectId points straight at its object. Symbol tables and
    /// blocks keep lists of the ids of their records and entities. Transactions form a stack on the
    /// TransactionManager. Opening an object checks that it is neither null nor erased, then sets
    /// its write flag and returns it. Aborting a transaction erases, newest first, the objects
    /// registered while it was on top. Erasing an object takes it out of its owner's list, so
    /// enumerations and lookups by name no longer see it.
    /// </summary>
    public enum OpenMode { ForRead = 0, ForWrite = 1, ForNotify = 2 }

    /// <summary>Reference to an object that lives in a database.</summary>
    public struct ObjectId : IEquatable<ObjectId>
    {
        internal ObjectId(DBObject target, long handle) { Target = target; Handle = handle; }
        internal DBObject Target { get; }
        public long Handle { get; }
        public static ObjectId Null => default;
        public bool IsNull => Target == null;
        public bool IsErased => Target != null && Target.IsErased;
        public Database Database => Target?.Database;
        public Type ObjectClass => Target?.GetType();

        public bool Equals(ObjectId other) => ReferenceEquals(Target, other.Target);
        public override bool Equals(object obj) => obj is ObjectId o && Equals(o);
        public override int GetHashCode() => Handle.GetHashCode();
        public static bool operator ==(ObjectId a, ObjectId b) => a.Equals(b);
        public static bool operator !=(ObjectId a, ObjectId b) => !a.Equals(b);
        public override string ToString() => $"({Handle})";
    }

    public class ObjectIdCollection : IEnumerable
    {
        private readonly List<ObjectId> ids = new List<ObjectId>();
        public ObjectIdCollection() { }
        public ObjectIdCollection(ObjectId[] ids) { this.ids.AddRange(ids); }
        public int Add(ObjectId id) { ids.Add(id); return ids.Count - 1; }
        public int Count => ids.Count;
        public ObjectId this[int index] => ids[index];
        public bool Contains(ObjectId id) => ids.Contains(id);
        public IEnumerator GetEnumerator() => ids.GetEnumerator();
    }

    /// <summary>Any object stored in a database.</summary>
    public abstract class DBObject : DisposableWrapper
    {
        public ObjectId ObjectId { get; internal set; }
        public ObjectId OwnerId { get; internal set; }
        public Database Database { get; internal set; }
        public bool IsErased { get; private set; }
        public bool IsWriteEnabled { get; internal set; } = true;

        public void UpgradeOpen() { IsWriteEnabled = true; }
        public void DowngradeOpen() { IsWriteEnabled = false; }

        /// <summary>Erases the object: it leaves its owner (a block, a table) and can no longer be opened.</summary>
        public void Erase() => Erase(true);
        /// <summary>
        /// Erase(false) clears the flag but leaves the id out of its owner's list, unlike AutoCAD,
        /// where an unerased object is enumerated and found by name again.
        /// </summary>
        public void Erase(bool erasing)
        {
            IsErased = erasing;
            if (erasing && OwnerId.Target is IOwner owner) owner.Remove(ObjectId);
        }

        /// <summary>A copy that is not in any database yet.</summary>
        public virtual object Clone()
        {
            var copy = (DBObject)MemberwiseClone();
            copy.ObjectId = ObjectId.Null;
            copy.OwnerId = ObjectId.Null;
            copy.Database = null;
            copy.IsErased = false;
            copy.IsWriteEnabled = true;
            return copy;
        }
    }

    internal interface IOwner { void Remove(ObjectId id); }

    /// <summary>The drawing: symbol tables, model space and the object ids handed out.</summary>
    public sealed class Database : DisposableWrapper
    {
        private long nextHandle = 1;

        public Database() : this(true, true) { }

        /// <summary>
        /// Both arguments are ignored, so every database gets the default tables and records. In
        /// AutoCAD, buildDefaultDrawing false gives an empty database meant to be filled by
        /// ReadDwgFile.
        /// </summary>
        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            TransactionManager = new TransactionManager(this);
            var blocks = new BlockTable();
            BlockTableId = Register(blocks);
            var layers = new LayerTable();
            LayerTableId = Register(layers);
            var styles = new TextStyleTable();
            TextStyleTableId = Register(styles);
            var linetypes = new LinetypeTable();
            LinetypeTableId = Register(linetypes);
            var dimStyles = new DimStyleTable();
            DimStyleTableId = Register(dimStyles);

            var model = new BlockTableRecord { Name = BlockTableRecord.ModelSpace };
            CurrentSpaceId = blocks.Add(model);
            blocks.Add(new BlockTableRecord { Name = BlockTableRecord.PaperSpace });
            Clayer = layers.Add(new LayerTableRecord { Name = "0" });
            Textstyle = styles.Add(new TextStyleTableRecord { Name = "Standard" });
            foreach (var name in new[] { "ByBlock", "ByLayer", "Continuous" })
                linetypes.Add(new LinetypeTableRecord { Name = name });
            Dimstyle = dimStyles.Add(new DimStyleTableRecord { Name = "Standard" });
            Tablestyle = Register(new TableStyle { Name = "Standard" });
        }

        public ObjectId BlockTableId { get; }
        public ObjectId LayerTableId { get; }
        public ObjectId TextStyleTableId { get; }
        public ObjectId LinetypeTableId { get; }
        public ObjectId DimStyleTableId { get; }
        public ObjectId CurrentSpaceId { get; }
        public ObjectId Clayer { get; set; }
        public ObjectId Textstyle { get; set; }
        public ObjectId Dimstyle { get; set; }
        public ObjectId Tablestyle { get; set; }
        public TransactionManager TransactionManager { get; }

        /// <summary>Every object of model space (the drawing's content), for the host and tests to inspect.</summary>
        public IEnumerable<Entity> ModelSpaceEntities =>
            ((BlockTableRecord)CurrentSpaceId.Target).Entities;

        /// <summary>Loads a linetype by name; the stand-in knows no .lin files, so it adds a record of that name.</summary>
        public void LoadLineTypeFile(string linetypeName, string fileName)
        {
            var table = (LinetypeTable)LinetypeTableId.Target;
            if (table.Has(linetypeName)) throw new Runtime.Exception("eDuplicateRecordName");
            table.Add(new LinetypeTableRecord { Name = linetypeName, AsciiDescription = fileName });
        }

        /// <summary>Gives the object an id in this database (and records it with the open transaction).</summary>
        internal ObjectId Register(DBObject obj)
        {
            if (!obj.ObjectId.IsNull) return obj.ObjectId;
            obj.Database = this;
            obj.ObjectId = new ObjectId(obj, nextHandle++);
            TransactionManager.TopTransaction?.Added.Add(obj);
            return obj.ObjectId;
        }
    }

    public sealed class TransactionManager
    {
        private readonly Database db;
        private readonly Stack<Transaction> open = new Stack<Transaction>();
        internal TransactionManager(Database db) { this.db = db; }

        public Transaction TopTransaction => open.Count > 0 ? open.Peek() : null;

        public Transaction StartTransaction()
        {
            var tr = new Transaction(this);
            open.Push(tr);
            return tr;
        }

        internal void End(Transaction tr)
        {
            if (open.Count > 0 && open.Peek() == tr) open.Pop();
        }

        public DBObject GetObject(ObjectId id, OpenMode mode) => Transaction.Open(id, mode);
        /// <summary>
        /// The body is empty in this stub, unlike AutoCAD, where this adds the object to the top
        /// transaction. Here Register already records each new object with the top transaction, so
        /// an abort still erases it.
        /// </summary>
        public void AddNewlyCreatedDBObject(DBObject obj, bool add) { }
    }

    /// <summary>Opens objects by id; disposing without Commit aborts, which takes back the objects it added.</summary>
    public class Transaction : DisposableWrapper
    {
        private readonly TransactionManager manager;
        private bool ended;
        internal readonly List<DBObject> Added = new List<DBObject>();

        internal Transaction(TransactionManager manager) { this.manager = manager; }

        public DBObject GetObject(ObjectId id, OpenMode mode) => Open(id, mode);
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased)
        {
            if (openErased && id.Target != null) { id.Target.IsWriteEnabled = mode == OpenMode.ForWrite; return id.Target; }
            return Open(id, mode);
        }

        internal static DBObject Open(ObjectId id, OpenMode mode)
        {
            if (id.IsNull) throw new Runtime.Exception("eNullObjectId");
            if (id.IsErased) throw new Runtime.Exception("eWasErased");
            id.Target.IsWriteEnabled = mode == OpenMode.ForWrite;
            return id.Target;
        }

        /// <summary>Makes a new object part of the transaction; objects appended to a block or table already are.</summary>
        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            if (obj.ObjectId.IsNull) throw new Runtime.Exception("eNotInDatabase");
            if (!add) obj.Erase();
        }

        public void Commit() { ended = true; Added.Clear(); manager.End(this); }

        /// <summary>
        /// Aborting here only erases the objects registered while this transaction was on top;
        /// property changes and erasures of existing objects stay. AutoCAD instead rolls back every
        /// change made under the transaction.
        /// </summary>
        public void Abort()
        {
            if (ended) return;
            ended = true;
            for (int i = Added.Count - 1; i >= 0; i--)
                if (!Added[i].IsErased) Added[i].Erase();
            Added.Clear();
            manager.End(this);
        }

        protected override void DeleteUnmanagedObject() => Abort();
    }

    // ---------------- symbol tables ----------------

    public abstract class SymbolTableRecord : DBObject
    {
        public string Name { get; set; } = "";
    }

    /// <summary>A table of named records (names compared without case, as CAD does).</summary>
    public abstract class SymbolTable : DBObject, IEnumerable, IOwner
    {
        private readonly List<ObjectId> records = new List<ObjectId>();

        public ObjectId Add(SymbolTableRecord record)
        {
            if (Database == null) throw new Runtime.Exception("eNoDatabase");
            // an unnamed block becomes an anonymous block "*U<n>"
            bool anonymous = this is BlockTable && string.IsNullOrEmpty(record.Name);
            if (!anonymous && Has(record.Name)) throw new Runtime.Exception("eDuplicateRecordName");
            var id = Database.Register(record);
            if (anonymous) record.Name = "*U" + id.Handle;
            record.OwnerId = ObjectId;
            records.Add(id);
            (record as BlockTableRecord)?.AppendPending();
            return id;
        }

        public bool Has(string name) => Find(name) != null;
        public bool Has(ObjectId id) => records.Contains(id);

        public ObjectId this[string name]
        {
            get
            {
                var id = Find(name);
                if (id == null) throw new Runtime.Exception("eKeyNotFound");
                return id.Value;
            }
        }

        private ObjectId? Find(string name)
        {
            foreach (var id in records)
                if (string.Equals(((SymbolTableRecord)id.Target).Name, name, StringComparison.OrdinalIgnoreCase))
                    return id;
            return null;
        }

        void IOwner.Remove(ObjectId id) => records.Remove(id);
        public IEnumerator GetEnumerator() => records.ToList().GetEnumerator();
    }

    public sealed class BlockTable : SymbolTable { }
    public sealed class LayerTable : SymbolTable { }
    public sealed class TextStyleTable : SymbolTable { }
    public sealed class LinetypeTable : SymbolTable { }
    public sealed class DimStyleTable : SymbolTable { }

    public sealed class LayerTableRecord : SymbolTableRecord
    {
        public Colors.Color Color { get; set; } = Colors.Color.FromColorIndex(Colors.ColorMethod.ByAci, 7);
        public bool IsLocked { get; set; }
    }

    public sealed class TextStyleTableRecord : SymbolTableRecord
    {
        public string FileName { get; set; } = "txt";
    }

    public sealed class LinetypeTableRecord : SymbolTableRecord
    {
        public string AsciiDescription { get; set; } = "";
    }

    public sealed class DimStyleTableRecord : SymbolTableRecord { }

    public sealed class TableStyle : DBObject
    {
        public string Name { get; set; }
    }

    /// <summary>A block definition: the entities that make it up.</summary>
    public sealed class BlockTableRecord : SymbolTableRecord, IEnumerable, IOwner
    {
        public const string ModelSpace = "*Model_Space";
        public const string PaperSpace = "*Paper_Space";
        private readonly List<ObjectId> entities = new List<ObjectId>();

        public Geometry.Point3d Origin { get; set; }

        private List<Entity> pending = new List<Entity>();

        /// <summary>Adds the entity to this block; a block not yet in a database keeps it until it is added.</summary>
        public ObjectId AppendEntity(Entity entity)
        {
            if (Database == null) { pending.Add(entity); return ObjectId.Null; }
            var id = Database.Register(entity);
            entity.OwnerId = ObjectId;
            entities.Add(id);
            return id;
        }

        internal void AppendPending()
        {
            var list = pending;
            pending = new List<Entity>();
            foreach (var e in list) AppendEntity(e);
        }

        internal IEnumerable<Entity> Entities => entities.Select(i => (Entity)i.Target).ToList();
        void IOwner.Remove(ObjectId id) => entities.Remove(id);

        public BlockTableRecordEnumerator GetEnumerator() => new BlockTableRecordEnumerator(entities.ToList());
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class BlockTableRecordEnumerator : IEnumerator
    {
        private readonly List<ObjectId> ids;
        private int index = -1;
        internal BlockTableRecordEnumerator(List<ObjectId> ids) { this.ids = ids; }
        public ObjectId Current => ids[index];
        object IEnumerator.Current => Current;
        public bool MoveNext() => ++index < ids.Count;
        public void Reset() => index = -1;
    }
}
