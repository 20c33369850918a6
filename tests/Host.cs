using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BrinoNor.classes;
using BrinoNor.forms;
using Teigha.DatabaseServices;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace BrinoNor.Tests
{
    /// <summary>
    /// Runs the host stand-in on the plug-in, as its start command does, with a script as standard
    /// input.
    /// </summary>
    internal static class Host
    {
        public static string CfgPath => AppModule.AppPath(true) + AppModule.cfgFile;

        /// <summary>
        /// Returns what the host printed. Each window that opens while it runs, the splash aside,
        /// goes to onDialog, which closes it by default.
        /// </summary>
        public static string Run(string script, Action<Form> onDialog = null)
        {
            var output = new StringWriter();
            var stdout = Console.Out;
            var seen = new HashSet<Form>();
            var timer = new Timer { Interval = 300 };
            timer.Tick += (s, e) =>
            {
                foreach (var form in Application.OpenForms.Cast<Form>().Where(f => !(f is FrmSplash) && seen.Add(f)).ToList())
                    (onDialog ?? (f => f.Close()))(form);
            };
            Console.SetIn(new StringReader(script));
            Console.SetOut(output);
            timer.Start();
            try
            {
                CadHost.Program.Main(new[] { typeof(AppModule).Assembly.Location });
            }
            finally
            {
                timer.Dispose();
                Console.SetOut(stdout);
            }
            return output.ToString();
        }

        public static List<T> Entities<T>() where T : Entity =>
            Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database.ModelSpace.Entities.OfType<T>().ToList();

        public static List<string> Vertices(Polyline p) =>
            Enumerable.Range(0, p.NumberOfVertices).Select(i => p.GetPoint3dAt(i).ToString()).OrderBy(v => v, StringComparer.Ordinal).ToList();
    }
}
