/*
 * Pairs a point with a distance value.
 */
using Teigha.Geometry;

namespace BrinoNor.classes
{
    public class PointDistance
    {
        public Point3d Point { get; set; }
        public double Distance { get; set; }
    }
}
