// Stand-in for the CAD host's drawing API (the Teigha namespaces): only the types and members that
// the plug-in calls, over one drawing held in memory. It is not the host. Geometry (polyline areas,
// offset curves, regions and their union and intersection, exploding a region) is handed on to
// NetTopologySuite and has straight segments only: polyline bulges and widths are ignored.
// Changes take effect at once; a transaction only hands out the objects.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NetTopologySuite.Geometries;
using NetTopologySuite.Geometries.Utilities;
using NetTopologySuite.Operation.Buffer;
using Teigha.Colors;
using Teigha.Geometry;

namespace Teigha.Runtime
{
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) { GlobalName = globalName; }
        public string GlobalName { get; }
    }
}

namespace Teigha.Colors
{
    public sealed class Color { }
}

namespace Teigha.Geometry
{
    public struct Tolerance
    {
        public Tolerance(double equalVector, double equalPoint) { EqualVector = equalVector; EqualPoint = equalPoint; }
        public double EqualVector { get; }
        public double EqualPoint { get; }
    }

    public struct Point2d
    {
        public Point2d(double x, double y) { X = x; Y = y; }
        public double X { get; }
        public double Y { get; }
    }

    public struct Point3d
    {
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public static Point3d Origin => new Point3d(0, 0, 0);
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public bool IsEqualTo(Point3d p, Tolerance tol) =>
            Math.Sqrt((X - p.X) * (X - p.X) + (Y - p.Y) * (Y - p.Y) + (Z - p.Z) * (Z - p.Z)) <= tol.EqualPoint;
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0:0.######},{1:0.######}", X, Y);
    }

    public class Point3dCollection : List<Point3d> { }

    public struct Scale3d { }
}

namespace Teigha.DatabaseServices
{
    public enum OpenMode { ForRead, ForWrite }

    public enum LineWeight { ByLayer = -1, LineWeight000 = 0 }

    public enum BooleanOperationType { BoolUnite, BoolIntersect }

    public struct ObjectId
    {
        internal ObjectId(DBObject target) { Target = target; }
        internal DBObject Target { get; }
        public static ObjectId Null => default(ObjectId);
        public bool IsNull => Target == null;
        public bool IsErased => Target != null && Target.IsErased;
        public static bool operator ==(ObjectId a, ObjectId b) => a.Target == b.Target;
        public static bool operator !=(ObjectId a, ObjectId b) => a.Target != b.Target;
        public override bool Equals(object obj) => obj is ObjectId id && id == this;
        public override int GetHashCode() => Target == null ? 0 : Target.GetHashCode();
    }

    public class ObjectIdCollection : List<ObjectId> { }

    public class DBObjectCollection : List<DBObject> { }

    public class DBObject : IDisposable
    {
        public ObjectId ObjectId { get; internal set; }
        internal long Handle { get; set; }
        public bool IsErased { get; private set; }
        /// <summary>
        /// Erases with no check in this stub; the host throws when the object was not opened for
        /// write.
        /// </summary>
        public void Erase() => IsErased = true;
        /// <summary>
        /// Does nothing in this stub; in the host it reopens an object held for read so that it can
        /// be changed.
        /// </summary>
        public void UpgradeOpen() { }
        public void Dispose() { }
    }

    public class Entity : DBObject
    {
        public string Layer { get; set; }
        public Color Color { get; set; }
        public string Linetype { get; set; }
        public LineWeight LineWeight { get; set; } = LineWeight.ByLayer;
        public bool Visible { get; set; } = true;
    }

    public class Line : Entity
    {
        public Line(Point3d start, Point3d end) { StartPoint = start; EndPoint = end; }
        public Point3d StartPoint { get; set; }
        public Point3d EndPoint { get; set; }
    }

    public class Polyline : Entity
    {
        private List<Point2d> vertices = new List<Point2d>();
        public bool Closed { get; set; }
        public int NumberOfVertices => vertices.Count;
        public double Area => Closed && vertices.Count > 2 ? ToPolygon().Area : 0;
        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth) => vertices.Insert(index, pt);
        public void SetPointAt(int index, Point2d pt) => vertices[index] = pt;
        public Point3d GetPoint3dAt(int index) => new Point3d(vertices[index].X, vertices[index].Y, 0);

        public object Clone()
        {
            var copy = (Polyline)MemberwiseClone();
            copy.vertices = new List<Point2d>(vertices);
            copy.ObjectId = ObjectId.Null;
            return copy;
        }

        /// <summary>The parallel curve at that distance, to the left for a positive one; open polylines only.</summary>
        public DBObjectCollection GetOffsetCurves(double offsetDist)
        {
            var line = Region.Factory.CreateLineString(Coordinates(false));
            var curve = OffsetCurve.GetCurve(line, offsetDist, BufferParameters.DefaultQuadrantSegments, JoinStyle.Mitre, BufferParameters.DefaultMitreLimit);
            var offset = new Polyline();
            foreach (var c in curve.Coordinates) offset.vertices.Add(new Point2d(c.X, c.Y));
            return new DBObjectCollection { offset };
        }

        internal Polygon ToPolygon() => Region.Factory.CreatePolygon(Coordinates(true));

        private Coordinate[] Coordinates(bool ring) =>
            vertices.Concat(ring ? vertices.Take(1) : Enumerable.Empty<Point2d>()).Select(v => new Coordinate(v.X, v.Y)).ToArray();
    }

    public class Region : Entity
    {
        internal static readonly GeometryFactory Factory = new GeometryFactory();
        private NetTopologySuite.Geometries.Geometry shape;
        private Region(NetTopologySuite.Geometries.Geometry shape) { this.shape = shape; }
        public double Area => shape.Area;
        public bool IsNull => shape.Area == 0;

        /// <summary>
        /// One region for each closed polyline among the curves. A polyline that crosses itself or
        /// encloses nothing is refused.
        /// </summary>
        public static DBObjectCollection CreateFromCurves(DBObjectCollection curves)
        {
            // Only closed polylines give regions in this stub; the host also builds them from
            // lines, arcs and other curves joined into closed loops.
            var polygons = curves.OfType<Polyline>().Where(p => p.Closed).Select(p => p.ToPolygon()).ToList();
            if (polygons.Any(p => !p.IsValid)) throw new ArgumentException("eInvalidInput");
            var regions = new DBObjectCollection();
            regions.AddRange(polygons.Select(p => new Region(p)));
            return regions;
        }

        /// <summary>This region becomes the result, and the other one is emptied.</summary>
        public void BooleanOperation(BooleanOperationType operation, Region other)
        {
            shape = operation == BooleanOperationType.BoolUnite ? shape.Union(other.shape) : shape.Intersection(other.shape);
            other.shape = Polygon.Empty;
        }

        /// <summary>Adds a line for each edge of each loop: outlines, holes and separate parts.</summary>
        public void Explode(DBObjectCollection entitySet)
        {
            foreach (Polygon part in PolygonExtracter.GetPolygons(shape))
                foreach (var ring in part.InteriorRings.Prepend(part.ExteriorRing))
                    for (var i = 1; i < ring.NumPoints; i++)
                        entitySet.Add(new Line(ToPoint(ring.GetCoordinateN(i - 1)), ToPoint(ring.GetCoordinateN(i))));
        }

        private static Point3d ToPoint(Coordinate c) => new Point3d(c.X, c.Y, 0);
    }

    public class LayerTableRecord : DBObject
    {
        private string name;
        public string Name
        {
            get { return name; }
            set
            {
                if (string.IsNullOrWhiteSpace(value) || value.IndexOfAny("<>/\\\":;?*|,=`".ToCharArray()) >= 0)
                    throw new ArgumentException("Invalid layer name: \"" + value + "\"");
                name = value;
            }
        }
    }

    public class LayerTable : DBObject
    {
        internal readonly List<LayerTableRecord> Records = new List<LayerTableRecord>();
        public bool Has(string name) => Records.Any(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// A record whose name is already in the table is added again here, whereas the host
        /// refuses a duplicate name.
        /// </summary>
        public ObjectId Add(LayerTableRecord record)
        {
            record.ObjectId = new ObjectId(record);
            Records.Add(record);
            return record.ObjectId;
        }
    }

    public class BlockTableRecord : DBObject
    {
        private readonly List<Entity> entities = new List<Entity>();
        private readonly Database database;
        internal BlockTableRecord(Database database) { this.database = database; }

        /// <summary>The entities not erased, in the order they were added.</summary>
        internal IEnumerable<Entity> Entities => entities.Where(e => !e.IsErased);

        /// <summary>Gives the entity the next handle, and the current layer when it has none.</summary>
        public ObjectId AppendEntity(Entity entity)
        {
            // Handles here count from 1 within model space alone, erased entities included; in the
            // host every object of the database, table records too, takes its handle from one
            // sequence.
            entity.Handle = entities.Count + 1;
            entity.ObjectId = new ObjectId(entity);
            if (entity.Layer == null) entity.Layer = ((LayerTableRecord)database.Clayer.Target).Name;
            entities.Add(entity);
            return entity.ObjectId;
        }
    }

    public class Database
    {
        public Database()
        {
            var modelSpace = new BlockTableRecord(this);
            CurrentSpaceId = modelSpace.ObjectId = new ObjectId(modelSpace);
            var layers = new LayerTable();
            LayerTableId = layers.ObjectId = new ObjectId(layers);
            Clayer = layers.Add(new LayerTableRecord { Name = "0" });
        }

        public ObjectId CurrentSpaceId { get; }
        public ObjectId LayerTableId { get; }
        public ObjectId Clayer { get; set; }
        public TransactionManager TransactionManager { get; } = new TransactionManager();
        internal BlockTableRecord ModelSpace => (BlockTableRecord)CurrentSpaceId.Target;

        /// <summary>The entity with that handle, written in hexadecimal as LIST shows it.</summary>
        internal Entity Find(string handle)
        {
            long h;
            return long.TryParse(handle, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out h) ? ModelSpace.Entities.FirstOrDefault(e => e.Handle == h) : null;
        }
    }

    public class TransactionManager
    {
        public Transaction StartTransaction() => new Transaction();
    }

    public class Transaction : IDisposable
    {
        /// <summary>
        /// The open mode is ignored in this stub, so an object got for read can be changed; the
        /// host throws when an object opened for read is modified.
        /// </summary>
        public DBObject GetObject(ObjectId id, OpenMode mode)
        {
            if (id.IsNull) throw new InvalidOperationException("eNullObjectId");
            if (id.IsErased) throw new InvalidOperationException("eWasErased");
            return id.Target;
        }

        /// <summary>
        /// Does nothing here; in the host it ties the new object to the transaction so that
        /// aborting the transaction removes it again.
        /// </summary>
        public void AddNewlyCreatedDBObject(DBObject obj, bool add) { }
        public void Commit() { }
        public void Dispose() { }
    }
}
