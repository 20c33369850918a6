/*
 * Runs the plug-in's commands end to end. Each test gives Host.Run a script of host commands,
 * points and answers, and answers every dialog through a callback that fills in controls and
 * clicks a button. It then checks the printed text and the entities left in model space. Handles
 * count from 1 in drawing order, so a script picks objects by those numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BrinoNor.classes;
using BrinoNor.forms;
using Teigha.DatabaseServices;
using Xunit;

namespace BrinoNor.Tests
{
    public class CommandTests
    {
        private const string Squares = "PLINE\n0,0\n10,0\n10,10\n0,10\nC\nPLINE\n5,5\n15,5\n15,15\n5,15\nC\nPLINE\n30,0\n40,0\n40,10\n30,10\nC\n";
        private const string OpenPline = "PLINE\n0,0\n10,0\n10,10\n\n";

        /// <summary>
        /// Answers the buffer dialog: it checks that FrmBuffer opened with BRCTK_TEMP as the layer,
        /// sets width 2 and the three boxes as given, replaces the layer unless it is null, and
        /// clicks OK.
        /// </summary>
        private static Action<Form> Buffer(bool doubleSide, bool closed, bool ends, string layer) => f =>
        {
            Assert.IsType<FrmBuffer>(f);
            Assert.Equal("BRCTK_TEMP", f.Controls.Find("txtLayerForOffsets", true)[0].Text);
            f.Controls.Find("txtOffsetWidth", true)[0].Text = "2";
            ((CheckBox)f.Controls.Find("chkDoubleSide", true)[0]).Checked = doubleSide;
            ((CheckBox)f.Controls.Find("chkBufferClossed", true)[0]).Checked = closed;
            ((CheckBox)f.Controls.Find("chkOffsetEndsPline", true)[0]).Checked = ends;
            if (layer != null) f.Controls.Find("txtLayerForOffsets", true)[0].Text = layer;
            ((Button)f.Controls.Find("btnOk", true)[0]).PerformClick();
        };

        /// <summary>
        /// Keeps the polylines the commands created, since every entity the script drew has a
        /// handle below firstHandle.
        /// </summary>
        private static List<Polyline> New(IEnumerable<Polyline> plines, int firstHandle) =>
            plines.Where(p => p.Handle >= firstHandle).ToList();

        [Fact]
        public void About_shows_the_name_and_version()
        {
            string text = null;
            Host.Run("TK_ABOUT\n", f =>
            {
                text = f.Controls["lblName"].Text;
                ((Button)f.Controls["btnClose"]).PerformClick();
            });
            Assert.Contains(AppModule.AppName, text);
            Assert.Contains(typeof(AppModule).Assembly.GetName().Version.ToString(), text);
        }

        [Fact]
        public void Buffer_offsets_each_open_polyline_picked_to_both_sides_and_cancel_makes_nothing()
        {
            var dialogs = 0;
            var output = Host.Run(OpenPline + "PLINE\n20,0\n30,0\n30,10\nC\nTK_BUFFER\nTK_BUFFER\n2\n1\n1\n\n", f =>
            {
                // The dialog of the first TK_BUFFER is cancelled, and the second is answered for
                // both sides.
                if (dialogs++ == 0) ((Button)f.Controls.Find("btnCancel", true)[0]).PerformClick();
                else Buffer(true, false, false, null)(f);
            });
            // Picking polyline 2, which is closed, prints this error; picking the open polyline 1
            // twice then gives two pairs of offsets.
            Assert.Contains("Error: Se requiere una polilínea abierta", output);
            Assert.EndsWith("Proceso terminado\nCommand: *Cancel*\n", output);
            var offsets = New(Host.Entities<Polyline>(), 3);
            Assert.Equal(4, offsets.Count);
            Assert.All(offsets, p => Assert.Equal("BRCTK_TEMP", p.Layer));
            // At distance 2 the path (0,0)-(10,0)-(10,10) moves left to (0,2)-(8,2)-(8,10) and
            // right to (0,-2)-(12,-2)-(12,10); vertices are compared sorted as text.
            Assert.Equal(new[] { "0,2", "8,10", "8,2" }, Host.Vertices(offsets[0]));
            Assert.Equal(new[] { "0,-2", "12,-2", "12,10" }, Host.Vertices(offsets[1]));
        }

        [Fact]
        public void Buffer_closes_the_strip_around_the_polyline_carried_past_its_ends_on_a_new_layer()
        {
            Host.Run(OpenPline + "TK_BUFFER\n1\n\n", Buffer(true, true, true, "ZANJA"));
            var buffer = New(Host.Entities<Polyline>(), 2).Single();
            Assert.True(buffer.Closed);
            Assert.Equal("ZANJA", buffer.Layer);
            // With the ends carried 2 further, the strip is the square from -2 to 12, area 196,
            // less the square x -2..8 by y 2..12, area 100, leaving 96.
            Assert.Equal(96, buffer.Area, 6);
            Assert.Equal(new[] { "-2,-2", "-2,2", "12,-2", "12,12", "8,12", "8,2" }, Host.Vertices(buffer));
        }

        [Fact]
        public void Plunion_merges_the_closed_polylines_selected_into_outlines_on_the_current_layer()
        {
            // 6 is closed with two vertices, so it can't become a region and has to stay.
            Host.Run(Squares + "LINE\n0,20\n10,20\nPLINE\n0,30\n10,30\n\nPLINE\n20,20\n30,20\nC\nTK_PLUNION\n1 4\nTK_PLUNION\n1 2 3 4 5 6\n");
            Assert.Empty(Host.Entities<Region>());
            Assert.Single(Host.Entities<Line>());
            var plines = Host.Entities<Polyline>();
            // The kept polylines 5 and 6 come first and the outlines after them: squares 1 and 2
            // overlap by 5 by 5, giving 100 + 100 - 25 = 175, and square 3 stays 100.
            Assert.Equal(5, plines[0].Handle);
            Assert.Equal(6, plines[1].Handle);
            Assert.Equal(new[] { 100.0, 175.0 }, plines.Skip(2).Select(p => p.Area).OrderBy(a => a));
            Assert.All(plines.Skip(2), p => Assert.Equal("0", p.Layer));
        }

        [Fact]
        public void Region2pline_turns_a_region_back_into_its_polyline()
        {
            var output = Host.Run("PLINE\n0,0\n4,0\n4,3\nC\nPLINE\n10,0\n14,0\n14,3\nC\nREGION\n1\nTK_REGION2PLINE\n2\n3\n");
            // Polyline 2 is refused and the prompt repeats, so the next answer, 3, the region made
            // from polyline 1, is taken.
            Assert.Contains("\nLa entidad recibida no es una región\nSeleccione la región", output);
            Assert.Empty(Host.Entities<Region>());
            var pline = New(Host.Entities<Polyline>(), 3).Single();
            Assert.Equal(6, pline.Area, 9);
            Assert.Equal(new[] { "0,0", "4,0", "4,3" }, Host.Vertices(pline));
        }

        [Fact]
        public void Cutpolygon_cuts_pieces_of_the_area_asked_side_by_side_from_the_baseline()
        {
            const string cut = "TK_CUTPOLYGON\n1\n2\n";
            var output = Host.Run("PLINE\n0,0\n100,0\n100,50\n0,50\nC\nLINE\n0,0\n0,50\n" + OpenPline +
                "TK_CUTPOLYGON\n3\n" + cut + "-50,25\n1\n1000\n" + cut + "50,25\n1\n0\n" + cut + "50,25\n1\n6000\n" +
                cut + "50,25\n\n1000\n" + cut + "50,25\n2\n1500\n" + cut + "50,25\n3\n4\n");
            Assert.Contains("Error: Se requiere una polilínea cerrada", output);
            Assert.Contains("El área buscada es mayor o igual", output);
            Assert.Equal(2, output.Split(new[] { "no puede aportar más área" }, StringSplitOptions.None).Length - 1);
            Assert.Equal(2, Host.Entities<Line>().Single().Handle);
            var pieces = New(Host.Entities<Polyline>(), 4);
            Func<double, IEnumerable<double>> leftEdges = area => pieces.Where(p => Math.Abs(p.Area - area) <= 0.00001)
                .Select(p => Math.Round(Enumerable.Range(0, p.NumberOfVertices).Min(i => p.GetPoint3dAt(i).X), 4));
            Assert.Equal(8, pieces.Count);
            Assert.Equal(new[] { 0.0 }, leftEdges(1000));
            // On a strip 50 high, 1500 is 30 wide, so pieces start at 0, 30 and 60, and the 10
            // left (area 500) can't give another; quarters of 5000 are 25 wide.
            Assert.Equal(new[] { 0.0, 30, 60 }, leftEdges(1500));
            Assert.Equal(new[] { 0.0, 25, 50, 75 }, leftEdges(1250));
            Assert.Equal(5000, Host.Entities<Polyline>()[0].Area);
        }
    }
}
