/*
 * Carries one drawing entity's identity, geometry, text and layer as plain settable properties;
 * nothing here checks the values or keeps them in step with the database object they describe.
 */
using System.Collections.Generic;
using Teigha.DatabaseServices;
using Teigha.Geometry;

namespace BrinoNor.classes
{
    public class AcEntity
    {
        #region Public Properties

        public string EntityName { get; set; }
        public ObjectId ObjectId { get; set; }
        public bool PlineIsClosed { get; set; }
        public double Area { get; set; }
        public double Lenght { get; set; }
        public Point3d InsertionPoint { get; set; }
        public string TextString { get; set; }

        public Point3d StartPoint { get; set; }
        public Point3d EndPoint { get; set; }
        public Point3d Center { get; set; }
        public double Radius { get; set; }
        public double Rotation { get; set; }
        public string BlockName { get; set; }
        public double StartAngle { get; set; }
        public double EndAngle { get; set; }
        public double Angle { get; set; }
        public Scale3d Scale { get; set; }

        /// <summary>
        /// Both lists start empty rather than null, so callers can add points and bulges at once;
        /// nothing here keeps their counts equal.
        /// </summary>
        public List<Point3d> Vertex { get; set; } = new List<Point3d>();
        public List<double> Bulges { get; set; } = new List<double>();
        public string Layer { get; set; }
        public double ArcBulge { get; set; }
        public Point3d MidPoint { get; set; }
        public Point3d LabelPoint { get; set; }
        public int GeomType { get; set; }
        public int DatabaseId { get; set; }

        public override string ToString()
        {
            // Returns EntityName unchanged, so the result is null while no name has been set.
            return EntityName;
        }

        #endregion
    }
}
