// Stand-in for the CAD host's application and editor API (the Bricscad namespaces): only the types
// and members that the plug-in calls. It is not the host: the command line is standard input and
// output, and nothing is drawn. Each prompt is printed and answered by the next input line: an
// entity by its handle, as LIST shows it; a selection as handles separated by spaces; a point as
// x,y (or @dx,dy from the base point); a keyword or a number as typed. An empty line answers Enter;
// the end of input cancels.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Teigha.DatabaseServices;
using Teigha.Geometry;

namespace Bricscad.ApplicationServices
{
    public static class Application
    {
        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();
    }

    public class DocumentCollection
    {
        public Document MdiActiveDocument { get; internal set; }
    }

    public class Document
    {
        public Document() { Editor = new Bricscad.EditorInput.Editor(this); }
        public Database Database { get; } = new Database();
        public Bricscad.EditorInput.Editor Editor { get; }
    }
}

namespace Bricscad.EditorInput
{
    public enum PromptStatus { OK, Cancel, None, Keyword, Error }

    public class KeywordCollection : List<string>
    {
        public string Default { get; set; }
    }

    public class PromptOptions
    {
        public PromptOptions(string message) { Message = message; }
        public string Message { get; set; }
        public bool AllowNone { get; set; }
        public KeywordCollection Keywords { get; } = new KeywordCollection();
    }

    public class PromptEntityOptions : PromptOptions
    {
        internal string RejectMessage;
        internal readonly List<Type> AllowedClasses = new List<Type>();
        public PromptEntityOptions(string message) : base(message) { }
        public void SetRejectMessage(string message) => RejectMessage = message;
        public void AddAllowedClass(Type type, bool exactMatch) => AllowedClasses.Add(type);
    }

    /// <summary>The drawing has one space and no locked layers, so only SingleOnly and AllowDuplicates change a selection.</summary>
    public class PromptSelectionOptions : PromptOptions
    {
        public PromptSelectionOptions() : base("Select objects") { }
        public string MessageForAdding { get { return Message; } set { Message = value; } }
        public bool SingleOnly { get; set; }
        public bool AllowDuplicates { get; set; }
        public bool RejectObjectsOnLockedLayers { get; set; }
        public bool RejectObjectsFromNonCurrentSpace { get; set; }
    }

    public class PromptPointOptions : PromptOptions
    {
        public PromptPointOptions(string message) : base(message) { }
        public bool UseBasePoint { get; set; }
        public Point3d BasePoint { get; set; }
    }

    public class PromptKeywordOptions : PromptOptions
    {
        public PromptKeywordOptions(string message) : base(message) { }
    }

    public class PromptDoubleOptions : PromptOptions
    {
        public PromptDoubleOptions(string message) : base(message) { }
        public bool AllowNegative { get; set; }
        public bool AllowZero { get; set; }
    }

    public class PromptResult
    {
        public PromptStatus Status { get; internal set; }
        public string StringResult { get; internal set; }
    }

    public class PromptEntityResult : PromptResult { public ObjectId ObjectId { get; internal set; } }

    public class PromptPointResult : PromptResult { public Point3d Value { get; internal set; } }

    public class PromptDoubleResult : PromptResult { public double Value { get; internal set; } }

    public class PromptSelectionResult : PromptResult { public SelectionSet Value { get; internal set; } }

    public class SelectionSet
    {
        private readonly ObjectId[] ids;
        internal SelectionSet(ObjectId[] ids) { this.ids = ids; }
        public ObjectId[] GetObjectIds() => ids;
    }

    public class Editor
    {
        private readonly ApplicationServices.Document document;
        internal Editor(ApplicationServices.Document document) { this.document = document; }

        public void WriteMessage(string message) => Console.Write(message);

        /// <summary>Prints the prompt and echoes the answer read; null when the input has ended.</summary>
        internal static string Ask(string message)
        {
            Console.Write("\n" + message + ": ");
            var answer = Console.ReadLine();
            Console.Write(answer ?? "*Cancel*");
            return answer?.Trim();
        }

        /// <summary>
        /// Asks until an answer is taken: the end of input cancels, Enter gives the default keyword or
        /// None where allowed, a keyword answers with keywordStatus, and read takes any other answer or
        /// says why not and gives null.
        /// </summary>
        private T Prompt<T>(PromptOptions options, PromptStatus keywordStatus, Func<string, T> read) where T : PromptResult, new()
        {
            while (true)
            {
                var answer = Ask(options.Message);
                if (answer == "" && options.Keywords.Default != null) answer = options.Keywords.Default;
                if (answer == null) return new T { Status = PromptStatus.Cancel };
                var keyword = options.Keywords.FirstOrDefault(k => k.Equals(answer, StringComparison.OrdinalIgnoreCase));
                if (keyword != null) return new T { Status = keywordStatus, StringResult = keyword };
                if (answer == "" && options.AllowNone) return new T { Status = PromptStatus.None };
                var result = answer == "" ? null : read(answer);
                if (result != null) return result;
            }
        }

        private static Point3d? ParsePoint(string text)
        {
            var xyz = text.Split(',').Select(v => { double d; return double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : double.NaN; }).ToArray();
            if (xyz.Length < 2 || xyz.Length > 3 || xyz.Any(double.IsNaN)) return null;
            return new Point3d(xyz[0], xyz[1], xyz.Length > 2 ? xyz[2] : 0);
        }

        public PromptEntityResult GetEntity(PromptEntityOptions options) => Prompt(options, PromptStatus.Keyword, answer =>
        {
            var entity = document.Database.Find(answer);
            if (entity == null) WriteMessage("\nNo entity has the handle " + answer + ".");
            else if (options.AllowedClasses.Count > 0 && !options.AllowedClasses.Any(t => t.IsInstanceOfType(entity))) WriteMessage("\n" + options.RejectMessage);
            else return new PromptEntityResult { Status = PromptStatus.OK, ObjectId = entity.ObjectId };
            return null;
        });

        /// <summary>Handles that name no entity are passed over; an empty selection is an error.</summary>
        public PromptSelectionResult GetSelection(PromptSelectionOptions options)
        {
            var answer = Ask(options.MessageForAdding);
            if (answer == null) return new PromptSelectionResult { Status = PromptStatus.Cancel };
            var ids = answer.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(document.Database.Find).Where(e => e != null).Select(e => e.ObjectId);
            if (!options.AllowDuplicates) ids = ids.Distinct();
            var set = ids.Take(options.SingleOnly ? 1 : int.MaxValue).ToArray();
            return new PromptSelectionResult { Status = set.Length > 0 ? PromptStatus.OK : PromptStatus.Error, Value = new SelectionSet(set) };
        }

        public PromptPointResult GetPoint(PromptPointOptions options) => Prompt(options, PromptStatus.Keyword, answer =>
        {
            var p = ParsePoint(answer.TrimStart('@'));
            if (p == null)
            {
                WriteMessage("\nInvalid point.");
                return null;
            }
            var b = answer.StartsWith("@") && options.UseBasePoint ? options.BasePoint : Point3d.Origin;
            return new PromptPointResult { Status = PromptStatus.OK, Value = new Point3d(b.X + p.Value.X, b.Y + p.Value.Y, b.Z + p.Value.Z) };
        });

        public PromptResult GetKeywords(PromptKeywordOptions options) => Prompt(options, PromptStatus.OK, answer =>
        {
            WriteMessage("\nInvalid option keyword.");
            return (PromptResult)null;
        });

        public PromptDoubleResult GetDouble(PromptDoubleOptions options) => Prompt(options, PromptStatus.Keyword, answer =>
        {
            double d;
            if (!double.TryParse(answer, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) WriteMessage("\nRequires a number or an option keyword.");
            else if (d < 0 && !options.AllowNegative) WriteMessage("\nValue must be positive.");
            else if (d == 0 && !options.AllowZero) WriteMessage("\nValue must be nonzero.");
            else return new PromptDoubleResult { Status = PromptStatus.OK, Value = d };
            return null;
        });
    }
}
