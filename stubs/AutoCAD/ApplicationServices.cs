// Stand-in for AutoCAD's .NET API, written for this project (runs without AutoCAD): the application, its
// documents and document locks. The active document is a document over a new in-memory database.
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public sealed class DocumentLock : DisposableWrapper
    {
        internal DocumentLock(Document doc) { doc.LockCount++; Document = doc; }
        internal Document Document { get; }
        protected override void DeleteUnmanagedObject() => Document.LockCount--;
    }

    /// <summary>An open drawing: its database, command line and window.</summary>
    public sealed class Document
    {
        internal Document(string name, Database database)
        {
            Name = name;
            Database = database;
            Editor = new Editor(this);
        }

        public string Name { get; }
        public Database Database { get; }
        public Editor Editor { get; }
        public Windows.Window Window { get; } = new Windows.Window();
        internal int LockCount { get; set; }
        public bool IsLocked => LockCount > 0;

        public DocumentLock LockDocument() => new DocumentLock(this);
    }

    /// <summary>The open documents; MdiActiveDocument is the current one.</summary>
    public sealed class DocumentCollection : IEnumerable
    {
        private readonly List<Document> documents = new List<Document>();
        private Document active;

        public Document MdiActiveDocument
        {
            get => active ?? Add("Drawing1.dwg");
            set => active = value;
        }

        public int Count => documents.Count;

        /// <summary>Opens a new drawing over a new empty database and makes it the active document.</summary>
        public Document Add(string name)
        {
            var doc = new Document(name, new Database(true, false));
            documents.Add(doc);
            active = doc;
            return doc;
        }

        public IEnumerator GetEnumerator() => documents.GetEnumerator();
    }

    /// <summary>The application (acmgd).</summary>
    public static class Application
    {
        public static DocumentCollection DocumentManager => Core.Application.DocumentManager;
        public static void ShowAlertDialog(string message) => System.Console.WriteLine(message);
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    /// <summary>The application (accoremgd): the same document manager as ApplicationServices.Application.</summary>
    public static class Application
    {
        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();
        public static void ShowAlertDialog(string message) => System.Console.WriteLine(message);
    }
}
