using System;
using System.Collections.Generic;
using System.Linq;
using Bricscad.ApplicationServices;
using Bricscad.EditorInput;
using Teigha.Colors;
using Teigha.DatabaseServices;
using Teigha.Geometry;

namespace BrinoNor.classes
{
    /// <summary>
    /// CAD helpers for the commands: prompts on the command line of the active document, and
    /// entities read, added, changed and erased in its drawing.
    /// </summary>
    public static class AcFunctions
    {
        private static Document Doc => Application.DocumentManager.MdiActiveDocument;

        public static void PrompMsg(string msg, bool newLineBefore = true, bool newLineAfter = false)
        {
            Doc.Editor.WriteMessage((newLineBefore ? "\n" : "") + msg + (newLineAfter ? "\n" : ""));
        }

        /// <summary>
        /// Asks for one entity of the given type; another type is refused with rejectMsg and asked
        /// again. ObjectId.Null when nothing is picked.
        /// </summary>
        public static ObjectId GetEntity(string prompt, string rejectMsg, Type type)
        {
            var peo = new PromptEntityOptions(prompt) { AllowNone = true };
            peo.SetRejectMessage(rejectMsg);
            peo.AddAllowedClass(type, false);
            var res = Doc.Editor.GetEntity(peo);
            return res.Status == PromptStatus.OK ? res.ObjectId : ObjectId.Null;
        }

        /// <summary>
        /// The ids of the entities selected, or null when the selection is empty or cancelled.
        /// </summary>
        public static ObjectId[] GetInScreen(string prompt, bool singleOnly, bool rejectObjectsOnLockedLayers, bool rejectObjectsFromNonCurrentSpace, bool allowDuplicates)
        {
            var pso = new PromptSelectionOptions
            {
                MessageForAdding = prompt,
                SingleOnly = singleOnly,
                RejectObjectsOnLockedLayers = rejectObjectsOnLockedLayers,
                RejectObjectsFromNonCurrentSpace = rejectObjectsFromNonCurrentSpace,
                AllowDuplicates = allowDuplicates
            };
            var res = Doc.Editor.GetSelection(pso);
            return res.Status == PromptStatus.OK ? res.Value.GetObjectIds() : null;
        }

        /// <summary>
        /// A point, boxed, with basePoint as the base of the prompt; null when none is given.
        /// </summary>
        public static object GetPointObj(string prompt, bool allowNone, bool useBasePoint, Point3d basePoint)
        {
            var ppo = new PromptPointOptions(prompt) { AllowNone = allowNone, UseBasePoint = useBasePoint, BasePoint = basePoint };
            var res = Doc.Editor.GetPoint(ppo);
            return res.Status == PromptStatus.OK ? (object)res.Value : null;
        }

        /// <summary>
        /// One of the space-separated keywords, defaultKeyword on Enter; null when cancelled.
        /// </summary>
        public static string GetStringOptions(string prompt, string keywords, string defaultKeyword)
        {
            var pko = new PromptKeywordOptions(prompt);
            AddKeywords(pko, keywords, ' ', defaultKeyword);
            var res = Doc.Editor.GetKeywords(pko);
            return res.Status == PromptStatus.OK ? res.StringResult : null;
        }

        /// <summary>
        /// The number typed, boxed, or one of the keywords (separated by separator) as a string,
        /// defaultKeyword on Enter when one is given; null when cancelled or nothing is given.
        /// </summary>
        public static object GetDoubleOrKeywordFromUser(string prompt, string keywords, char separator, string defaultKeyword, bool allowNone, bool allowNegative, bool allowZero)
        {
            var pdo = new PromptDoubleOptions(prompt) { AllowNone = allowNone, AllowNegative = allowNegative, AllowZero = allowZero };
            AddKeywords(pdo, keywords, separator, defaultKeyword);
            var res = Doc.Editor.GetDouble(pdo);
            if (res.Status == PromptStatus.Keyword) return res.StringResult;
            return res.Status == PromptStatus.OK ? (object)res.Value : null;
        }

        public static double AngleFromXAxis(Point3d p1, Point3d p2)
        {
            return Math.Atan2(p2.Y - p1.Y, p2.X - p1.X);
        }

        public static Point3d PolarPoint3D(Point3d basePoint, double angle, double distance)
        {
            return new Point3d(basePoint.X + distance * Math.Cos(angle), basePoint.Y + distance * Math.Sin(angle), basePoint.Z);
        }

        public static bool PlineIsClosed(ObjectId plineId)
        {
            return InTransaction(tr => ((Polyline)tr.GetObject(plineId, OpenMode.ForRead)).Closed);
        }

        public static string GetCurrentLayerName()
        {
            return InTransaction(tr => ((LayerTableRecord)tr.GetObject(Doc.Database.Clayer, OpenMode.ForRead)).Name);
        }

        /// <summary>
        /// What the commands read of an entity: EntityName (POLYGON for a closed polyline, else the
        /// type's name in capitals), ObjectId, Area of a polyline, and the points of a line. Null
        /// when it can't be read.
        /// </summary>
        public static AcEntity GetEntityFromObjectId(ObjectId id)
        {
            string errMsg;
            return InTransaction(tr =>
            {
                var ent = (Entity)tr.GetObject(id, OpenMode.ForRead);
                var acEnt = new AcEntity { ObjectId = id, EntityName = ent.GetType().Name.ToUpper() };
                var pline = ent as Polyline;
                var line = ent as Line;
                if (pline != null)
                {
                    if (pline.Closed) acEnt.EntityName = "POLYGON";
                    acEnt.Area = pline.Area;
                }
                else if (line != null)
                {
                    acEnt.StartPoint = line.StartPoint;
                    acEnt.EndPoint = line.EndPoint;
                    acEnt.MidPoint = new Point3d((line.StartPoint.X + line.EndPoint.X) / 2, (line.StartPoint.Y + line.EndPoint.Y) / 2, (line.StartPoint.Z + line.EndPoint.Z) / 2);
                }
                return acEnt;
            }, null, out errMsg);
        }

        /// <summary>
        /// Puts the entity on that layer, making the layer when the drawing lacks it.
        /// </summary>
        public static bool SetObjLayer(string layer, ObjectId id, out string errMsg)
        {
            return InTransaction(tr =>
            {
                var lt = (LayerTable)tr.GetObject(Doc.Database.LayerTableId, OpenMode.ForRead);
                if (!lt.Has(layer))
                {
                    var ltr = new LayerTableRecord { Name = layer };
                    lt.UpgradeOpen();
                    lt.Add(ltr);
                    tr.AddNewlyCreatedDBObject(ltr, true);
                }
                ((Entity)tr.GetObject(id, OpenMode.ForWrite)).Layer = layer;
                return true;
            }, false, out errMsg);
        }

        /// <summary>
        /// Offsets the polyline by width to one side, or to both when doubleSide. With offsetEnds its
        /// ends are first carried out by width along its end segments; with buffClossed the result
        /// is one closed polyline around the strip between the two sides, or between the polyline
        /// and its offset. Returns the ids added, or null with errMsg.
        /// </summary>
        public static ObjectIdCollection AddOffsetPolyline(ObjectId plineId, double width, bool doubleSide, out string errMsg, bool buffClossed = false, bool offsetEnds = false)
        {
            return InTransaction(tr =>
            {
                var pline = (Polyline)((Polyline)tr.GetObject(plineId, OpenMode.ForRead)).Clone();
                if (offsetEnds)
                {
                    var last = pline.NumberOfVertices - 1;
                    pline.SetPointAt(0, ToPoint2d(PolarPoint3D(pline.GetPoint3dAt(0), AngleFromXAxis(pline.GetPoint3dAt(1), pline.GetPoint3dAt(0)), width)));
                    pline.SetPointAt(last, ToPoint2d(PolarPoint3D(pline.GetPoint3dAt(last), AngleFromXAxis(pline.GetPoint3dAt(last - 1), pline.GetPoint3dAt(last)), width)));
                }
                var sides = pline.GetOffsetCurves(width).OfType<Polyline>().Take(1).ToList();
                if (doubleSide) sides.AddRange(pline.GetOffsetCurves(-width).OfType<Polyline>().Take(1));
                if (sides.Count == 0) throw new InvalidOperationException(AppModule.Translate("OFFSET_FAILED", "The polyline could not be offset"));
                if (buffClossed)
                {
                    // Along the first side, then back along the other side or the polyline.
                    var back = doubleSide ? sides[1] : pline;
                    for (var i = back.NumberOfVertices - 1; i >= 0; i--) sides[0].AddVertexAt(sides[0].NumberOfVertices, ToPoint2d(back.GetPoint3dAt(i)), 0, 0, 0);
                    sides[0].Closed = true;
                    sides.RemoveRange(1, sides.Count - 1);
                }
                var ids = new ObjectIdCollection();
                foreach (var side in sides) ids.Add(AppendEntity(tr, side));
                return ids;
            }, null, out errMsg);
        }

        public static ObjectId AddLine(Point3d start, Point3d end, bool visible, string layer, Color color, string linetype, LineWeight lineWeight)
        {
            return AddEntity(new Line(start, end), visible, layer, color, linetype, lineWeight);
        }

        public static ObjectId AddPolyline(Point3dCollection points, List<double> bulges, bool closed, bool visible, string layer, Color color, string linetype, LineWeight lineWeight)
        {
            var pline = new Polyline();
            for (var i = 0; i < points.Count; i++) pline.AddVertexAt(i, ToPoint2d(points[i]), bulges[i], 0, 0);
            pline.Closed = closed;
            return AddEntity(pline, visible, layer, color, linetype, lineWeight);
        }

        /// <summary>
        /// A region made from a closed polyline, which stays; ObjectId.Null when it can't be made.
        /// </summary>
        public static ObjectId PolylineToRegion(ObjectId plineId)
        {
            string errMsg;
            return InTransaction(tr =>
            {
                var curves = new DBObjectCollection { tr.GetObject(plineId, OpenMode.ForRead) };
                return AppendEntity(tr, (Region)Region.CreateFromCurves(curves)[0]);
            }, ObjectId.Null, out errMsg);
        }

        /// <summary>Region regionId becomes the union of both regions.</summary>
        public static ObjectId RegionUnion(ObjectId regionId, ObjectId otherId)
        {
            return RegionBoolean(regionId, otherId, BooleanOperationType.BoolUnite);
        }

        /// <summary>Region regionId becomes the overlap of both; ObjectId.Null when they don't overlap.</summary>
        public static ObjectId RegionIntersect(ObjectId regionId, ObjectId otherId)
        {
            return RegionBoolean(regionId, otherId, BooleanOperationType.BoolIntersect);
        }

        /// <summary>
        /// Explodes the region to its edges and chains them end to end, within AppTolerance, into one
        /// closed polyline for each loop: an outline, a hole or a separate part. Returns their ids.
        /// </summary>
        public static ObjectIdCollection GetPlinesFromRegion(ObjectId regionId)
        {
            var tol = AppModule.AppTolerance;
            return InTransaction(tr =>
            {
                var parts = new DBObjectCollection();
                ((Region)tr.GetObject(regionId, OpenMode.ForRead)).Explode(parts);
                // A region of separate parts explodes into a region for each part.
                for (var i = 0; i < parts.Count; i++) (parts[i] as Region)?.Explode(parts);
                var edges = parts.OfType<Line>().ToList();
                var ids = new ObjectIdCollection();
                while (edges.Count > 0)
                {
                    var pline = new Polyline();
                    var start = edges[0].StartPoint;
                    var next = edges[0].EndPoint;
                    edges.RemoveAt(0);
                    pline.AddVertexAt(0, ToPoint2d(start), 0, 0, 0);
                    while (!next.IsEqualTo(start, tol))
                    {
                        var edge = edges.FirstOrDefault(e => e.StartPoint.IsEqualTo(next, tol) || e.EndPoint.IsEqualTo(next, tol));
                        if (edge == null) break;
                        edges.Remove(edge);
                        pline.AddVertexAt(pline.NumberOfVertices, ToPoint2d(next), 0, 0, 0);
                        next = edge.StartPoint.IsEqualTo(next, tol) ? edge.EndPoint : edge.StartPoint;
                    }
                    pline.Closed = true;
                    ids.Add(AppendEntity(tr, pline));
                }
                return ids;
            });
        }

        public static void RemoveEntity(ObjectId id)
        {
            InTransaction(tr =>
            {
                tr.GetObject(id, OpenMode.ForWrite).Erase();
                return true;
            });
        }

        public static void RemoveEntities(ObjectIdCollection ids)
        {
            foreach (ObjectId id in ids) RemoveEntity(id);
        }

        private static ObjectId RegionBoolean(ObjectId regionId, ObjectId otherId, BooleanOperationType operation)
        {
            return InTransaction(tr =>
            {
                var region = (Region)tr.GetObject(regionId, OpenMode.ForWrite);
                region.BooleanOperation(operation, (Region)tr.GetObject(otherId, OpenMode.ForWrite));
                return region.IsNull ? ObjectId.Null : regionId;
            });
        }

        /// <summary>
        /// Adds the entity with the given properties; a null layer, colour or linetype keeps the
        /// drawing's current one. ObjectId.Null when it fails.
        /// </summary>
        private static ObjectId AddEntity(Entity ent, bool visible, string layer, Color color, string linetype, LineWeight lineWeight)
        {
            string errMsg;
            return InTransaction(tr =>
            {
                ent.Visible = visible;
                if (layer != null) ent.Layer = layer;
                if (color != null) ent.Color = color;
                if (linetype != null) ent.Linetype = linetype;
                ent.LineWeight = lineWeight;
                return AppendEntity(tr, ent);
            }, ObjectId.Null, out errMsg);
        }

        private static ObjectId AppendEntity(Transaction tr, Entity ent)
        {
            var space = (BlockTableRecord)tr.GetObject(Doc.Database.CurrentSpaceId, OpenMode.ForWrite);
            var id = space.AppendEntity(ent);
            tr.AddNewlyCreatedDBObject(ent, true);
            return id;
        }

        private static void AddKeywords(PromptOptions options, string keywords, char separator, string defaultKeyword)
        {
            foreach (var keyword in keywords.Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries)) options.Keywords.Add(keyword);
            if (!string.IsNullOrEmpty(defaultKeyword)) options.Keywords.Default = defaultKeyword;
        }

        private static Point2d ToPoint2d(Point3d p)
        {
            return new Point2d(p.X, p.Y);
        }

        private static T InTransaction<T>(Func<Transaction, T> work)
        {
            using (var tr = Doc.Database.TransactionManager.StartTransaction())
            {
                var result = work(tr);
                tr.Commit();
                return result;
            }
        }

        /// <summary>As InTransaction, but a failure gives failed, with its message in errMsg.</summary>
        private static T InTransaction<T>(Func<Transaction, T> work, T failed, out string errMsg)
        {
            errMsg = string.Empty;
            try
            {
                return InTransaction(work);
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                return failed;
            }
        }
    }
}
