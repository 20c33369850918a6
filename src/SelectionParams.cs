/*
 * Holds selection filters and turns them into comma-separated strings of entity type names and of
 * layer names. The type string is built from numeric codes, with 1 and 4 both giving
 * POLYLINE,LWPOLYLINE. Codes outside 1 to 9 add nothing.
 */
using System.Collections.Generic;

namespace BrinoNor.classes
{    
    public class SelectionParams
    {
        /// <summary>
        /// The arguments replace the initialized lists, so a null list leaves the property null and
        /// makes the foreach in CadTypes or CadLayers throw.
        /// </summary>
        public SelectionParams(int gType, bool manualSelection, List<ObjType> objectTypes, List<string> layerNames)
        {
            GeomType        = gType;
            ObjectTypes     = objectTypes;
            LayerNames      = layerNames;
            ManualSelection = manualSelection; 
        }
        public int GeomType { get; set; } 
        public bool ManualSelection { get; set; }
        public List<ObjType> ObjectTypes { get; set; } = new List<ObjType>();
        public List<string> LayerNames { get; set; } = new List<string>();
        /// <summary>
        /// Example: codes 2 then 1 give "LINE,POLYLINE,LWPOLYLINE". Repeats are not merged, so
        /// codes 1 and 4 give "POLYLINE,LWPOLYLINE,POLYLINE,LWPOLYLINE".
        /// </summary>
        public string CadTypes()
        {
            var strTypes = "";
            foreach (var ot in ObjectTypes)
            {
                switch (ot.code)
                {
                    case 1: //Polilíneas
                        if (string.IsNullOrWhiteSpace(strTypes)) strTypes = "POLYLINE,LWPOLYLINE";
                        else strTypes += ",POLYLINE,LWPOLYLINE";
                        break;
                    case 2: //Lineas
                        if (string.IsNullOrWhiteSpace(strTypes)) strTypes = "LINE";
                        else strTypes += ",LINE";
                        break;
                    case 3: //Arc
                        if (string.IsNullOrWhiteSpace(strTypes)) strTypes = "ARC";
                        else strTypes += ",ARC";
                        break;
                    case 4: //Poligonos
                        if (string.IsNullOrWhiteSpace(strTypes)) strTypes = "POLYLINE,LWPOLYLINE";
                        else strTypes += ",POLYLINE,LWPOLYLINE";
                        break;
                    case 5: //Círculos
                        if (string.IsNullOrWhiteSpace(strTypes)) strTypes = "CIRCLE";
                        else strTypes += ",CIRCLE";
                        break;
                    case 6: //Blocks
                        if (string.IsNullOrWhiteSpace(strTypes)) strTypes = "INSERT";
                        else strTypes += ",INSERT";
                        break;
                    case 7: //Textos
                        if (string.IsNullOrWhiteSpace(strTypes)) strTypes = "TEXT";
                        else strTypes += ",TEXT";
                        break;
                    case 8: //TextosM
                        if (string.IsNullOrWhiteSpace(strTypes)) strTypes = "MTEXT";
                        else strTypes += ",MTEXT";
                        break;
                    case 9: //Puntos
                        if (string.IsNullOrWhiteSpace(strTypes)) strTypes = "POINT";
                        else strTypes += ",POINT";
                        break;
                }
            }
            return strTypes;
        }

        /// <summary>
        /// Example: "A" and "B" give "A,B", and an empty list gives "". Empty names before the
        /// first non-empty one are dropped, because the string is still empty when the next name
        /// arrives.
        /// </summary>
        public string CadLayers()
        {
            var strLayers = "";
            foreach (var name in LayerNames)
            {
                if (string.IsNullOrEmpty(strLayers)) strLayers = name;
                else strLayers += ("," + name);
            }
            return strLayers;
        }
    }
}
