/*
 * Implements the drawing commands: an about box, a buffer of open polylines, a union of polygons,
 * the turning of a region into polylines, and a cut that finds a line enclosing a requested area
 * of a polygon. Every command talks to the user through AcFunctions prompts and reports errors
 * there instead of throwing. All text passes through AppModule.Translate, with an English
 * fallback. CutPolygon collects the polygon, a baseline, a direction and an area, then calls
 * ProcessCut once or in a loop. ProcessCut sweeps a strip out from the baseline, intersects it
 * with the polygon as regions, and resizes the strip until the overlap matches the area, creating
 * and erasing temporary entities on each pass.
 */
using System;
using System.Windows.Forms;
using Teigha.Geometry;
using Teigha.DatabaseServices;
using Teigha.Colors;
using BrinoNor.forms;

namespace BrinoNor.classes
{
    public static class AppCommands
    {
        /// <summary>
        /// Shows the about dialog modally and disposes it once the user closes it.
        /// </summary>
        public static void ShowAbout()
        {
            var fAbout = new FrmAbout();
            fAbout.ShowDialog();
            fAbout.Dispose();
        }

        /// <summary>
        /// Reads the buffer options once from the dialog, then keeps asking for polylines until the
        /// user gives no selection. Each open polyline is offset by AddOffsetPolyline, and the
        /// resulting entities are moved to the chosen layer. A closed polyline or a failed offset
        /// is reported, and the command asks for the next polyline instead of stopping.
        /// </summary>
        public static void SetBuffer()
        {
            // Declared outside the try so that the finally block can dispose it on every exit
            // path.
            FrmBuffer formOffsetData = null;
            try
            {
                formOffsetData = new FrmBuffer();

                if (formOffsetData.ShowDialog() == DialogResult.OK)
                {
                    // Filled by AddOffsetPolyline through its out parameter and printed only when
                    // that call returns null.
                    var ErrMsg = string.Empty;

                    var offsetWidth = formOffsetData.OffsetWidth;
                    var OffsetEndsPlines = formOffsetData.OffsetEndsPline;
                    var layerForOffsets = formOffsetData.LayerForOffsets;
                    var buffClossed = formOffsetData.BufferClossed;
                    var doubleSide = formOffsetData.DoubleSide;

                    // The only ways out are the break on an empty selection or an exception, so
                    // one run can buffer several polylines.
                    do
                    {
                        var objPline = AcFunctions.GetEntity(AppModule.Translate("SELECT_PLINE_TO_BUFFER", "Select polyline to generate the buffer"), AppModule.Translate("OBJECT_NOT_IS_PLINE","The selected object is not a polyline"), typeof(Polyline));

                        // ObjectId.Null means the user gave no polyline, which is the normal way
                        // to finish the command.
                        if (objPline == ObjectId.Null) break;

                        // The buffer requires an open polyline; a closed one is reported and the
                        // loop asks again.
                        if (AcFunctions.PlineIsClosed(objPline))
                        {
                            AcFunctions.PrompMsg("Error: " + AppModule.Translate("OPENED_PLINE_IS_REQUIRED", "An open polyline is required, which does not form a polygon"));
                            continue;
                        }

                        var plineOffset = AcFunctions.AddOffsetPolyline(objPline, offsetWidth, doubleSide, out ErrMsg, buffClossed, OffsetEndsPlines);

                        // A null collection means the offset failed, and ErrMsg carries the
                        // reason; the loop goes on to the next selection.
                        if (plineOffset == null)
                        {
                            AcFunctions.PrompMsg("Error: " + ErrMsg);
                            continue;
                        }

                        // On the first layer failure the remaining entities of this offset stay on
                        // their current layer, but the outer loop still continues.
                        foreach (ObjectId objectID in plineOffset)
                        {
                            ErrMsg = string.Empty;

                            if (!AcFunctions.SetObjLayer(layerForOffsets, objectID, out ErrMsg))
                            {
                                AcFunctions.PrompMsg(ErrMsg);
                                break;
                            }
                        }

                    } while (true);
                }
            }
            catch (Exception ex)
            {
                AcFunctions.PrompMsg("Error: " + ex.Message);
            }
            finally
            {
                // As in ShowAbout, the dialog is only hidden when it closes.
                if (formOffsetData != null) formOffsetData.Dispose();
                // Because it sits in finally, this message prints whether the command completed,
                // was cancelled or failed.
                AcFunctions.PrompMsg(AppModule.Translate("PROCESS_ENDED", "Process ended"));
            }
        }

        /// <summary>
        /// Takes the first selected entity whose EntityName is "POLYGON" as the base and collects
        /// the rest; with fewer than two such entities it changes nothing. The base becomes a
        /// region, and every other polygon is converted and unioned into it. The merged region is
        /// then turned back into polylines on the current layer. After that, the base, the united
        /// polygons and the working region are erased.
        /// </summary>
        public static void UnionPolygons()
        {
            try
            {
                var selectedIds = AcFunctions.GetInScreen(AppModule.Translate("SELECT_CLOSED_PLINES", "Select closed polylines"), false, true, true, false);
                // A cancelled selection ends the command; the finally block still prints the end
                // message.
                if (selectedIds == null) return;
                
                var plinesToRemove      = new ObjectIdCollection();
                var mainPline           = ObjectId.Null;

                foreach (ObjectId objectID in selectedIds)
                {
                    var auxEntity  = AcFunctions.GetEntityFromObjectId(objectID);
                    if (auxEntity == null) continue;
                    // Entities whose EntityName is not "POLYGON" are skipped and stay out of both
                    // the union and the erase list.
                    if (auxEntity.EntityName != "POLYGON") continue;
                    if (mainPline == ObjectId.Null)
                    {
                        mainPline = objectID;
                        continue;
                    }
                    plinesToRemove.Add(objectID);
                }
                // Both returns leave the drawing unchanged, since nothing has been converted yet.
                if (mainPline == ObjectId.Null) return;
                if (plinesToRemove.Count == 0) return;

                var newRegion = AcFunctions.PolylineToRegion(mainPline);
                // A polyline that can't become a region is left out of the union, and so is kept.
                var plinesNotUnited = new ObjectIdCollection();
                // When the base cannot become a region, no union is attempted.
                if (newRegion != ObjectId.Null)
                {
                    foreach (ObjectId objectID in plinesToRemove)
                    {
                        var auxRegion = AcFunctions.PolylineToRegion(objectID);
                        if (auxRegion == ObjectId.Null)
                        {
                            plinesNotUnited.Add(objectID);
                            continue;
                        }
                        AcFunctions.RegionUnion(newRegion, auxRegion);
                        // Each merged region is erased straight after the union; only newRegion
                        // keeps the combined shape.
                        AcFunctions.RemoveEntity(auxRegion);
                    }
                }

                var plinesFromRegion = AcFunctions.GetPlinesFromRegion(newRegion);

                // The originals are erased only after the union produced outlines, so when no
                // outline comes back the input polygons stay.
                if (plinesFromRegion != null && plinesFromRegion.Count > 0)
                {
                    foreach (ObjectId objectID in plinesFromRegion)
                    {
                        var errMsg = string.Empty;
                        
                        // The outlines are placed on whatever layer is current when the command
                        // runs.
                        if (!AcFunctions.SetObjLayer(AcFunctions.GetCurrentLayerName(), objectID, out errMsg))
                        {
                            AcFunctions.PrompMsg(errMsg);
                        }
                    }
                    // Example: with base A and polygons B and C where C fails to convert, the
                    // erase list ends as B, A and the united region, and C stays in the drawing.
                    foreach (ObjectId objectID in plinesNotUnited) plinesToRemove.Remove(objectID);
                    plinesToRemove.Add(mainPline);
                    plinesToRemove.Add(newRegion);
                    AcFunctions.RemoveEntities(plinesToRemove);
                }
            }
            catch (Exception ex)
            {
                AcFunctions.PrompMsg("Error: " + ex.Message);
            }
            finally
            {
                AcFunctions.PrompMsg(AppModule.Translate("PROCESS_ENDED", "Process ended"));
            }
        }

        /// <summary>
        /// Asks for one region and writes its outline as polylines through GetPlinesFromRegion. The
        /// region is erased only when at least one polyline came back. Unlike the other commands,
        /// it prints no end message.
        /// </summary>
        public static void Region2Pline()
        {
            try
            {
                var region      = AcFunctions.GetEntity(AppModule.Translate("SELECT_REGION_TO_PLINE", "Select region to convert in polyline"), AppModule.Translate("INVALID_REGION", "The received entity is not a region"), typeof(Region));
                if (region == ObjectId.Null) return;
                
                var plineFromRegion = AcFunctions.GetPlinesFromRegion(region);

                if (plineFromRegion != null && plineFromRegion.Count > 0) AcFunctions.RemoveEntity(region);
            }
            catch (Exception ex)
            {
                AcFunctions.PrompMsg("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Requires a closed polyline to cut and a line as the baseline. The picked direction point
        /// is taken relative to the line's midpoint and turned into an angle from the X axis.
        /// Option 1 cuts once for the given area, option 2 repeats that cut while it succeeds, and
        /// option 3 divides the polygon area by the given number of cuts to get the area of each
        /// piece.
        /// </summary>
        public static void CutPolygon()
        {
            try
            {
                var objPolyline     = AcFunctions.GetEntity(AppModule.Translate("SELECT_CLOSED_PLINE", "Select closed polyline to cut"), AppModule.Translate("OBJECT_NOT_IS_PLINE", "The selected object is not a polyline"), typeof(Polyline));

                if (objPolyline == ObjectId.Null) return;
                if (!AcFunctions.PlineIsClosed(objPolyline)) 
                {
                    AcFunctions.PrompMsg("Error: " + AppModule.Translate("CLOSED_PLINE_IS REQUIRED", "Se requiere una polílínea cerrada, que forme un polígono"));
                    return;
                }
                var EntPline = AcFunctions.GetEntityFromObjectId(objPolyline); //Polygon to cut
                if (EntPline == null) return;
                
                var objLine         = AcFunctions.GetEntity(AppModule.Translate("SELECT_LINE_BASE", "Select baseline for cut"), AppModule.Translate("OBJECT_NOT_IS_LINE", "The selected object is not a line"), typeof(Line));
                if (objLine == ObjectId.Null) return;
                var EntLine = AcFunctions.GetEntityFromObjectId(objLine); //Line for cut
                if (EntLine == null) return;

                var SelectedPoint = Point3d.Origin;
                var NewStartPoint = Point3d.Origin;
                var NewEndPoint = Point3d.Origin;

                var Angle = 0.0; //Angle from X axis.
                // The rest of the command runs only when EntityName is "LINE"; otherwise it ends
                // without a message.
                if (EntLine.EntityName == "LINE")
                {
                    SelectedPoint = EntLine.MidPoint;
                    // The midpoint is the base point of the direction pick, so the angle measures
                    // from the line's middle toward the picked point.
                    var pObj = AcFunctions.GetPointObj(AppModule.Translate("SET_LINE_BASE_DIRECTION", "Set the direction to project the baseline"), false, true, SelectedPoint);
                    if (pObj == null) return;
                    
                    var modelpoint = (Point3d)pObj;
                    
                    Angle = AcFunctions.AngleFromXAxis(SelectedPoint, modelpoint);

                    // "1" is the default answer; a null result means the user cancelled.
                    var Opc = AcFunctions.GetStringOptions(AppModule.Translate("GET_CUT_OPTIONS", "Set cut method [Set Cutting Method: [1-Single Cut/2-Cut While Can/3-Set Number of Cuts]"), "1 2 3", "1");

                    if (Opc == null) return;

                    string code;
                    string text;
                    if ((Opc == "1") || (Opc == "2"))
                    {
                        code = "SET_AREA_TO_GET";
                        text = "Set area to get";
                    }
                    else
                    {
                        code = "SET_NUMBER_CUTS";
                        text = "Set number cuts";
                    }

                    var dblRes = AcFunctions.GetDoubleOrKeywordFromUser(AppModule.Translate(code, text), "", '/', "", false, false, true);
                    // A cancel or a zero ends the command; for option 3 the value becomes a
                    // divisor.
                    if (dblRes == null || (double)dblRes == 0.0) return;

                    double areaToFind;
                    if ((Opc == "1") || (Opc == "2"))
                    {
                        areaToFind = (double)dblRes;
                        // This only warns the user; the cut still runs with the requested area.
                        if (EntPline.Area <= areaToFind)
                        {
                            AcFunctions.PrompMsg(AppModule.Translate("AREA_SEARCHED>AREA_PLINE", "The requested area is greater than or equal to the area of the polygon to be explored."), false, false);
                        }
                    }
                    else
                    {
                        // Example: a polygon of 1200 with 4 cuts gives 300 for each strip.
                        areaToFind = EntPline.Area / (double)dblRes;
                    }
                    
                    AcFunctions.PrompMsg(AppModule.Translate("PROCESSING", "Processing") + "... ");
                    
                    if (Opc == "1")
                    {
                        ProcessCut(EntPline, EntLine, Angle, areaToFind, out NewStartPoint, out NewEndPoint);
                    }
                    else
                    {
                        var idLines = new ObjectIdCollection();
                        // Each successful cut draws its found line, which then becomes the
                        // baseline for the next ProcessCut. Strips of areaToFind therefore follow
                        // one another away from the original baseline, until ProcessCut returns
                        // false.
                        while (ProcessCut(EntPline, EntLine, Angle, areaToFind, out NewStartPoint, out NewEndPoint))
                        {
                            var idLine = AcFunctions.AddLine(NewStartPoint, NewEndPoint, true, null, null, null, LineWeight.LineWeight000);
                            if (idLine != ObjectId.Null)
                            {
                                EntLine = AcFunctions.GetEntityFromObjectId(idLine);
                                if (EntLine == null) break;
                                idLines.Add(idLine);
                            }
                        }
                        // The intermediate baselines are erased once the loop stops.
                        AcFunctions.RemoveEntities(idLines);
                    }
                    AcFunctions.PrompMsg(AppModule.Translate("PROCESS_ENDED", "Process ended"));
                }
            }
            catch (Exception ex)
            {
                AcFunctions.PrompMsg("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Builds a four-point closed polyline from the baseline and its two ends moved cont units
        /// along Angle, so the strip is the baseline swept by cont. The strip and the polygon
        /// become regions, and the area of their intersection is the sum of the areas of its
        /// outline polylines. cont is adjusted until that area is within 0.00001 of AreaSearched.
        /// On success, NewStartPoint is the moved end point and NewEndPoint the moved start point
        /// of the last strip. It returns false after 10 empty intersections, after more than 200
        /// measured passes, when the area stops growing below the target, or when a conversion
        /// fails.
        /// </summary>
        private static bool ProcessCut(AcEntity EntPline, AcEntity EntLine, double Angle, double AreaSearched, out Point3d NewStartPoint, 
                                        out Point3d NewEndPoint)
        {
            var res = false;
            // The strip width in drawing units, starting at 1.
            var cont = 1.0; //Contador para desplazar la línea de corte
            var attempt = 0.0; //Intentos
            
            // lastStart holds the last width whose area was not above the target (or gave no
            // overlap), and lastEnd the last width that overshot; together they bracket the
            // search. lastValueArea keeps the previous pass's area for spotting a stall, and count
            // counts empty passes.
            var lastStart = 0.0;
            var lastValueArea = 0.0;
            var lastEnd = 0.0;
            var count = 0;

            // Out parameters must be assigned before the early returns below.
            NewStartPoint = Point3d.Origin;
            NewEndPoint = Point3d.Origin;
            try
            {
                do
                {
                    //Convertir las polilíneas en region para hacer la intersección y calcular el area
                    var polyregion = AcFunctions.PolylineToRegion(EntPline.ObjectId);
                    // The polygon is converted again on every pass, because its region is erased
                    // at the end of each pass.
                    if (polyregion == ObjectId.Null)
                    {
                        AcFunctions.PrompMsg(AppModule.Translate("ERROR_PROCESSING_POLYGON", "An error occurred while trying to process the polygon to cut"));
                        return false;
                    }

                    //Creación de la polilínea base, mediante una línea que se desplaza en ángulo recto a la dirección de la línea original
                    var plpoints = new Point3dCollection();
                    
                    plpoints.Add(EntLine.StartPoint);
                    plpoints.Add(EntLine.EndPoint);
                    // Points go start, end, moved end, moved start, so the four vertices walk
                    // around the strip without crossing.
                    var NewPoint = AcFunctions.PolarPoint3D(EntLine.EndPoint, Angle, cont);
                    plpoints.Add(NewPoint);
                    NewStartPoint = NewPoint;
                    NewPoint = AcFunctions.PolarPoint3D(EntLine.StartPoint, Angle, cont);
                    plpoints.Add(NewPoint);
                    NewEndPoint = NewPoint;

                    var doubles = new System.Collections.Generic.List<double>();
                    // One value per vertex, all zero, passed to AddPolyline together with the four
                    // points.
                    for (int i = 0; i <= 3; i++)
                    {
                        doubles.Add(0);
                    }
                    var lineaux = AcFunctions.AddPolyline(plpoints, doubles, true, true, null, null, null, LineWeight.LineWeight000);

                    if (lineaux == ObjectId.Null)
                    {
                        AcFunctions.PrompMsg(AppModule.Translate("ERROR_PROCESSING_CUTPOLYGON", "An error occurred while processing the cut polygon"));
                        return false;
                    }
                    //Convertir la polilínea en región para encontrar la intersección con el polígono original.
                    var reglinea = AcFunctions.PolylineToRegion(lineaux);
                    if (reglinea == ObjectId.Null)
                    {
                        AcFunctions.PrompMsg(AppModule.Translate("ERROR_PROCESSING_CUTPOLYGON", "An error occurred while processing the cut polygon") + "...");
                        return false;
                    }

                    //Intersección entre las dos regiones
                    var regionIntersected = AcFunctions.RegionIntersect(reglinea, polyregion);

                    // No overlap means the strip is too short or points away from the polygon, so
                    // the width doubles: 1, 2, 4 and on, giving up after the tenth empty pass at
                    // width 512. These passes do not advance attempt.
                    if (regionIntersected == ObjectId.Null)
                    {
                        lastStart = cont;
                        cont *= 2;
                        AcFunctions.RemoveEntity(reglinea);
                        AcFunctions.RemoveEntity(lineaux);
                        AcFunctions.RemoveEntity(polyregion);
                        count++;

                        if (count >= 10) 
                        {
                            return false;
                        }
                        continue;
                    }
                    var plinesArea = AcFunctions.GetPlinesFromRegion(regionIntersected);
                    if (plinesArea != null && plinesArea.Count > 0)
                    {
                        //Hallar el area trás la intersección con la región
                        double cuttedArea = 0.0;
                        foreach (ObjectId item in plinesArea)
                        {
                            var entitem = AcFunctions.GetEntityFromObjectId(item);
                            cuttedArea += entitem.Area;
                        }
                        
                        // A nonzero area below the target that equals the previous pass's area
                        // shows that widening adds nothing more; for example, in option 2 the last
                        // remaining piece is smaller than the target. The exact equality of
                        // doubles is what triggers this stop, and returning false also ends the
                        // loop in CutPolygon.
                        if (cuttedArea != 0.0 && cuttedArea < AreaSearched && cuttedArea == lastValueArea) 
                        {
                            AcFunctions.PrompMsg(AppModule.Translate("NO_MORE_POLYGONS", "The process is interrupted because the polygon cannot contribute more area"));
                            AcFunctions.RemoveEntity(regionIntersected);
                            AcFunctions.RemoveEntities(plinesArea);
                            AcFunctions.RemoveEntity(lineaux);
                            AcFunctions.RemoveEntity(polyregion);
                            return false;
                        }

                        // On success the outline polylines in plinesArea are not erased, so they
                        // stay in the drawing as the cut piece, while the strip and the working
                        // regions are removed.
                        if (Math.Abs(cuttedArea - AreaSearched) <= 0.00001)
                        {
                            AcFunctions.RemoveEntity(regionIntersected);
                            AcFunctions.RemoveEntity(lineaux);
                            AcFunctions.RemoveEntity(polyregion);

                            res = true;
                            break;
                        }
                        
                        lastValueArea = cuttedArea;

                        // Example: for a target of 50, width 1 gives 10, so lastStart is 1 with
                        // lastEnd 0, and the width grows by half their sum to 1.5, then 2.25, then
                        // 3.375. If 3.375 overshoots, lastEnd becomes 3.375 and the next width is
                        // the midpoint 2.8125. From there every pass halves the bracket.
                        if (cuttedArea > AreaSearched)
                        {
                            lastEnd = cont;
                            if (lastStart > lastEnd)
                            {
                                cont -= ((lastStart + lastEnd) / 2);
                            }
                            else
                            {
                                cont = ((lastStart + lastEnd) / 2);
                            }

                        }
                        else
                        {
                            lastStart = cont;

                            if (lastStart > lastEnd)
                            {
                                cont += ((lastStart + lastEnd) / 2);
                            }
                            else
                            {
                                cont = ((lastStart + lastEnd) / 2);
                            }                            
                        }


                        AcFunctions.RemoveEntity(regionIntersected);
                        AcFunctions.RemoveEntities(plinesArea);
                        AcFunctions.RemoveEntity(lineaux);
                        AcFunctions.RemoveEntity(polyregion);
                        // Counts only passes that measured an area; empty passes are counted
                        // separately in count.
                        attempt++;
                    }
                    else
                    {
                        // Without outlines the overlap can't be measured, and the next pass would
                        // give the same.
                        AcFunctions.PrompMsg(AppModule.Translate("ERROR_PROCESSING_CUTPOLYGON", "An error occurred while processing the cut polygon"));
                        AcFunctions.RemoveEntity(regionIntersected);
                        AcFunctions.RemoveEntity(lineaux);
                        AcFunctions.RemoveEntity(polyregion);
                        return false;
                    }

                    // attempt is checked after its increment, so the search stops on the 201st
                    // measured pass.
                    if (attempt > 200)
                    {
                        AcFunctions.PrompMsg(AppModule.Translate("NO_MORE_ATTEMPTS", "The limit of attempts to calculate the resulting polygon has been reached."));
                        return false; 
                    }
                } while (res == false);
            }
            catch (Exception ex)
            {
                AcFunctions.PrompMsg("Error: " + ex.Message);
                return false;
            }
            // res is true only after the break on a matching area.
            return res;
        }
    }
}
