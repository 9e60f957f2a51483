// Stand-in for AutoCAD's .NET API, written for this project (runs without AutoCAD): the command-line Editor.
// Prompts are answered from the public queue Editor.Answers, which a test or the host fills; an empty queue
// answers Cancel. Messages go to the console.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    /// <summary>
    /// Answers each prompt from a queue instead of user input. Each Get* call writes its message,
    /// then takes the next queued item; an item of the wrong type throws InvalidOperationException.
    /// A queued PromptStatus, or Cancel for an empty queue, comes back as the result's status with
    /// no value, except where Enter picks up a default. A forbidden number, an unknown keyword or
    /// an entity of a class that is not allowed prints a message and asks again. That retry uses up
    /// the next queued answer, and it ends in Cancel once the queue runs out.
    /// </summary>
    public enum PromptStatus { None = 5000, Modeless = 5027, Other = 5028, OK = 5100, Keyword = -5005, Cancel = -5002, Error = -5001 }

    public class KeywordCollection : IEnumerable
    {
        private readonly List<string> words = new List<string>();
        public void Add(string globalName) => words.Add(globalName);
        public int Count => words.Count;
        public IEnumerator GetEnumerator() => words.GetEnumerator();
        /// <summary>
        /// Only a whole keyword matches here, case aside, unlike AutoCAD, which also accepts the
        /// abbreviation given by the keyword's capital letters.
        /// </summary>
        internal string Match(string input) =>
            words.FirstOrDefault(w => string.Equals(w, input, StringComparison.OrdinalIgnoreCase));
    }

    public abstract class PromptOptions
    {
        protected PromptOptions(string message) { Message = message; }
        public string Message { get; set; }
        public KeywordCollection Keywords { get; } = new KeywordCollection();
    }

    public abstract class PromptEditorOptions : PromptOptions
    {
        protected PromptEditorOptions(string message) : base(message) { }
    }

    public abstract class PromptNumericalOptions : PromptEditorOptions
    {
        protected PromptNumericalOptions(string message) : base(message) { }
        public bool AllowNegative { get; set; } = true;
        public bool AllowZero { get; set; } = true;
        public bool AllowNone { get; set; }
        public bool UseDefaultValue { get; set; }
    }

    public class PromptDoubleOptions : PromptNumericalOptions
    {
        private double defaultValue;
        public PromptDoubleOptions(string message) : base(message) { }
        public double DefaultValue { get => defaultValue; set { defaultValue = value; UseDefaultValue = true; } }
    }

    public class PromptIntegerOptions : PromptNumericalOptions
    {
        private int defaultValue;
        public PromptIntegerOptions(string message) : base(message) { }
        public int DefaultValue { get => defaultValue; set { defaultValue = value; UseDefaultValue = true; } }
    }

    public class PromptPointOptions : PromptEditorOptions
    {
        public PromptPointOptions(string message) : base(message) { }
        public bool AllowNone { get; set; }
    }

    public class PromptStringOptions : PromptEditorOptions
    {
        public PromptStringOptions(string message) : base(message) { }
        public string DefaultValue { get; set; } = "";
    }

    public class PromptKeywordOptions : PromptEditorOptions
    {
        public PromptKeywordOptions(string message) : base(message) { }
        public bool AllowNone { get; set; }
    }

    public class PromptEntityOptions : PromptEditorOptions
    {
        private readonly List<Type> allowed = new List<Type>();
        public PromptEntityOptions(string message) : base(message) { }
        public string RejectMessage { get; private set; } = "";
        public void SetRejectMessage(string message) => RejectMessage = message;
        /// <summary>
        /// exactMatch is ignored, so subclasses of an allowed class are always accepted, and no
        /// reject message is needed first. In AutoCAD, exactMatch true admits only that class, and
        /// calling this before SetRejectMessage throws.
        /// </summary>
        public void AddAllowedClass(Type type, bool exactMatch) => allowed.Add(type);
        internal bool Allows(Type t) => allowed.Count == 0 || allowed.Any(a => a.IsAssignableFrom(t));
    }

    public class PromptSelectionOptions
    {
        public string MessageForAdding { get; set; } = "";
    }

    public class PromptResult
    {
        internal PromptResult(PromptStatus status, string text = "") { Status = status; StringResult = text; }
        public PromptStatus Status { get; }
        public string StringResult { get; }
    }

    public class PromptDoubleResult : PromptResult
    {
        internal PromptDoubleResult(PromptStatus s, double v) : base(s) { Value = v; }
        public double Value { get; }
    }

    public class PromptIntegerResult : PromptResult
    {
        internal PromptIntegerResult(PromptStatus s, int v) : base(s) { Value = v; }
        public int Value { get; }
    }

    public class PromptPointResult : PromptResult
    {
        internal PromptPointResult(PromptStatus s, Point3d v) : base(s) { Value = v; }
        public Point3d Value { get; }
    }

    public class PromptEntityResult : PromptResult
    {
        internal PromptEntityResult(PromptStatus s, ObjectId id) : base(s) { ObjectId = id; }
        public ObjectId ObjectId { get; }
    }

    public class SelectedObject
    {
        internal SelectedObject(ObjectId id) { ObjectId = id; }
        public ObjectId ObjectId { get; }
    }

    public class SelectionSet : IEnumerable
    {
        private readonly List<SelectedObject> items;
        internal SelectionSet(IEnumerable<ObjectId> ids) { items = ids.Select(i => new SelectedObject(i)).ToList(); }
        public int Count => items.Count;
        public SelectedObject this[int index] => items[index];
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public class PromptSelectionResult : PromptResult
    {
        internal PromptSelectionResult(PromptStatus s, SelectionSet v) : base(s) { Value = v; }
        public SelectionSet Value { get; }
    }

    /// <summary>
    /// The command line. Each Get* call takes the next item of <see cref="Answers"/>:
    /// GetPoint a Point3d; GetDouble a number; GetInteger an int; GetString and GetKeywords a string;
    /// GetEntity an ObjectId; GetSelection an IEnumerable&lt;ObjectId&gt; (empty → status Error, as CAD does
    /// for an empty selection). A PromptStatus item answers with that status (PromptStatus.None = Enter,
    /// which gives the default value when the options have one). An empty queue answers Cancel.
    /// </summary>
    public sealed class Editor
    {
        internal Editor(ApplicationServices.Document document) { Document = document; }

        public ApplicationServices.Document Document { get; }

        /// <summary>Answers to the coming prompts, in order.</summary>
        public Queue<object> Answers { get; } = new Queue<object>();

        /// <summary>Everything written with WriteMessage (also echoed to the console).</summary>
        public System.Text.StringBuilder Messages { get; } = new System.Text.StringBuilder();

        /// <summary>Queues answers for the coming prompts.</summary>
        public void Answer(params object[] answers) { foreach (var a in answers) Answers.Enqueue(a); }

        public void WriteMessage(string message)
        {
            Messages.Append(message);
            Console.Write(message);
        }

        public void WriteMessage(string format, params object[] args) =>
            WriteMessage(args == null || args.Length == 0 ? format : string.Format(format, args));

        private bool Next(string message, out object answer, out PromptStatus status)
        {
            WriteMessage("\n" + message);
            answer = null;
            status = PromptStatus.Cancel;
            if (Answers.Count == 0) return false;
            answer = Answers.Dequeue();
            if (answer is PromptStatus s) { status = s; return false; }
            status = PromptStatus.OK;
            return true;
        }

        private static T Expect<T>(object answer, string prompt) =>
            answer is T t ? t : throw new InvalidOperationException($"提示 \"{prompt}\" 需要 {typeof(T).Name} 类型的回答，队列中是 {answer?.GetType().Name ?? "null"}");

        public PromptPointResult GetPoint(PromptPointOptions options)
        {
            if (!Next(options.Message, out var a, out var s)) return new PromptPointResult(s, default);
            return new PromptPointResult(s, Expect<Point3d>(a, options.Message));
        }

        public PromptPointResult GetPoint(string message) => GetPoint(new PromptPointOptions(message));

        public PromptDoubleResult GetDouble(PromptDoubleOptions options)
        {
            if (!Next(options.Message, out var a, out var s))
                return s == PromptStatus.None && options.UseDefaultValue
                    ? new PromptDoubleResult(PromptStatus.OK, options.DefaultValue) : new PromptDoubleResult(s, 0);
            var v = a is int i ? i : Expect<double>(a, options.Message);
            if ((!options.AllowNegative && v < 0) || (!options.AllowZero && v == 0)) return RejectNumber(options, () => GetDouble(options));
            return new PromptDoubleResult(s, v);
        }

        public PromptDoubleResult GetDouble(string message) => GetDouble(new PromptDoubleOptions(message));

        public PromptIntegerResult GetInteger(PromptIntegerOptions options)
        {
            if (!Next(options.Message, out var a, out var s))
                return s == PromptStatus.None && options.UseDefaultValue
                    ? new PromptIntegerResult(PromptStatus.OK, options.DefaultValue) : new PromptIntegerResult(s, 0);
            var v = Expect<int>(a, options.Message);
            if ((!options.AllowNegative && v < 0) || (!options.AllowZero && v == 0)) return RejectNumber(options, () => GetInteger(options));
            return new PromptIntegerResult(s, v);
        }

        public PromptIntegerResult GetInteger(string message) => GetInteger(new PromptIntegerOptions(message));

        /// <summary>CAD refuses a number the options forbid and asks again.</summary>
        private T RejectNumber<T>(PromptNumericalOptions options, Func<T> again)
        {
            WriteMessage("\n值必须为" + (options.AllowZero ? "" : "非零") + (options.AllowNegative ? "" : "正") + "数。");
            return again();
        }

        public PromptResult GetString(PromptStringOptions options)
        {
            if (!Next(options.Message, out var a, out var s))
                return s == PromptStatus.None ? new PromptResult(PromptStatus.OK, options.DefaultValue) : new PromptResult(s);
            return new PromptResult(s, Expect<string>(a, options.Message));
        }

        public PromptResult GetString(string message) => GetString(new PromptStringOptions(message));

        public PromptResult GetKeywords(PromptKeywordOptions options)
        {
            if (!Next(options.Message, out var a, out var s))
                return new PromptResult(s == PromptStatus.None && !options.AllowNone ? PromptStatus.Error : s);
            var word = options.Keywords.Match(Expect<string>(a, options.Message));
            if (word == null) { WriteMessage("\n无效关键字。"); return GetKeywords(options); }
            return new PromptResult(PromptStatus.OK, word);
        }

        public PromptEntityResult GetEntity(PromptEntityOptions options)
        {
            if (!Next(options.Message, out var a, out var s)) return new PromptEntityResult(s, ObjectId.Null);
            var id = Expect<ObjectId>(a, options.Message);
            if (!options.Allows(id.ObjectClass)) { WriteMessage("\n" + options.RejectMessage); return GetEntity(options); }
            return new PromptEntityResult(s, id);
        }

        public PromptEntityResult GetEntity(string message) => GetEntity(new PromptEntityOptions(message));

        public PromptSelectionResult GetSelection(PromptSelectionOptions options)
        {
            if (!Next(options.MessageForAdding, out var a, out var s)) return new PromptSelectionResult(s, null);
            var ids = Expect<IEnumerable<ObjectId>>(a, options.MessageForAdding).Where(i => !i.IsErased).ToList();
            return ids.Count == 0 ? new PromptSelectionResult(PromptStatus.Error, null) : new PromptSelectionResult(s, new SelectionSet(ids));
        }

        public PromptSelectionResult GetSelection() => GetSelection(new PromptSelectionOptions());

    }
}
