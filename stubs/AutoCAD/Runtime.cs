// Stand-in for AutoCAD's .NET API, written for this project (runs without AutoCAD): Runtime namespace.
using System;

namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>Base of database objects, transactions and document locks; Dispose closes them.</summary>
    public abstract class DisposableWrapper : IDisposable
    {
        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            if (IsDisposed) return;
            IsDisposed = true;
            DeleteUnmanagedObject();
        }

        protected virtual void DeleteUnmanagedObject() { }
    }

    /// <summary>Error raised by the CAD system.</summary>
    public class Exception : System.Exception
    {
        public Exception(string message) : base(message) { }
    }

    /// <summary>Marks a method as a command the host runs by name.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) { GlobalName = globalName; }
        public string GlobalName { get; }
    }
}
