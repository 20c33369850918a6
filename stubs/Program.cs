// Stand-in for the CAD host program: `mono CadHost.exe <plug-in dll>` loads the plug-in as NETLOAD
// does, calls Initialize on its IExtensionApplication, then runs the command lines read from
// standard input until it ends, and calls Terminate. A line holding a [CommandMethod] name, in any
// case, runs that method. The host's own commands, to make and see a drawing: LINE, PLINE, REGION
// and LIST. It is not the host: one drawing in memory, nothing drawn.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Bricscad.ApplicationServices;
using Bricscad.EditorInput;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using Teigha.Runtime;

[assembly: InternalsVisibleTo("BrinoNor.Tests")]

namespace CadHost
{
    public static class Program
    {
        private static Document Doc => Application.DocumentManager.MdiActiveDocument;

        public static int Main(string[] args)
        {
            Application.DocumentManager.MdiActiveDocument = new Document();
            var plugin = Assembly.LoadFrom(args[0]);
            var app = (IExtensionApplication)Activator.CreateInstance(plugin.GetTypes().First(t => typeof(IExtensionApplication).IsAssignableFrom(t)));
            app.Initialize();
            var commands = plugin.GetTypes().Concat(typeof(Program).Assembly.GetTypes()).SelectMany(t => t.GetMethods())
                .Where(m => m.GetCustomAttribute<CommandMethodAttribute>() != null)
                .ToDictionary(m => m.GetCustomAttribute<CommandMethodAttribute>().GlobalName.ToUpperInvariant());
            string line;
            while ((line = Editor.Ask("Command")) != null)
            {
                MethodInfo command;
                if (line == "") continue;
                if (!commands.TryGetValue(line.ToUpperInvariant(), out command)) Doc.Editor.WriteMessage("\nUnknown command \"" + line + "\".");
                else
                {
                    try { command.Invoke(command.IsStatic ? null : Activator.CreateInstance(command.DeclaringType), null); }
                    catch (TargetInvocationException e) { Doc.Editor.WriteMessage("\n" + e.InnerException.Message); }
                }
            }
            app.Terminate();
            Console.WriteLine();
            return 0;
        }

        private static void Add(Entity entity) => Doc.Database.ModelSpace.AppendEntity(entity);

        [CommandMethod("LINE")]
        public static void MakeLine()
        {
            var start = Doc.Editor.GetPoint(new PromptPointOptions("Specify first point"));
            if (start.Status != PromptStatus.OK) return;
            var end = Doc.Editor.GetPoint(new PromptPointOptions("Specify next point") { UseBasePoint = true, BasePoint = start.Value });
            if (end.Status == PromptStatus.OK) Add(new Line(start.Value, end.Value));
        }

        /// <summary>Points until Enter, or C, which closes the polyline.</summary>
        [CommandMethod("PLINE")]
        public static void MakePline()
        {
            var pline = new Polyline();
            var options = new PromptPointOptions("Specify next point or [Close]") { AllowNone = true };
            options.Keywords.Add("C");
            PromptPointResult point;
            while ((point = Doc.Editor.GetPoint(options)).Status == PromptStatus.OK)
            {
                pline.AddVertexAt(pline.NumberOfVertices, new Point2d(point.Value.X, point.Value.Y), 0, 0, 0);
                options.UseBasePoint = true;
                options.BasePoint = point.Value;
            }
            pline.Closed = point.Status == PromptStatus.Keyword;
            if (pline.NumberOfVertices > 1) Add(pline);
        }

        /// <summary>Each closed polyline selected becomes a region and is erased.</summary>
        [CommandMethod("REGION")]
        public static void MakeRegion()
        {
            var selection = Doc.Editor.GetSelection(new PromptSelectionOptions());
            if (selection.Status != PromptStatus.OK) return;
            var count = 0;
            foreach (var id in selection.Value.GetObjectIds())
            {
                foreach (Region region in Region.CreateFromCurves(new DBObjectCollection { id.Target }))
                {
                    Add(region);
                    id.Target.Erase();
                    count++;
                }
            }
            Doc.Editor.WriteMessage("\n" + count + " Region(s) created.");
        }

        /// <summary>A line for each entity: handle, type, layer, closed or open, area, vertices.</summary>
        [CommandMethod("LIST")]
        public static void List()
        {
            foreach (var entity in Doc.Database.ModelSpace.Entities)
            {
                var pline = entity as Polyline;
                var line = entity as Line;
                var region = entity as Region;
                var vertices = pline != null ? Enumerable.Range(0, pline.NumberOfVertices).Select(pline.GetPoint3dAt)
                    : line != null ? new[] { line.StartPoint, line.EndPoint } : Enumerable.Empty<Point3d>();
                var area = pline != null ? pline.Area : region != null ? region.Area : 0;
                Doc.Editor.WriteMessage(string.Format(CultureInfo.InvariantCulture, "\n{0:X} {1} {2} {3} area={4:0.######} {5}",
                    entity.Handle, entity.GetType().Name.ToUpperInvariant(), entity.Layer,
                    pline != null && pline.Closed || region != null ? "closed" : "open", area, string.Join(" ", vertices)));
            }
        }
    }
}
