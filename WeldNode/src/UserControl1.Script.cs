/*
 * Turns the node's weld settings into lines of robot script for the TMcraft node interface.
 * InscribeScript switches the thread to the invariant culture, asks ScriptCommand_LT
 * (laser-tracking mode) or ScriptCommand_Path (path mode) for the full list of lines, restores the
 * culture and hands the lines to the script writer. Both builders take the Modbus preset block
 * from ModbusPresetScript and the gas and arc lines from WeldPreFlow, WeldStartIO, WeldEndIO and
 * WeldPostFlow. They also read shared class state such as WeldDevice, WeaveProgram, MLProgram,
 * weldpointCollection, LTWelds and unit_mode. Path mode computes its start poses in C# with
 * WeavePathAPI. Laser-tracking mode flattens every configured weld into script arrays and emits
 * one script loop that records seam points with the laser, follows the seam, has a socket service
 * compute spline points for each layer, and welds them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Shapes;
using System.Collections;
using Microsoft.Win32;
using System.IO;
using TMcraft;
using WeavePath;
namespace WeldNode
{
    public partial class UserControl1 : UserControl, ITMcraftNodeEntry
    {
        #region GeneratedProgram
        /// <summary>
        /// Writes the node's script, one line at a time: laser tracking when that mode is checked
        /// on the settings page, path mode otherwise. Numbers are written with a decimal point and
        /// read from settings text that way, whatever the system culture.
        /// </summary>
        public void InscribeScript(ScriptWriteProvider scriptWriteProvider)
        {
            // The caller's culture is kept so it can be put back; only the current thread's
            // culture is changed.
            CultureInfo culture = CultureInfo.CurrentCulture;
            // Under the invariant culture every ToString in the builders writes a point as the
            // decimal separator. A culture with a decimal comma would turn 1.5 into "1,5" and
            // split one script array entry into two.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            List<string> lines;
            try
            {
                // IsChecked is a nullable bool, so comparing with true sends both the unchecked
                // and the indeterminate state to path mode.
                lines = page_Other.radbtnTrackingMode.IsChecked == true ? ScriptCommand_LT() : ScriptCommand_Path();
            }
            finally
            {
                // The finally block restores the culture even when a builder throws.
                // ScriptCommand_LT catches its own exceptions, but an exception from
                // ScriptCommand_Path leaves this method after the restore and before any line is
                // written.
                CultureInfo.CurrentCulture = culture;
            }
            // Lines are handed over only after the whole list is built, so the writer gets either
            // the complete list or nothing from this call.
            foreach (string line in lines)
            {
                // An entry can itself contain line breaks, such as the loop header in
                // laser-tracking mode, so one AppendLine call may produce several script lines.
                scriptWriteProvider.AppendLine(line);
            }
        }

        /// <summary>
        /// Path-mode script: the preset declarations, then one pass for each switched-on row of the
        /// multilayer program selected on Page_ML (one pass with zero offsets when none is on).
        /// Each pass is: a CPP move to where that pass's weld starts (the first weld point, Function
        /// 5, with the layer offset applied as WeavePath computes it for the seam), pre-flow, arc
        /// start, the seam from the first weld point to the last point (WeldArcScript for each point
        /// after the first when the seam has exactly three points not in a line, else one
        /// WeldSplineScript pass), WaitQueueTag, arc end, post-flow. The move, gas and arc use the
        /// weld device of the first weld point. Without a first weld point there is no pass.
        /// </summary>
        public List<string> ScriptCommand_Path()
        {
            // The preset lines open the path script; when no Modbus device is chosen this list
            // starts empty.
            List<string> strList = ModbusPresetScript();
            // Points before the first one with Function 5 play no part in the path. When no point
            // has Function 5, the script holds only the presets.
            WeldPoints first = weldpointCollection.Where(x => x.Function == 5).FirstOrDefault();
            if (first != null)
            {
                // IndexOf finds the position of that same object, and the seam then runs from it
                // to the end of the collection, whatever Function the later points carry. Example:
                // five points with the first Function 5 at index 2 give sindex 2 and eindex 4.
                int sindex = weldpointCollection.IndexOf(first);
                int eindex = weldpointCollection.Count - 1;
                // MLProgram is indexed with regMLList - 1, so regMLList counts from 1. Each
                // switched-on row gives five values in the order X, Z, Ry, Rz, PRy, and the rows
                // keep their order in the program.
                List<double[]> layers = MLProgram[regMLList - 1].Program.Where(x => x.ML_OnOff).Select(x => new double[] { x.ML_X, x.ML_Z, x.ML_Ry, x.ML_Rz, x.ML_PRy }).ToList();
                if (layers.Count == 0)
                {
                    // With no row switched on, a row of five zeros is added, which yields exactly
                    // one pass with no layer offset.
                    layers.Add(new double[5]);
                }
                // One WeavePathAPI instance serves both the in-line test and the start point of
                // every pass.
                WeavePathAPI wp = new WeavePathAPI();
                List<double[]> points = weldpointCollection.Skip(sindex).Select(x => Array.ConvertAll(x.Coord, Convert.ToDouble)).ToList();
                // No arc runs through three points in a line, so such a seam is welded as a spline.
                bool arc = points.Count == 3 && !wp.In_Line(points[0], points[1], points[2]);
                // Passes follow the order of the switched-on rows. Every pass repeats the whole
                // sequence of move, gas, arc on, seam, WaitQueueTag, arc off and post-flow.
                foreach (double[] MLArray in layers)
                {
                    // Layer X and Z and the weave width are inches in modes 2 and 3, converted as
                    // the seam builders convert them.
                    double[] ml = MLArray;
                    // The width comes from the weave program of the first weld point and is used
                    // here only to compute the spline start vertex.
                    float width = WeaveProgram[first.WP].WP_Width;
                    if (unit_mode == (int)UNIT_MODE.Imperial || unit_mode == (int)UNIT_MODE.Imperial2)
                    {
                        // A new array is built so that MLArray keeps the raw values; MLArray, not
                        // ml, is what goes to WeldArcScript and WeldSplineScript. Ry, Rz and PRy
                        // stay as they are. Example: X 0.5 and Z 0.2 become 12.7 and 5.08.
                        ml = new double[] { MLArray[0] * 25.4, MLArray[1] * 25.4, MLArray[2], MLArray[3], MLArray[4] };
                        // The converted width is rounded to one decimal. Example: 0.2 becomes 5.08
                        // and then 5.1.
                        width = (float)Math.Round(width * 25.4, 1);
                    }
                    // Vertex 0 of a spline pass does not depend on the step, so one step over the
                    // whole seam gives it. A seam of one point has no direction to offset along.
                    double[] start = points.Count == 1 ? points[0]
                        : arc ? wp.Offset_Point_Arc_new(points[0], points[1], points[2], ml).current
                        : wp.MultiLayer_Zigzag_Spline(points, width, float.PositiveInfinity, ml)[0];
                    // Each start coordinate is rounded to two decimals and cast to float before
                    // joining, so 100.126 prints as 100.13. The move uses the first weld point's
                    // device, with WD_MSpeed as speed and WD_Blending as blending, and 100 written
                    // between them.
                    strList.Add("Line(\"CPP\", " + string.Join(", ", start.Select(x => (float)Math.Round(x, 2))) + ", " +
                        WeldDevice[first.WD].WD_MSpeed.ToString() + ", 100, " + WeldDevice[first.WD].WD_Blending.ToString() + ", false)");
                    // Pre-flow lines come before the arc start lines, and both come after the move
                    // to the pass's start point.
                    strList.AddRange(WeldPreFlow(first.WD));
                    strList.AddRange(WeldStartIO(first.WD));
                    if (arc)
                    {
                        // With arc set the seam has exactly three points, so i takes sindex + 1
                        // and sindex + 2. WeldArcScript is therefore called twice per pass, each
                        // time with the unconverted layer row.
                        for (int i = sindex + 1; i <= eindex; i++)
                        {
                            strList.AddRange(WeldArcScript(i, MLArray));
                        }
                    }
                    else if (eindex > sindex)
                    {
                        // One spline call covers the whole seam. A seam of one point skips both
                        // branches, so its pass holds only the move, gas, arc on and off and
                        // post-flow.
                        strList.AddRange(WeldSplineScript(sindex, eindex, MLArray));
                    }
                    // As in laser-tracking mode, the arc ends only after the weld motion is done.
                    strList.Add("WaitQueueTag()");
                    // Arc end comes before post-flow, the reverse of the order used at the start.
                    strList.AddRange(WeldEndIO(first.WD));
                    strList.AddRange(WeldPostFlow(first.WD));
                }
            }
            // The same list is returned whether or not any pass was written.
            return strList;
        }

        /// <summary>
        /// The preset declarations that the modbus_write lines name, for both script modes.
        /// </summary>
        private List<string> ModbusPresetScript()
        {
            // The list is returned empty when no Modbus device is chosen, so both modes can add it
            // without a check of their own.
            List<string> strList = new List<string>();
            // Variables_Modbus[0].Var_Data names the chosen device; empty text or "N/A" means
            // none, and no preset is written.
            if (!String.IsNullOrEmpty(Variables_Modbus[0].Var_Data) && Variables_Modbus[0].Var_Data != "N/A")
            {
                string modbus_data = "";
                // Entries 1 to 5 are searched for a name equal to the chosen device, and the first
                // match ends the search.
                for (int i = 1; i < 6; ++i)
                {
                    if (Variables_Modbus[i].Var_Name == Variables_Modbus[0].Var_Data)
                    {
                        modbus_data = Variables_Modbus[i].Var_Data;
                        break;
                    }
                }
                
                // ModbusSetting must hold at least 20 entries or the index throws. In
                // laser-tracking mode that exception is caught by the builder and ends in an empty
                // script.
                string[] modbus_address = new string[20];
                for (int j = 0; j < 20; j++)
                {
                    modbus_address[j] = ModbusSetting[j].Modbus_Address.ToString();
                }
                string[] modbus_type = new string[20];
                string[] modbus_accesstype = new string[20];
                // Type code 0 gives int16 with RO, 1 bool with DO, 2 int16 with RI and 3 bool with
                // DI. Any other code leaves both entries null, and concatenating null writes empty
                // text, so that preset gets two empty quoted strings.
                for (int k = 0; k < 20; k++)
                {
                    if (ModbusSetting[k].Modbus_Type == 0)
                    {
                        modbus_type[k] = "int16";
                        modbus_accesstype[k] = "RO";
                    }
                    else if (ModbusSetting[k].Modbus_Type == 1)
                    {
                        modbus_type[k] = "bool";
                        modbus_accesstype[k] = "DO";
                    }
                    else if (ModbusSetting[k].Modbus_Type == 2)
                    {
                        modbus_type[k] = "int16";
                        modbus_accesstype[k] = "RI";
                    }
                    else if (ModbusSetting[k].Modbus_Type == 3)
                    {
                        modbus_type[k] = "bool";
                        modbus_accesstype[k] = "DI";
                    }
                }

                // Preset N uses setting N - 1. Example: device text MB and setting 0 of type 2 at
                // address 7 give MB.Preset("preset_UserDefine1", 1, "RI", 7, "int16").
                strList.Add("" + Variables_Modbus[0].Var_Data + ".Preset(\"preset_UserDefine1\", 1, \"" + modbus_accesstype[0] + "\", " + modbus_address[0] + ", \"" + modbus_type[0] + "\")");
                strList.Add("" + Variables_Modbus[0].Var_Data + ".Preset(\"preset_UserDefine2\", 1, \"" + modbus_accesstype[1] + "\", " + modbus_address[1] + ", \"" + modbus_type[1] + "\")");
                strList.Add("" + Variables_Modbus[0].Var_Data + ".Preset(\"preset_UserDefine3\", 1, \"" + modbus_accesstype[2] + "\", " + modbus_address[2] + ", \"" + modbus_type[2] + "\")");
                strList.Add("" + Variables_Modbus[0].Var_Data + ".Preset(\"preset_UserDefine4\", 1, \"" + modbus_accesstype[3] + "\", " + modbus_address[3] + ", \"" + modbus_type[3] + "\")");
                strList.Add("" + Variables_Modbus[0].Var_Data + ".Preset(\"preset_UserDefine5\", 1, \"" + modbus_accesstype[4] + "\", " + modbus_address[4] + ", \"" + modbus_type[4] + "\")");
                strList.Add("" + Variables_Modbus[0].Var_Data + ".Preset(\"preset_UserDefine6\", 1, \"" + modbus_accesstype[5] + "\", " + modbus_address[5] + ", \"" + modbus_type[5] + "\")");
                strList.Add("" + Variables_Modbus[0].Var_Data + ".Preset(\"preset_UserDefine7\", 1, \"" + modbus_accesstype[6] + "\", " + modbus_address[6] + ", \"" + modbus_type[6] + "\")");
                strList.Add("" + Variables_Modbus[0].Var_Data + ".Preset(\"preset_UserDefine8\", 1, \"" + modbus_accesstype[7] + "\", " + modbus_address[7] + ", \"" + modbus_type[7] + "\")");
                strList.Add("" + Variables_Modbus[0].Var_Data + ".Preset(\"preset_UserDefine9\", 1, \"" + modbus_accesstype[8] + "\", " + modbus_address[8] + ", \"" + modbus_type[8] + "\")");
                strList.Add("" + Variables_Modbus[0].Var_Data + ".Preset(\"preset_UserDefine10\", 1, \"" + modbus_accesstype[9] + "\", " + modbus_address[9] + ", \"" + modbus_type[9] + "\")");
                strList.Add("" + Variables_Modbus[0].Var_Data + ".Preset(\"preset_UserDefine11\", 1, \"" + modbus_accesstype[10] + "\", " + modbus_address[10] + ", \"" + modbus_type[10] + "\")");
                strList.Add("" + Variables_Modbus[0].Var_Data + ".Preset(\"preset_UserDefine12\", 1, \"" + modbus_accesstype[11] + "\", " + modbus_address[11] + ", \"" + modbus_type[11] + "\")");
                strList.Add("" + Variables_Modbus[0].Var_Data + ".Preset(\"preset_UserDefine13\", 1, \"" + modbus_accesstype[12] + "\", " + modbus_address[12] + ", \"" + modbus_type[12] + "\")");
                strList.Add("" + Variables_Modbus[0].Var_Data + ".Preset(\"preset_UserDefine14\", 1, \"" + modbus_accesstype[13] + "\", " + modbus_address[13] + ", \"" + modbus_type[13] + "\")");
                strList.Add("" + Variables_Modbus[0].Var_Data + ".Preset(\"preset_UserDefine15\", 1, \"" + modbus_accesstype[14] + "\", " + modbus_address[14] + ", \"" + modbus_type[14] + "\")");
                strList.Add("" + Variables_Modbus[0].Var_Data + ".Preset(\"preset_UserDefine16\", 1, \"" + modbus_accesstype[15] + "\", " + modbus_address[15] + ", \"" + modbus_type[15] + "\")");
                strList.Add("" + Variables_Modbus[0].Var_Data + ".Preset(\"preset_UserDefine17\", 1, \"" + modbus_accesstype[16] + "\", " + modbus_address[16] + ", \"" + modbus_type[16] + "\")");
                strList.Add("" + Variables_Modbus[0].Var_Data + ".Preset(\"preset_UserDefine18\", 1, \"" + modbus_accesstype[17] + "\", " + modbus_address[17] + ", \"" + modbus_type[17] + "\")");
                strList.Add("" + Variables_Modbus[0].Var_Data + ".Preset(\"preset_UserDefine19\", 1, \"" + modbus_accesstype[18] + "\", " + modbus_address[18] + ", \"" + modbus_type[18] + "\")");
                // The trailing line break on the twentieth preset leaves an empty line between
                // this block and whatever follows it.
                strList.Add("" + Variables_Modbus[0].Var_Data + ".Preset(\"preset_UserDefine20\", 1, \"" + modbus_accesstype[19] + "\", " + modbus_address[19] + ", \"" + modbus_type[19] + "\")\r\n");
            }
            return strList;
        }

        /// <summary>
        /// Add script command here
        /// </summary>
        public List<string> ScriptCommand_LT()
        {
            // Builds the full robot script as a list of lines, one block per configured weld, and
            // also writes it to a file. Any exception while building is shown in a message box and
            // the lines gathered so far are dropped, so a failure leaves no script rather than a
            // truncated one.
            List<string> strList = new List<string>();
            try
            {
                // When both Variables[57] and Variables[49] are true, the script opens by showing
                // a prompt, pausing, and clearing the display again once the run resumes.
                if (Variables[57].Var_Bool && Variables[49].Var_Bool)
                {
                    strList.Add("Display(\"Paused, hit PLAY to start welding\")");
                    strList.Add("Pause()");
                    strList.Add("Display(\"\")");
                }

                // Each of these strings opens a script array literal. Per-weld values are appended
                // flat, so weld N's data sits at a fixed stride: 3 for recipe, 4 for weave, 1 for
                // LT and direction, and 6 for each pose. The script slices them back out with
                // Array_SubElements (start index, count), so these strides must match the
                // (loop_w - 1) * stride offsets and the counts emitted further down.
                string str_tool = string.Format("var_Tool_Name = \"{0}\"", FrameSetting[1]);
                // Recipe values per weld are WD_LWSpeed, WD_RWSpeed and WD_MSpeed. In the script
                // var_Recipe[0] goes into the spline request, and var_Recipe[2] is passed as the
                // blending argument of the weld moves that do not weave.
                string str_wd = "var_WD_WeldNode = {";
                // Weave values per weld are width, step, left wait and right wait. The script puts
                // width and step into the spline request and multiplies the two waits by 1000 for
                // WaitFor.
                string str_wp = "var_WP_WeldNode = {";
                // Unlike the other arrays this one has a variable length per weld, five numbers
                // for every enabled layer, which is why the per-weld counts in str_mlc are needed
                // to slice it.
                string str_ml = "var_ML_WeldNode = {";
                string str_mlc = "var_ML_WeldNode_count = {";
                // LT_CT is stored plus one so that it lands on the script's switch cases 1 to 4.
                // Example: LT_CT 2 is written as 3 and selects var_intersection_narrow_point.
                string str_lt = "var_LT_WeldNode = {";
                string str_tref = "var_TRef_WeldNode = {";
                string str_ent = "var_Entry_WeldNode = {";
                string str_sta = "var_Start_WeldNode = {";
                string str_end = "var_End_WeldNode = {";
                string str_exi = "var_Exit_WeldNode = {";
                // Direction 0 selects go ahead and 1 go back. The emitted parameter check halts
                // the run in a display loop when neither flag or both flags end up set.
                string str_dir = "var_Direction_WeldNode = {";
                // One-based position of the current weld, compared with LTWelds.Count to tell
                // whether this is the last weld.
                int table_index = 1;
                // Every array is closed after the loop, so an empty LTWelds gives "{}".
                foreach (LTrackingWeld item in LTWelds)
                {
                    // An index out of range in any of these four tables throws, which ends in the
                    // message box and an empty script.
                    WD w = WeldDevice[item.WD];
                    WP p = WeaveProgram[item.WP];
                    MLLists m = MLProgram[item.MP];
                    LT l = LTParameter[item.LT];

                    str_wd = str_wd + w.WD_LWSpeed.ToString() + "," + w.WD_RWSpeed.ToString() + "," + w.WD_MSpeed.ToString();
                    str_wp = str_wp + p.WP_Width.ToString() + "," + p.WP_Step.ToString() + "," + p.WP_WTimeL.ToString() + "," + p.WP_WTimeR.ToString();
                    str_lt = str_lt + (l.LT_CT + 1).ToString();
                    // Each pose is six numbers in the order x, y, z, rx, ry, rz. InscribeScript
                    // sets the invariant culture, so no comma decimal separator splits an entry.
                    str_tref = str_tref + item.TRefCoord[0].ToString() + "," + item.TRefCoord[1].ToString() + "," + item.TRefCoord[2].ToString() + "," + item.TRefCoord[3].ToString() + "," + item.TRefCoord[4].ToString() + "," + item.TRefCoord[5].ToString();
                    // Entry, start, end and exit poses use the same six-value layout as the
                    // reference pose, and the script loads all five into named points for each
                    // weld.
                    str_ent = str_ent + item.EntryCoord[0].ToString() + "," + item.EntryCoord[1].ToString() + "," + item.EntryCoord[2].ToString() + "," + item.EntryCoord[3].ToString() + "," + item.EntryCoord[4].ToString() + "," + item.EntryCoord[5].ToString();
                    str_sta = str_sta + item.StartCoord[0].ToString() + "," + item.StartCoord[1].ToString() + "," + item.StartCoord[2].ToString() + "," + item.StartCoord[3].ToString() + "," + item.StartCoord[4].ToString() + "," + item.StartCoord[5].ToString();
                    str_end = str_end + item.EndCoord[0].ToString() + "," + item.EndCoord[1].ToString() + "," + item.EndCoord[2].ToString() + "," + item.EndCoord[3].ToString() + "," + item.EndCoord[4].ToString() + "," + item.EndCoord[5].ToString();
                    str_exi = str_exi + item.ExitCoord[0].ToString() + "," + item.ExitCoord[1].ToString() + "," + item.ExitCoord[2].ToString() + "," + item.ExitCoord[3].ToString() + "," + item.ExitCoord[4].ToString() + "," + item.ExitCoord[5].ToString();
                    str_dir = str_dir + item.Direction.ToString();
                    
                    // filteredList is a deferred query, so Count, Any and the foreach below each
                    // run the filter over m.Program again.
                    IEnumerable<ML> filteredList = m.Program.Where(x => x.ML_OnOff);
                    int filteredListCount = filteredList.Count();
                    // A count is written for every weld, zero included, so var_ML_WeldNode_count
                    // has one entry per weld even when var_ML_WeldNode holds nothing for it.
                    str_mlc = str_mlc + filteredListCount.ToString();
                    if (filteredList.Any())
                    {
                        // k marks the first enabled layer of this weld so that no comma goes
                        // before it; the comma between welds is added further down.
                        bool k = true;
                        foreach (var item2 in filteredList)
                        {
                            if (k == true)
                            {
                                // Layer values go out in the order X, Z, Ry, Rz, PRy, the order
                                // the script reads back as j to j + 4 when it builds the spline
                                // request.
                                str_ml = str_ml + item2.ML_X.ToString() + "," + item2.ML_Z.ToString() + "," + item2.ML_Ry.ToString() + "," + item2.ML_Rz.ToString() + "," + item2.ML_PRy.ToString();
                                k = false;
                            }
                            else
                                str_ml = str_ml + "," + item2.ML_X.ToString() + "," + item2.ML_Z.ToString() + "," + item2.ML_Ry.ToString() + "," + item2.ML_Rz.ToString() + "," + item2.ML_PRy.ToString();
                        }
                    }

                    // Before every weld but the last a separator is appended so that the next
                    // weld's values follow directly.
                    if (table_index != LTWelds.Count)
                    {
                        str_wd = str_wd + ",";
                        str_wp = str_wp + ",";
                        str_mlc = str_mlc + ",";
                        str_lt = str_lt + ",";
                        str_tref = str_tref + ",";
                        str_ent = str_ent + ",";
                        str_sta = str_sta + ",";
                        str_end = str_end + ",";
                        str_exi = str_exi + ",";
                        str_dir = str_dir + ",";
                        // The ML separator depends on this weld's own layers only. If no later
                        // weld has enabled layers, the comma added here is trimmed at the close.
                        if (filteredList.Any())
                        {
                            // Example: welds with 2, 0 and 1 enabled layers give "{a,b,c}", each
                            // letter standing for five numbers. The comma after weld 1's layers is
                            // added here, weld 2 adds nothing, and weld 3 is last.
                            str_ml = str_ml + ",";
                        }
                    }
                    table_index++;
                }
                str_wd = str_wd + "}";
                str_wp = str_wp + "}";
                // TrimEnd removes the comma left when no later weld supplied layers. Example:
                // welds with 1 and 0 layers leave "{a," before the close and end as "{a}".
                str_ml = str_ml.TrimEnd(',') + "}";
                str_mlc = str_mlc + "}";
                str_lt = str_lt + "}";
                str_tref = str_tref + "}";
                str_ent = str_ent + "}";
                str_sta = str_sta + "}";
                str_end = str_end + "}";
                str_exi = str_exi + "}";
                str_dir = str_dir + "}";
                // The declarations go out in a fixed order before the user script text, so
                // anything that text names among them already exists when it runs.
                strList.Add(str_tool);
                strList.Add(str_wd);
                strList.Add(str_wp);
                strList.Add(str_ml);
                strList.Add(str_mlc);
                strList.Add(str_lt);
                strList.Add(str_tref);
                strList.Add(str_ent);
                strList.Add(str_sta);
                strList.Add(str_end);
                strList.Add(str_exi);
                strList.Add(str_dir);

                // var_W is the bound of loop_w, which runs from 1 to the number of welds.
                strList.Add("var_W = " + LTWelds.Count().ToString());
                // The tracked points of every weld are written to this file, and the welding stage
                // reads them back from it.
                strList.Add("var_txt_filename = \"LaserTracking.txt\"");
                // The text of the laser-tracking script box on the settings page is inserted
                // unchanged as one entry, after the data arrays and before the presets.
                strList.Add(this.page_Other.tb_EditLTScript.Text);

                // In this mode the presets follow the user text, whereas in path mode they open
                // the script.
                strList.AddRange(ModbusPresetScript());

                // The header carries its own line breaks and opens the per-weld loop; its closing
                // brace is the last line emitted in this try block.
                strList.Add("//loop\r\nfor (int loop_w = 1; loop_w <= var_W; loop_w++)\r\n{\r\n");
                // These are declared inside the loop body, so they start fresh for every weld.
                strList.Add("int CheckCount = 0\n");
                strList.Add("bool CheckOK = true\n");
                // Example: for loop_w 2 the recipe slice starts at index 3 and takes 3 values, and
                // the weave slice starts at index 4 and takes 4.
                strList.Add("var_Recipe = Array_SubElements(var_WD_WeldNode, ((loop_w - 1) * 3) , 3)");
                strList.Add("var_Weave = Array_SubElements(var_WP_WeldNode, ((loop_w - 1) * 4) , 4)");
                // The layer slice always starts at 0 because the next line drops the consumed
                // values, so index 0 holds the current weld's layers. Example: counts {2,0,1} take
                // 10 values for weld 1, none for weld 2 and 5 for weld 3.
                strList.Add("var_Multilayer = Array_SubElements(var_ML_WeldNode, 0, 5 * var_ML_WeldNode_count[(loop_w - 1) ])");
                // This overwrites var_ML_WeldNode, so the layers of a finished weld are gone from
                // it for the rest of the run.
                strList.Add("var_ML_WeldNode = Array_Remove(var_ML_WeldNode, 0, 5 * var_ML_WeldNode_count[loop_w - 1])");
                // The five points are reloaded from the arrays for every weld, which also discards
                // the Ry offset that an earlier weld added to start_point.
                strList.Add("Point[\"tref_point\"].Value = Array_SubElements(var_TRef_WeldNode, ((loop_w - 1) * 6) , 6)");
                strList.Add("Point[\"entry_point\"].Value = Array_SubElements(var_Entry_WeldNode, ((loop_w - 1) * 6) , 6)");
                strList.Add("Point[\"start_point\"].Value = Array_SubElements(var_Start_WeldNode, ((loop_w - 1) * 6) , 6)");
                strList.Add("Point[\"end_point\"].Value = Array_SubElements(var_End_WeldNode, ((loop_w - 1) * 6) , 6)");
                strList.Add("Point[\"exit_point\"].Value = Array_SubElements(var_Exit_WeldNode, ((loop_w - 1) * 6) , 6)");
                strList.Add("");

                // Values other than 0 and 1 set neither flag here, leaving both as they were
                // before this weld.
                strList.Add("if (var_Direction_WeldNode[loop_w - 1] == 0)");
                strList.Add("{");
                strList.Add("var_Tracking_go_ahead = true");
                strList.Add("var_Tracking_go_back = false");
                strList.Add("}");
                strList.Add("else if (var_Direction_WeldNode[loop_w - 1] == 1)");
                strList.Add("{");
                strList.Add("var_Tracking_go_ahead = false");
                strList.Add("var_Tracking_go_back = true");
                strList.Add("}");
                strList.Add("");

                // All four feature flags are cleared first, so at most one is set by the switch; a
                // value outside 1 to 4 leaves all four false.
                strList.Add("var_Max_feature = false");
                strList.Add("var_Min_feature = false");
                strList.Add("var_intersection_narrow_point = false");
                strList.Add("var_intersection_wide_point = false");
                strList.Add("int check_feature = var_LT_WeldNode[loop_w - 1]");
                strList.Add("switch (check_feature)");
                strList.Add("{");

                strList.Add("case 1");
                strList.Add("var_Min_feature = true");
                strList.Add("break");
                strList.Add("");

                strList.Add("case 2");
                strList.Add("var_Max_feature = true");
                strList.Add("break");
                strList.Add("");

                strList.Add("case 3");
                strList.Add("var_intersection_narrow_point = true");
                strList.Add("break");
                strList.Add("");

                strList.Add("case 4");
                strList.Add("var_intersection_wide_point = true");
                strList.Add("break");

                strList.Add("}");

                strList.Add("//Laser Tracking Initial");
                strList.Add("{");
                strList.Add("//Log");
                // The log file name carries the current date from GetNow with the yyyyMMdd
                // pattern, so a new log starts each day.
                strList.Add("var_log_filename = \"LaserTracking_\" + GetNow(\"yyyyMMdd\") + \".txt\"");
                strList.Add("");
                // Iterations after the first, with an existing log, add to it; otherwise a new log
                // is started, as when the date has changed between welds.
                strList.Add("if (File_Exists(var_log_filename) && loop_w > 1)");
                strList.Add("{");
                strList.Add("//W_2, 3, ...");
                strList.Add("File_WriteLine(var_log_filename, \"W_\" + GetString(loop_w) , 1) //Laser_Tracking_xxxxxxxx.txt --> project log");
                strList.Add("}");
                strList.Add("else");
                strList.Add("{");
                strList.Add("//W_1");
                strList.Add("File_WriteLine(var_log_filename, \"start\") //Laser_Tracking_xxxxxxxx.txt --> project log");
                strList.Add("File_WriteLine(var_log_filename, \"W_\" + GetString(loop_w) , 1)");
                strList.Add("}");
                // Every iteration after the first resets the tracking state left by the previous
                // weld, whether or not its log exists. The buffer, tracking point and accumulated
                // point string would otherwise carry over.
                strList.Add("if (loop_w > 1)");
                strList.Add("{");
                strList.Add("//variable reset");
                strList.Add("var_move_to_firstpoint_done = false");
                strList.Add("var_finish_tracking = false");
                strList.Add("var_thread_reset = true");
                strList.Add("var_point_buffer = {0}");
                strList.Add("var_tracking_point = {0, 0, 0, 0, 0, 0}");
                strList.Add("var_ss = \"\"");
                strList.Add("}");
                // Each weld's points in the point file follow a marker line naming the weld.
                strList.Add("File_WriteLine(var_txt_filename, \"start W_\" + GetString(loop_w)) //Laser_Tracking_Point.txt --> Save laser tracking point list");

                strList.Add("");
                // WaitQueueTag after ChangeTCP makes the script wait until queued motion is done
                // before going on; the same pair follows most tool changes below.
                strList.Add("ChangeTCP(\"Laser_Tool\")");
                strList.Add("WaitQueueTag()");
                strList.Add("");
                strList.Add("//initial done");
                strList.Add("var_initial_done = true");
                strList.Add("//Display_info");
                strList.Add("var_display_info = true");
                strList.Add("");
                strList.Add("//rotation gain initial");
                // Clamps the gain into 0 to 1, the range in which it scales every orientation
                // change below. Example: 1.5 becomes 1 and -0.2 becomes 0.
                strList.Add("if (var_rotate_gain > 1)");
                strList.Add("{");
                strList.Add("var_rotate_gain = 1");
                strList.Add("}");
                strList.Add("else if (var_rotate_gain < 0)");
                strList.Add("{");
                strList.Add("var_rotate_gain = 0");
                strList.Add("}");
                strList.Add("");
                strList.Add("//parameter setting check");
                // In the script && binds tighter than ||, so the check fires when both flags are
                // false or both are true, and the do-while(1) then shows the error without end.
                strList.Add("if (var_Tracking_go_ahead == false && var_Tracking_go_back == false || var_Tracking_go_ahead == true && var_Tracking_go_back == true)");
                strList.Add("{");
                strList.Add("do");
                strList.Add("{");
                strList.Add("var_sdisplay = \"Parameter Setting Error\" + newline");
                strList.Add("var_sdisplay += \"Must choose Tracking_go_ahead or Tracking_go_back !\"");
                strList.Add("Sleep(1)");
                strList.Add("}");
                strList.Add("while (1)");
                strList.Add("}");
                strList.Add("");
                // rotate and shift are six-value poses filled by the direction branch and combined
                // with the Laser_Tool TCP.
                strList.Add("float[] rotate = {0, 0, 0, 0, 0, 0}");
                strList.Add("float[] shift = {0, 0, 0, 0, 0, 0}");
                strList.Add("//calculate virtual_Tool position");
                strList.Add("if (var_Tracking_go_ahead != false) //go_ahead");
                strList.Add("{");
                // The two directions differ in a -180 turn in the last component and in the sign
                // of the second shift component; the other values are the same.
                strList.Add("rotate = {0, 0, 0, 0, 0, -180} //go_ahead");
                strList.Add("shift = {0, 15, 300, 0, 0, 0} //go_ahead");
                strList.Add("var_sdisplay = \"Mode2 --> Go ahead\" + newline");
                strList.Add("}");
                strList.Add("else if (var_Tracking_go_back != false) //go_back");
                strList.Add("{");
                strList.Add("rotate = {0, 0, 0, 0, 0, 0} //go_back");
                strList.Add("shift = {0, -15, 300, 0, 0, 0} //go_back");
                strList.Add("var_sdisplay = \"Mode2 --> Go back\" + newline");
                strList.Add("}");
                // Laser_Tool's TCP value is read here as the base for both changeref steps.
                strList.Add("float[] laser_tool = TCP[\"Laser_Tool\"].Value //base on flange");
                strList.Add("float[] flange = {0, 0, 0, 0, 0, 0}");
                strList.Add("float[] laser_tool_1 = {0, 0, 0, 0, 0, 0}");
                strList.Add("//calculate virtual tool position");
                // changeref is applied twice against a zero flange pose, shift first and rotation
                // second. The result, var_virtual_tool, is the TCP used while laser points are
                // captured and followed.
                strList.Add("laser_tool_1 = changeref(shift, laser_tool, flange)");
                strList.Add("var_virtual_tool = changeref(rotate, laser_tool_1, flange)");

                strList.Add("File_WriteLine(var_log_filename, \"virtual tool = \" + GetString(var_virtual_tool) , 1)");
                strList.Add("WaitQueueTag()");
                strList.Add("");
                // var_tool_shift holds trans of the virtual tool against RobotEndFlange, and
                // var_laser_tool a copy of Laser_Tool's TCP value.
                strList.Add("var_tool_shift = trans(var_virtual_tool, TCP[\"RobotEndFlange\"].Value, true)");
                strList.Add("var_laser_tool = TCP[\"Laser_Tool\"].Value");

                strList.Add("");
                // The TCP speed limit is set and the queue drained before the wait for the device
                // connection.
                strList.Add("SetTCPSpeedLimit(100, 10)");
                strList.Add("WaitQueueTag()");
                strList.Add("//wait until connect to ScanControl Device");
                // Polls every millisecond until var_modbus_status becomes true; there is no
                // timeout, so the weld does not go on while the status stays false.
                strList.Add("do");
                strList.Add("{");
                strList.Add("Sleep(1)");
                strList.Add("} while (var_modbus_status != true)");
                strList.Add("}");

                // The record stage visits exit, end, exit, entry and start, captures the end point
                // and then the first point with the laser, and returns to entry.
                strList.Add("//Point record");
                strList.Add("{");
                strList.Add("//LT1 exit_point");
                strList.Add("var_sdisplay = \"Move to Exit_Point\" + newline");
                strList.Add("PTP(\"CPP\", Point[\"exit_point\"].Value, 100, 1200, var_blend, true)");
                strList.Add("WaitQueueTag()");
                strList.Add("");
                strList.Add("//LT2 end_point");
                strList.Add("var_sdisplay = \"Record End Point\" + newline");
                strList.Add("PTP(\"CPP\", Point[\"end_point\"].Value, 100, 1200, var_blend, true)");
                strList.Add("WaitQueueTag()");
                strList.Add("//point record flag");
                // p stays all zeros and is what each capture is compared with to detect that
                // nothing was recorded.
                strList.Add("float[] p = {0, 0, 0, 0, 0, 0}");
                strList.Add("var_point_record = true");
                strList.Add("//record end laser point");
                // var_end_point is held true for 1000 ms under the virtual tool, then the laser
                // tool comes back and var_endpoint_coord is tested below.
                strList.Add("ChangeTCP(var_virtual_tool)");
                strList.Add("WaitQueueTag()");
                strList.Add("var_end_point = true");
                strList.Add("WaitFor(1000)");
                strList.Add("var_end_point = false");
                strList.Add("ChangeTCP(\"Laser_Tool\")");
                strList.Add("WaitQueueTag()");
                strList.Add("");
                strList.Add("//error point");
                // If the end point is still all zeros the script stays in an endless display loop,
                // so the project has to be restarted, as the message says.
                strList.Add("if (Array_Equals(var_endpoint_coord, p))");
                strList.Add("{");
                strList.Add("while (1)");
                strList.Add("{");
                strList.Add("var_sdisplay = \"Wrong Laser Tracking Point !\" + newline");
                strList.Add("var_sdisplay += \"End Point Value = \" + GetString(var_endpoint_coord) + newline");
                strList.Add("var_sdisplay += \"Please check and restart project again !\"");
                strList.Add("WaitFor(1000)");
                strList.Add("}");
                strList.Add("}");
                strList.Add("");

                strList.Add("//LT3 exit_point");
                strList.Add("var_sdisplay = \"end point = \" + GetString(var_endpoint_coord) + newline");
                strList.Add("var_sdisplay += \"Move to Exit Point\" + newline");
                strList.Add("PTP(\"CPP\", Point[\"exit_point\"].Value, 100, 1200, var_blend, true)");
                strList.Add("WaitQueueTag()");
                strList.Add("");

                strList.Add("//LT4 entry_point");
                strList.Add("var_sdisplay = \"Move to Entry_Point\" + newline");
                strList.Add("PTP(\"CPP\", Point[\"entry_point\"].Value, 100, 1200, var_blend, true)");
                strList.Add("WaitQueueTag()");
                strList.Add("");

                strList.Add("//LT5 start_point");
                // With a nonzero var_tool_ry_offset the robot first reaches the taught start, then
                // the offset is added to index 4 of start_point and the robot moves again.
                // Example: ry 30 with offset 5 becomes 35.
                strList.Add("if (var_tool_ry_offset != 0)");
                strList.Add("{");
                strList.Add("var_sdisplay = \"Offset Ry & Record First Point\" + newline");
                strList.Add("//ry offset");
                strList.Add("PTP(\"CPP\", Point[\"start_point\"].Value, 100, 1200, var_blend, true) //origin");
                strList.Add("Point[\"start_point\"].Value[4] = Point[\"start_point\"].Value[4] + var_tool_ry_offset");
                strList.Add("WaitQueueTag()");
                strList.Add("WaitFor(500)");
                strList.Add("PTP(\"CPP\", Point[\"start_point\"].Value, 100, 1200, var_blend, true) //offset");
                strList.Add("var_sdisplay = \"Record First Point\" + newline");
                strList.Add("}");
                strList.Add("else");
                strList.Add("{");
                strList.Add("var_sdisplay = \"Record First Point\" + newline");
                strList.Add("//ry no offset");
                strList.Add("PTP(\"CPP\", Point[\"start_point\"].Value, 100, 1200, var_blend, true)");
                strList.Add("}");
                strList.Add("");
                strList.Add("WaitQueueTag()");
                strList.Add("ChangeTCP(var_virtual_tool)");
                strList.Add("WaitQueueTag()");
                strList.Add("var_first_point = true");
                strList.Add("WaitFor(1000)");
                strList.Add("var_first_point = false");
                // Recording mode ends after the first point, which is the second of the two
                // captures.
                strList.Add("var_point_record = false //disable record first/end point");
                strList.Add("ChangeTCP(\"Laser_Tool\")");
                strList.Add("WaitQueueTag()");
                strList.Add("");
                strList.Add("//error point");
                // The same all-zero test as for the end point guards the first point.
                strList.Add("if (Array_Equals(var_firstpoint_coord, p))");
                strList.Add("{");
                strList.Add("while (1)");
                strList.Add("{");
                strList.Add("var_sdisplay = \"Wrong Laser Tracking Point !\" + newline");
                strList.Add("var_sdisplay += \"Start Point Value = \" + GetString(var_firstpoint_coord) + newline");
                strList.Add("var_sdisplay += \"Please check and restart project again !\"");
                strList.Add("WaitFor(1000)");
                strList.Add("}");
                strList.Add("}");
                strList.Add("");
                strList.Add("var_sdisplay = \"Point Record End\" + newline");
                strList.Add("var_sdisplay += \"first point = \" + GetString(var_firstpoint_coord) + newline");
                strList.Add("var_sdisplay += \"end point = \" + GetString(var_endpoint_coord) + newline");
                strList.Add("");
                strList.Add("//LT6 entry_point");
                strList.Add("PTP(\"CPP\", Point[\"entry_point\"].Value, 100, 1200, var_blend, true)");
                strList.Add("WaitQueueTag()");
                strList.Add("WaitFor(1000)");
                strList.Add("");
                // Both captured points go into the day log once the robot is back at entry.
                strList.Add("File_WriteLine(var_log_filename, \"first point = \" + GetString(var_firstpoint_coord) , 1)");
                strList.Add("File_WriteLine(var_log_filename, \"end point = \" + GetString(var_endpoint_coord) , 1)");
                strList.Add("}");


                strList.Add("//Laser tracking Point Record");
                strList.Add("{");

                strList.Add("var_sdisplay = \"Move to start point\" + newline");
                strList.Add("");
                strList.Add("int count = 0");
                strList.Add("int degree_case = 0  //pre_point, now_point; 1:-+; 2:++; 3:+-; 4:--");
                strList.Add("float rx = 0");
                strList.Add("float rz = 0");
                strList.Add("");
                strList.Add("float[] temp_p = {0, 0, 0, 0, 0, 0}");
                strList.Add("float[] p_1 = {0, 0, 0, 0, 0, 0}");
                strList.Add("float[] p_2 = {0, 0, 0, 0, 0, 0}");
                strList.Add("float[] new_b = {0, 0, 0, 0, 0, 0}");
                strList.Add("");
                strList.Add("//while loop");
                // The polling loop runs until the finish branch breaks out of it; each pass sleeps
                // 1 ms.
                strList.Add("do");
                strList.Add("{");
                strList.Add("Sleep(1)");
                strList.Add("//move to firstpoint");
                // This branch runs while var_move_to_firstpoint_done is false; it is set true
                // below and reset at the start of later welds, so the approach and the buffer
                // replay happen once per weld.
                strList.Add("if (var_move_to_firstpoint_done != true)");
                strList.Add("{");
                strList.Add("//LT7 start_point");
                strList.Add("ChangeTCP(\"Laser_Tool\")");
                strList.Add("WaitQueueTag()");
                // The start point is approached with the laser tool, then the tool changes to the
                // virtual tool so that the next Line reaches the captured first point at weld
                // speed.
                strList.Add("Line(\"CPP\", Point[\"start_point\"].Value, 100, var_spd_acctime, var_blend, true, 0)");
                strList.Add("WaitQueueTag()");
                strList.Add("ChangeTCP(var_virtual_tool)");
                strList.Add("WaitQueueTag()");
                strList.Add("");
                strList.Add("//LT8 first laser point");
                strList.Add("//motion");
                strList.Add("Line(\"CDP\", var_firstpoint_coord, var_weld_speed, var_spd_acctime, var_blend, true, 0)");
                strList.Add("//script");
                strList.Add("File_WriteLine(var_log_filename, \"Line(/CDP/,\" + GetString(var_firstpoint_coord) + \",\" + GetString(var_weld_speed) + \",\" + GetString(var_spd_acctime) + \",\" + GetString(var_blend) + \",false,0)\", 1)");
                // The first point becomes the first entry under this weld's marker in the point
                // file.
                strList.Add("File_WriteLine(var_txt_filename, GetString(var_firstpoint_coord) , 1) //laser tracking point record");
                // var_move_to_firstpoint is true while that move is queued; it turns false once
                // WaitQueueTag returns and var_move_to_firstpoint_done has been set.
                strList.Add("var_move_to_firstpoint = true //for thread record points before reach firstpoint");
                strList.Add("WaitQueueTag()");
                strList.Add("var_move_to_firstpoint_done = true //reach first point");
                strList.Add("var_move_to_firstpoint = false");
                strList.Add("");
                strList.Add("var_sdisplay = \"Start Laser Tracking ...\" + newline");
                strList.Add("");

                strList.Add("var_weaving_start = true //pathoffset thread start");
                strList.Add("");

                // var_point_buffer starts as {0}, so a length above 1 means poses were added. The
                // leading element is dropped and the rest is read six numbers at a time.
                strList.Add("if (Length(var_point_buffer) > 1)");
                strList.Add("{");
                strList.Add("var_point_buffer = Array_Remove(var_point_buffer, 0) //first data");
                strList.Add("for (int i = 0; i < Length(var_point_buffer) ; i += 6)");
                strList.Add("{");
                strList.Add("temp_p = Array_SubElements(var_point_buffer, i, 6)");
                strList.Add("");

                // The first buffered pose takes its direction from the captured first point; later
                // poses take it from the previous buffered pose.
                strList.Add("if (i == 0)");
                strList.Add("{");
                strList.Add("p_1 = temp_p");
                // intercoord builds a base from the two points, and only its orientation values at
                // indexes 3 to 5 are used below.
                strList.Add("Base[\"direction_base\"].Value = intercoord(var_firstpoint_coord, p_1) //p1-p2");
                strList.Add("new_b = Base[\"direction_base\"].Value");
                strList.Add("");

                strList.Add("//File_WriteLine(var_log_filename, \"new_b_ori = \" + GetString(new_b) , 1)");
                strList.Add("");

                strList.Add("//rx");
                // Folds rx toward 180. Example: -30 gives 150 and 30 also gives 150, while 0 is
                // left as it is.
                strList.Add("if (new_b[3] < 0)");
                strList.Add("{");
                strList.Add("new_b[3] = 180 + new_b[3]");
                strList.Add("}");
                strList.Add("else if (new_b[3] > 0)");
                strList.Add("{");
                strList.Add("new_b[3] = 180 - new_b[3]");
                strList.Add("}");
                strList.Add("");

                strList.Add("//ry");
                // Ry maps with opposite signs. Example: -30 gives 150 and 30 gives -150.
                strList.Add("if (new_b[4] < 0)");
                strList.Add("{");
                strList.Add("new_b[4] = 180 + new_b[4]");
                strList.Add("}");
                strList.Add("else if (new_b[4] > 0)");
                strList.Add("{");
                strList.Add("new_b[4] = -180 + new_b[4]");
                strList.Add("}");
                strList.Add("");

                // The pose's rx takes the folded ry of the base and its rz the base rz plus 90.
                // Example: a base rz of 10 gives 100.
                strList.Add("temp_p[3] = new_b[4]");
                strList.Add("temp_p[5] = new_b[5] + 90");
                strList.Add("");
                strList.Add("//File_WriteLine(var_log_filename, \"temp_p = \" + GetString(temp_p) , 1)");
                strList.Add("");
                strList.Add("//new orientation(with gain value)");
                strList.Add("if (var_rotate_gain > 0)");
                strList.Add("{");
                strList.Add("//rx case");
                // degree_case records whether the reference rx and the new value are negative or
                // positive, so the difference can be wrapped the short way. If either is exactly
                // 0, no case matches and degree_case keeps its earlier value.
                strList.Add("if (var_firstpoint_coord[3] < 0 && new_b[4] > 0) degree_case = 1 //-+");
                strList.Add("else if (var_firstpoint_coord[3] > 0 && new_b[4] > 0) degree_case = 2 //++");
                strList.Add("else if (var_firstpoint_coord[3] > 0 && new_b[4] < 0) degree_case = 3 //+-");
                strList.Add("else if (var_firstpoint_coord[3] < 0 && new_b[4] < 0) degree_case = 4 //--");
                strList.Add("");
                // Example with gain 0.5: reference 170 and new -170 give case 3, rx of -340 wraps
                // to 20, and rx becomes 170 + 10 = 180.
                strList.Add("rx = new_b[4] - var_firstpoint_coord[3]");
                strList.Add("rz = temp_p[5] - var_firstpoint_coord[5]");
                strList.Add("");
                strList.Add("//File_WriteLine(var_log_filename, \"degree_case = \" + GetString(degree_case) , 1)");
                strList.Add("");
                strList.Add("if (degree_case == 1) //-+");
                strList.Add("{");
                strList.Add("if (rx > 180) rx -= 360");
                strList.Add("");
                strList.Add("temp_p[3] = var_firstpoint_coord[3] + (rx * var_rotate_gain) //rx");
                strList.Add("}");
                strList.Add("else if (degree_case == 2 || degree_case == 4) //++, --");
                strList.Add("{");
                strList.Add("temp_p[3] = var_firstpoint_coord[3] + (rx * var_rotate_gain) //rx");
                strList.Add("}");
                strList.Add("else if (degree_case == 3) //+-");
                strList.Add("{");
                strList.Add("if (rx < -180) rx += 360");
                strList.Add("");
                strList.Add("temp_p[3] = var_firstpoint_coord[3] + (rx * var_rotate_gain) //rx");
                strList.Add("}");
                strList.Add("");
                // Rz is wrapped into -180 to 180 before scaling. Example: new 100 and reference
                // -170 give 270, wrapped to -90; with gain 0.5 rz becomes -215, which the wrap
                // below turns into 145.
                strList.Add("if (rz > 180) rz -= 360");
                strList.Add("else if (rz < -180) rz += 360");
                strList.Add("temp_p[5] = (rz * var_rotate_gain) + var_firstpoint_coord[5] //rz");
                strList.Add("");
                strList.Add("if (temp_p[3] > 180) temp_p[3] -= 360");
                strList.Add("else if (temp_p[3] < -180) temp_p[3] += 360");
                strList.Add("");
                strList.Add("if (temp_p[5] > 180) temp_p[5] -= 360");
                strList.Add("else if (temp_p[5] < -180) temp_p[5] += 360");
                strList.Add("");
                // When rx lies between 60 and 130 degrees of either sign, rz is held at the
                // reference value rather than following the base.
                strList.Add("if ((temp_p[3] > 60 && temp_p[3] < 130) || (temp_p[3] < -60 && temp_p[3] > -130))");
                strList.Add("{");
                strList.Add("temp_p[5] = var_firstpoint_coord[5]");
                strList.Add("}");
                strList.Add("");
                strList.Add("}");
                // A gain of 0 keeps the reference orientation completely, ry included, so only the
                // position of the buffered pose is followed. With a gain above 0, ry at index 4
                // keeps its recorded value.
                strList.Add("else if (var_rotate_gain == 0)");
                strList.Add("{");
                strList.Add("temp_p[3] = var_firstpoint_coord[3]");
                strList.Add("temp_p[4] = var_firstpoint_coord[4]");
                strList.Add("temp_p[5] = var_firstpoint_coord[5]");
                strList.Add("}");
                strList.Add("");
                strList.Add("//rotation limit");
                // With var_rotate_limit on, an rx or rz change larger than
                // var_rotation_limit_value goes back to the reference value. Example: reference
                // -175 and new 175 give 350, wrapped to -10, which a limit of 15 keeps.
                strList.Add("if (var_rotate_limit == true)");
                strList.Add("{");
                strList.Add("//rx case");
                strList.Add("if ((var_firstpoint_coord[3] < 0 && temp_p[3] > 0) || (var_firstpoint_coord[3] > 0 && temp_p[3] < 0)) //-+,+-");
                strList.Add("{");
                strList.Add("rx = temp_p[3] - var_firstpoint_coord[3]");
                strList.Add("if (rx > 180) rx -= 360");
                strList.Add("else if (rx < -180) rx += 360");
                strList.Add("");
                strList.Add("if (abs(rx) > var_rotation_limit_value)");
                strList.Add("{");
                strList.Add("temp_p[3] = var_firstpoint_coord[3]");
                strList.Add("}");
                strList.Add("}");
                strList.Add("else //++,--");
                strList.Add("{");
                strList.Add("if (abs(temp_p[3] - var_firstpoint_coord[3]) > var_rotation_limit_value)");
                strList.Add("{");
                strList.Add("temp_p[3] = var_firstpoint_coord[3]");
                strList.Add("}");
                strList.Add("}");
                strList.Add("");
                strList.Add("//rz case");
                strList.Add("if ((var_firstpoint_coord[5] < 0 && temp_p[5] > 0) || (var_firstpoint_coord[5] > 0 && temp_p[5] < 0)) //-+,+-");
                strList.Add("{");
                strList.Add("rz = temp_p[5] - var_firstpoint_coord[5]");
                strList.Add("if (rz > 180) rz -= 360");
                strList.Add("else if (rz < -180) rz += 360");
                strList.Add("");
                strList.Add("if (abs(rz) > var_rotation_limit_value)");
                strList.Add("{");
                strList.Add("temp_p[5] = var_firstpoint_coord[5]");
                strList.Add("}");
                strList.Add("}");
                strList.Add("else //++,--");
                strList.Add("{");
                strList.Add("if (abs(temp_p[5] - var_firstpoint_coord[5]) > var_rotation_limit_value)");
                strList.Add("{");
                strList.Add("temp_p[5] = var_firstpoint_coord[5]");
                strList.Add("}");
                strList.Add("}");
                strList.Add("}");
                strList.Add("}");
                // Later buffered poses use the previous buffered pose p_1 as reference and repeat
                // the steps of the first pose with p_1 in place of the captured first point.
                strList.Add("else if (i >= 6)");
                strList.Add("{");
                strList.Add("p_2 = temp_p");
                strList.Add("Base[\"direction_base\"].Value = intercoord(p_1, p_2) //p1-p2");
                strList.Add("new_b = Base[\"direction_base\"].Value");
                strList.Add("");

                strList.Add("//File_WriteLine(var_log_filename, \"new_b_ori = \" + GetString(new_b) , 1)");
                strList.Add("");

                strList.Add("//rx");
                strList.Add("if (new_b[3] < 0)");
                strList.Add("{");
                strList.Add("new_b[3] = 180 + new_b[3]");
                strList.Add("}");
                strList.Add("else if (new_b[3] > 0)");
                strList.Add("{");
                strList.Add("new_b[3] = 180 - new_b[3]");
                strList.Add("}");
                strList.Add("");

                strList.Add("//ry");
                strList.Add("if (new_b[4] < 0)");
                strList.Add("{");
                strList.Add("new_b[4] = 180 + new_b[4]");
                strList.Add("}");
                strList.Add("else if (new_b[4] > 0)");
                strList.Add("{");
                strList.Add("new_b[4] = -180 + new_b[4]");
                strList.Add("}");
                strList.Add("");

                strList.Add("temp_p[3] = new_b[4]");
                strList.Add("temp_p[5] = new_b[5] + 90");
                strList.Add("");
                strList.Add("//File_WriteLine(var_log_filename, \"temp_p = \" + GetString(temp_p) , 1)");
                strList.Add("");
                strList.Add("//new orientation(with gain value)");
                strList.Add("if (var_rotate_gain > 0)");
                strList.Add("{");
                strList.Add("//rx case");
                strList.Add("if (p_1[3] < 0 && new_b[4] > 0) degree_case = 1 //-+");
                strList.Add("else if (p_1[3] > 0 && new_b[4] > 0) degree_case = 2 //++");
                strList.Add("else if (p_1[3] > 0 && new_b[4] < 0) degree_case = 3 //+-");
                strList.Add("else if (p_1[3] < 0 && new_b[4] < 0) degree_case = 4 //++");
                strList.Add("");
                strList.Add("rx = new_b[4] - p_1[3]");
                strList.Add("rz = temp_p[5] - p_1[5]");
                strList.Add("");
                strList.Add("//File_WriteLine(var_log_filename, \"degree_case = \" + GetString(degree_case) , 1)");

                strList.Add("");
                strList.Add("if (degree_case == 1) //-+");
                strList.Add("{");
                strList.Add("if (rx > 180) rx -= 360");
                strList.Add("");
                strList.Add("temp_p[3] = p_1[3] + (rx * var_rotate_gain) //rx");
                strList.Add("}");
                strList.Add("else if (degree_case == 2 || degree_case == 4) //++, --");
                strList.Add("{");
                strList.Add("temp_p[3] = p_1[3] + (rx * var_rotate_gain) //rx");
                strList.Add("}");
                strList.Add("else if (degree_case == 3) //+-");
                strList.Add("{");
                strList.Add("if (rx < -180) rx += 360");
                strList.Add("");
                strList.Add("temp_p[3] = p_1[3] + (rx * var_rotate_gain) //rx");
                strList.Add("}");
                strList.Add("");
                strList.Add("if (rz > 180) rz -= 360");
                strList.Add("else if (rz < -180) rz += 360");
                strList.Add("temp_p[5] = (rz * var_rotate_gain) + p_1[5] //rz");
                strList.Add("");
                strList.Add("if (temp_p[3] > 180) temp_p[3] -= 360");
                strList.Add("else if (temp_p[3] < -180) temp_p[3] += 360");
                strList.Add("");
                strList.Add("if (temp_p[5] > 180) temp_p[5] -= 360");
                strList.Add("else if (temp_p[5] < -180) temp_p[5] += 360");
                strList.Add("");
                strList.Add("if ((temp_p[3] > 60 && temp_p[3] < 130) || (temp_p[3] < -60 && temp_p[3] > -130))");
                strList.Add("{");
                strList.Add("temp_p[5] = p_1[5]");
                strList.Add("}");
                strList.Add("}");
                strList.Add("else if (var_rotate_gain == 0)");
                strList.Add("{");
                strList.Add("temp_p[3] = p_1[3]");
                strList.Add("temp_p[4] = p_1[4]");
                strList.Add("temp_p[5] = p_1[5]");
                strList.Add("}");
                strList.Add("");
                strList.Add("//rotation limit");
                strList.Add("if (var_rotate_limit == true)");
                strList.Add("{");
                strList.Add("//rx case");
                strList.Add("if ((p_1[3] < 0 && temp_p[3] > 0) || (p_1[3] > 0 && temp_p[3] < 0)) //-+,+-");
                strList.Add("{");
                strList.Add("rx = temp_p[3] - p_1[3]");
                strList.Add("if (rx > 180) rx -= 360");
                strList.Add("else if (rx < -180) rx += 360");
                strList.Add("");
                strList.Add("if (abs(rx) > var_rotation_limit_value)");
                strList.Add("{");
                strList.Add("temp_p[3] = p_1[3]");
                strList.Add("}");
                strList.Add("}");
                strList.Add("else //++,--");
                strList.Add("{");
                strList.Add("if (abs(temp_p[3] - p_1[3]) > var_rotation_limit_value)");
                strList.Add("{");
                strList.Add("temp_p[3] = p_1[3]");
                strList.Add("}");
                strList.Add("}");
                strList.Add("");
                strList.Add("//rz case");
                strList.Add("if ((p_1[5] < 0 && temp_p[5] > 0) || (p_1[5] > 0 && temp_p[5] < 0)) //-+,+-");
                strList.Add("{");
                strList.Add("rz = temp_p[5] - p_1[5]");
                strList.Add("if (rz > 180) rz -= 360");
                strList.Add("else if (rz < -180) rz += 360");
                strList.Add("");
                strList.Add("if (abs(rz) > var_rotation_limit_value)");
                strList.Add("{");
                strList.Add("temp_p[5] = p_1[5]");
                strList.Add("}");
                strList.Add("}");
                strList.Add("else //++,--");
                strList.Add("{");
                strList.Add("if (abs(temp_p[5] - p_1[5]) > var_rotation_limit_value)");
                strList.Add("{");
                strList.Add("temp_p[5] = p_1[5]");
                strList.Add("}");
                strList.Add("}");
                strList.Add("}");
                strList.Add("");
                // The reference moves on to the pose just handled, ready for the next buffered
                // pose.
                strList.Add("p_1 = p_2");
                strList.Add("");
                strList.Add("}");
                strList.Add("//script");
                // Each replayed pose is logged, added to the point file and then sent as a Line at
                // weld speed.
                strList.Add("File_WriteLine(var_log_filename, \"Line(/CDP/,\" + GetString(temp_p) + \",\" + GetString(var_weld_speed) + \",\" + GetString(var_spd_acctime) + \",\" + GetString(var_blend) + \",false,0)\", 1)");
                strList.Add("File_WriteLine(var_txt_filename, GetString(temp_p) , 1) //laser tracking point record");
                strList.Add("//motion");
                strList.Add("Line(\"CDP\", temp_p, var_weld_speed, var_spd_acctime, var_blend, false, 0)");
                strList.Add("}");
                strList.Add("}");
                strList.Add("");
                strList.Add("//tracking thread start");
                // Raised after the replay, and its value is written to the log.
                strList.Add("var_tracking_thread = true");
                strList.Add("File_WriteLine(var_log_filename, \"var_tracking_thread = \" + GetString(var_tracking_thread) , 1)");
                strList.Add("");
                strList.Add("}");
                strList.Add("");
                strList.Add("//finish");
                // The finish branch stops and clears queued motion, logs the time, returns to exit
                // under the laser tool and breaks out of the polling loop.
                strList.Add("if (var_finish_tracking == true)");
                strList.Add("{");
                strList.Add("//WaitQueueTag()");
                strList.Add("StopAndClearBuffer()");
                strList.Add("WaitFor(1000)");
                strList.Add("");
                strList.Add("var_sdisplay = \"Finish Laser Tracking\" + newline");
                strList.Add("File_WriteLine(var_log_filename, \"Finish Laser Tracking = \" + GetString(var_finish_tracking) , 1)");
                strList.Add("File_WriteLine(var_log_filename, \" -- Finish Laser Tracking --\", 1)");
                strList.Add("File_WriteLine(var_log_filename, \"Time = \" + GetString(var_time) , 1)");
                strList.Add("");
                strList.Add("//LT10 exit_point");
                strList.Add("ChangeTCP(\"Laser_Tool\")");
                strList.Add("WaitQueueTag()");
                strList.Add("PTP(\"CPP\", Point[\"exit_point\"].Value, 100, var_spd_acctime, var_blend, true)");
                strList.Add("WaitQueueTag()");

                strList.Add("");
                strList.Add("break");
                strList.Add("}");
                strList.Add("");
                strList.Add("//LT9 start tracking");
                // Each new var_tracking_point is handled once: the flag is cleared after the move,
                // and count tells the first tracked point from later ones.
                strList.Add("if (var_start_tracking == true)");
                strList.Add("{");
                strList.Add("if (count == 0)");
                strList.Add("{");
                // p_1 is the reference left by the buffer replay; if nothing was replayed it is
                // still the zero pose declared at the top of this block.
                strList.Add("p_2 = var_tracking_point //now_point");
                strList.Add("");
                strList.Add("Base[\"direction_base\"].Value = intercoord(p_1, p_2) //p1-p2");
                strList.Add("new_b = Base[\"direction_base\"].Value");
                strList.Add("");

                strList.Add("//File_WriteLine(var_log_filename, \"new_b_ori = \" + GetString(new_b) , 1)");
                strList.Add("");

                strList.Add("//new (now) orientation");
                strList.Add("//rx");
                strList.Add("if (new_b[3] < 0)");
                strList.Add("{");
                strList.Add("new_b[3] = 180 + new_b[3]");
                strList.Add("}");
                strList.Add("else if (new_b[3] > 0)");
                strList.Add("{");
                strList.Add("new_b[3] = 180 - new_b[3]");
                strList.Add("}");
                strList.Add("");

                strList.Add("//ry");
                strList.Add("if (new_b[4] < 0)");
                strList.Add("{");
                strList.Add("new_b[4] = 180 + new_b[4]");
                strList.Add("}");
                strList.Add("else if (new_b[4] > 0)");
                strList.Add("{");
                strList.Add("new_b[4] = -180 + new_b[4]");
                strList.Add("}");
                strList.Add("");

                // The same fold as in the replay sets rx from the base ry and rz from the base rz
                // plus 90; ry of the tracked point keeps the value it arrived with.
                strList.Add("var_tracking_point[3] = new_b[4]");
                strList.Add("//var_tracking_point[4] = new_b[3]");
                strList.Add("var_tracking_point[5] = new_b[5] + 90");
                strList.Add("");

                strList.Add("//File_WriteLine(var_log_filename, \"var_tracking_point = \" + GetString(var_tracking_point) , 1)");
                strList.Add("");

                strList.Add("//new (now) orientation(with gain value)");


                strList.Add("if (var_rotate_gain > 0)");
                strList.Add("{");
                strList.Add("//rx case");
                strList.Add("if (p_1[3] < 0 && new_b[4] > 0) degree_case = 1 //-+");
                strList.Add("else if (p_1[3] > 0 && new_b[4] > 0) degree_case = 2 //++");
                strList.Add("else if (p_1[3] > 0 && new_b[4] < 0) degree_case = 3 //+-");
                strList.Add("else if (p_1[3] < 0 && new_b[4] < 0) degree_case = 4 //++");
                strList.Add("");
                // rx is measured from var_tracking_point[3], which already equals new_b[4], so it
                // matches the difference used in the replay branch.
                strList.Add("rx = var_tracking_point[3] - p_1[3]");
                strList.Add("rz = var_tracking_point[5] - p_1[5]");
                strList.Add("//File_WriteLine(var_log_filename, \"degree_case = \" + GetString(degree_case) , 1)");
                strList.Add("");
                strList.Add("if (degree_case == 1) //-+");
                strList.Add("{");
                strList.Add("if (rx > 180) rx -= 360");
                strList.Add("");
                strList.Add("var_tracking_point[3] = p_1[3] + (rx * var_rotate_gain) //rx");
                strList.Add("}");
                strList.Add("else if (degree_case == 2 || degree_case == 4) //++, --");
                strList.Add("{");
                strList.Add("var_tracking_point[3] = p_1[3] + (rx * var_rotate_gain) //rx");
                strList.Add("}");
                strList.Add("else if (degree_case == 3) //+-");
                strList.Add("{");
                strList.Add("if (rx < -180) rx += 360");
                strList.Add("");
                strList.Add("var_tracking_point[3] = p_1[3] + (rx * var_rotate_gain) //rx");
                strList.Add("}");
                strList.Add("");
                strList.Add("if (rz > 180) rz -= 360");
                strList.Add("else if (rz < -180) rz += 360");
                strList.Add("var_tracking_point[5] = (rz * var_rotate_gain) + p_1[5] //rz");
                strList.Add("");
                strList.Add("if (var_tracking_point[3] > 180) var_tracking_point[3] -= 360");
                strList.Add("else if (var_tracking_point[3] < -180) var_tracking_point[3] += 360");
                strList.Add("");
                strList.Add("if (var_tracking_point[5] > 180) var_tracking_point[5] -= 360");
                strList.Add("else if (var_tracking_point[5] < -180) var_tracking_point[5] += 360");
                strList.Add("");
                strList.Add("if ((var_tracking_point[3] > 60 && var_tracking_point[3] < 130) || (var_tracking_point[3] < -60 && var_tracking_point[3] > -130))");
                strList.Add("{");
                strList.Add("var_tracking_point[5] = p_1[5]");
                strList.Add("}");
                strList.Add("}");
                strList.Add("else if (var_rotate_gain == 0)");
                strList.Add("{");
                strList.Add("var_tracking_point[3] = p_1[3]");
                strList.Add("var_tracking_point[4] = p_1[4]");
                strList.Add("var_tracking_point[5] = p_1[5]");
                strList.Add("}");
                strList.Add("");
                strList.Add("//rotation limit");
                strList.Add("if (var_rotate_limit == true)");
                strList.Add("{");
                strList.Add("//rx case");
                strList.Add("if ((p_1[3] < 0 && var_tracking_point[3] > 0) || (p_1[3] > 0 && var_tracking_point[3] < 0)) //-+,+-");
                strList.Add("{");
                strList.Add("rx = var_tracking_point[3] - p_1[3]");
                strList.Add("if (rx > 180) rx -= 360");
                strList.Add("else if (rx < -180) rx += 360");
                strList.Add("");
                strList.Add("if (abs(rx) > var_rotation_limit_value)");
                strList.Add("{");
                strList.Add("var_tracking_point[3] = p_1[3]");
                strList.Add("}");
                strList.Add("}");
                strList.Add("else //++,--");
                strList.Add("{");
                strList.Add("if (abs(var_tracking_point[3] - p_1[3]) > var_rotation_limit_value)");
                strList.Add("{");
                strList.Add("var_tracking_point[3] = p_1[3]");
                strList.Add("}");
                strList.Add("}");
                strList.Add("");
                strList.Add("//rz case");
                strList.Add("if ((p_1[5] < 0 && var_tracking_point[5] > 0) || (p_1[5] > 0 && var_tracking_point[5] < 0)) //-+,+-");
                strList.Add("{");
                strList.Add("rz = var_tracking_point[5] - p_1[5]");
                strList.Add("if (rz > 180) rz -= 360");
                strList.Add("else if (rz < -180) rz += 360");
                strList.Add("");
                strList.Add("if (abs(rz) > var_rotation_limit_value)");
                strList.Add("{");
                strList.Add("var_tracking_point[5] = p_1[5]");
                strList.Add("}");
                strList.Add("}");
                strList.Add("else //++,--");
                strList.Add("{");
                strList.Add("if (abs(var_tracking_point[5] - p_1[5]) > var_rotation_limit_value)");
                strList.Add("{");
                strList.Add("var_tracking_point[5] = p_1[5]");
                strList.Add("}");
                strList.Add("}");
                strList.Add("}");
                strList.Add("");
                strList.Add("//motion");
                // The motion is queued before the log lines, and the start marker is written once,
                // for the first tracked point.
                strList.Add("Line(\"CDP\", var_tracking_point, var_weld_speed, var_spd_acctime, var_blend, false, 0)");
                strList.Add("File_WriteLine(var_log_filename, \" -- Start Tracking --\", 1)");
                strList.Add("//script");
                strList.Add("File_WriteLine(var_log_filename, \"Line(/CDP/,\" + GetString(var_tracking_point) + \",\" + GetString(var_weld_speed) + \",\" + GetString(var_spd_acctime) + \",\" + GetString(var_blend) + \",false,0)\", 1)");
                strList.Add("File_WriteLine(var_txt_filename, GetString(var_tracking_point) , 1) //laser tracking point record");
                strList.Add("var_start_tracking = false");
                strList.Add("");
                // p_2 becomes the reference for the next tracked point.
                strList.Add("p_1 = p_2 //store old point");
                strList.Add("}");
                strList.Add("");
                // Points after the first go through the same orientation steps; the difference is
                // that no start marker is logged.
                strList.Add("else if (count >= 1)");
                strList.Add("{");
                strList.Add("p_2 = var_tracking_point //now_point");
                strList.Add("");
                strList.Add("Base[\"direction_base\"].Value = intercoord(p_1, p_2) //p1-p2");
                strList.Add("new_b = Base[\"direction_base\"].Value");
                strList.Add("//File_WriteLine(var_log_filename, \"new_b_ori = \" + GetString(new_b) , 1)");
                strList.Add("");
                strList.Add("//new (now) orientation");
                strList.Add("//rx");
                strList.Add("if (new_b[3] < 0)");
                strList.Add("{");
                strList.Add("new_b[3] = 180 + new_b[3]");
                strList.Add("}");
                strList.Add("else if (new_b[3] > 0)");
                strList.Add("{");
                strList.Add("new_b[3] = 180 - new_b[3]");
                strList.Add("}");
                strList.Add("");

                strList.Add("//ry");
                strList.Add("if (new_b[4] < 0)");
                strList.Add("{");
                strList.Add("new_b[4] = 180 + new_b[4]");
                strList.Add("}");
                strList.Add("else if (new_b[4] > 0)");
                strList.Add("{");
                strList.Add("new_b[4] = -180 + new_b[4]");
                strList.Add("}");
                strList.Add("");

                strList.Add("var_tracking_point[3] = new_b[4]");
                strList.Add("//var_tracking_point[4] = new_b[3]");
                strList.Add("var_tracking_point[5] = new_b[5] + 90");
                strList.Add("");

                strList.Add("//File_WriteLine(var_log_filename, \"var_tracking_point = \" + GetString(var_tracking_point) , 1)");
                strList.Add("");

                strList.Add("//new (now) orientation(with gain value)");


                strList.Add("if (var_rotate_gain > 0)");
                strList.Add("{");
                strList.Add("//rx case");
                strList.Add("if (p_1[3] < 0 && new_b[4] > 0) degree_case = 1 //-+");
                strList.Add("else if (p_1[3] > 0 && new_b[4] > 0) degree_case = 2 //++");
                strList.Add("else if (p_1[3] > 0 && new_b[4] < 0) degree_case = 3 //+-");
                strList.Add("else if (p_1[3] < 0 && new_b[4] < 0) degree_case = 4 //++");
                strList.Add("");
                strList.Add("rx = var_tracking_point[3] - p_1[3]");
                strList.Add("rz = var_tracking_point[5] - p_1[5]");
                strList.Add("//File_WriteLine(var_log_filename, \"degree_case = \" + GetString(degree_case) , 1)");
                strList.Add("");
                strList.Add("if (degree_case == 1) //-+");
                strList.Add("{");
                strList.Add("if (rx > 180) rx -= 360");
                strList.Add("");
                strList.Add("var_tracking_point[3] = p_1[3] + (rx * var_rotate_gain) //rx");
                strList.Add("}");
                strList.Add("else if (degree_case == 2 || degree_case == 4) //++, --");
                strList.Add("{");
                strList.Add("var_tracking_point[3] = p_1[3] + (rx * var_rotate_gain) //rx");
                strList.Add("}");
                strList.Add("else if (degree_case == 3) //+-");
                strList.Add("{");
                strList.Add("if (rx < -180) rx += 360");
                strList.Add("");
                strList.Add("var_tracking_point[3] = p_1[3] + (rx * var_rotate_gain) //rx");
                strList.Add("}");
                strList.Add("");
                strList.Add("if (rz > 180) rz -= 360");
                strList.Add("else if (rz < -180) rz += 360");
                strList.Add("");
                strList.Add("var_tracking_point[5] = (rz * var_rotate_gain) + p_1[5] //rz");
                strList.Add("");
                strList.Add("if (var_tracking_point[3] > 180) var_tracking_point[3] -= 360");
                strList.Add("else if (var_tracking_point[3] < -180) var_tracking_point[3] += 360");
                strList.Add("");
                strList.Add("if (var_tracking_point[5] > 180) var_tracking_point[5] -= 360");
                strList.Add("else if (var_tracking_point[5] < -180) var_tracking_point[5] += 360");
                strList.Add("");
                strList.Add("if ((var_tracking_point[3] > 60 && var_tracking_point[3] < 130) || (var_tracking_point[3] < -60 && var_tracking_point[3] > -130))");
                strList.Add("{");
                strList.Add("var_tracking_point[5] = p_1[5]");
                strList.Add("}");
                strList.Add("}");
                strList.Add("else if (var_rotate_gain == 0)");
                strList.Add("{");
                strList.Add("var_tracking_point[3] = p_1[3]");
                strList.Add("var_tracking_point[4] = p_1[4]");
                strList.Add("var_tracking_point[5] = p_1[5]");
                strList.Add("}");
                strList.Add("");
                strList.Add("//rotation limit");
                strList.Add("if (var_rotate_limit == true)");
                strList.Add("{");
                strList.Add("//rx case");
                strList.Add("if ((p_1[3] < 0 && var_tracking_point[3] > 0) || (p_1[3] > 0 && var_tracking_point[3] < 0)) //-+,+-");
                strList.Add("{");
                strList.Add("rx = var_tracking_point[3] - p_1[3]");
                strList.Add("if (rx > 180) rx -= 360");
                strList.Add("else if (rx < -180) rx += 360");
                strList.Add("");
                strList.Add("if (abs(rx) > var_rotation_limit_value)");
                strList.Add("{");
                strList.Add("var_tracking_point[3] = p_1[3]");
                strList.Add("}");
                strList.Add("}");
                strList.Add("else //++,--");
                strList.Add("{");
                strList.Add("if (abs(var_tracking_point[3] - p_1[3]) > var_rotation_limit_value)");
                strList.Add("{");
                strList.Add("var_tracking_point[3] = p_1[3]");
                strList.Add("}");
                strList.Add("}");
                strList.Add("");
                strList.Add("//rz case");
                strList.Add("if ((p_1[5] < 0 && var_tracking_point[5] > 0) || (p_1[5] > 0 && var_tracking_point[5] < 0)) //-+,+-");
                strList.Add("{");
                strList.Add("rz = var_tracking_point[5] - p_1[5]");
                strList.Add("if (rz > 180) rz -= 360");
                strList.Add("else if (rz < -180) rz += 360");
                strList.Add("");
                strList.Add("if (abs(rz) > var_rotation_limit_value)");
                strList.Add("{");
                strList.Add("var_tracking_point[5] = p_1[5]");
                strList.Add("}");
                strList.Add("}");
                strList.Add("else //++,--");
                strList.Add("{");
                strList.Add("if (abs(var_tracking_point[5] - p_1[5]) > var_rotation_limit_value)");
                strList.Add("{");
                strList.Add("var_tracking_point[5] = p_1[5]");
                strList.Add("}");
                strList.Add("}");
                strList.Add("}");
                strList.Add("");
                strList.Add("{");
                strList.Add("//motion");
                strList.Add("Line(\"CDP\", var_tracking_point, var_weld_speed, var_spd_acctime, var_blend, false, 0)");
                strList.Add("//script");
                strList.Add("File_WriteLine(var_log_filename, \"Line(/CDP/,\" + GetString(var_tracking_point) + \",\" + GetString(var_weld_speed) + \",\" + GetString(var_spd_acctime) + \",\" + GetString(var_blend) + \",false,0)\", 1)");
                strList.Add("File_WriteLine(var_txt_filename, GetString(var_tracking_point) , 1) //laser tracking point record");
                strList.Add("");
                strList.Add("p_1 = p_2 //store old point");
                strList.Add("}");
                strList.Add("var_start_tracking = false");
                strList.Add("}");
                // count rises once per handled tracking point, inside the var_start_tracking
                // branch.
                strList.Add("count += 1");
                strList.Add("}");
                strList.Add("");

                strList.Add("} while (1)");
                strList.Add("}");
                // This stage runs after the finish branch leaves the polling loop; it turns the
                // recorded points into spline points through the socket service and welds them.
                strList.Add("//Get Laser Tracking Points(txt)");
                strList.Add("{");
                strList.Add("//check if Laser_Tracking_Point.txt exists");
                strList.Add("bool file_exist_LTP = false");
                strList.Add("file_exist_LTP = File_Exists(var_txt_filename)");
                strList.Add("");
                // Without the point file the run waits 5000 ms and exits.
                strList.Add("if (file_exist_LTP == false)");
                strList.Add("{");
                strList.Add("var_sdisplay = \"can't find file path+name = \" + var_txt_filename");
                strList.Add("File_WriteLine(var_log_filename, var_sdisplay, 1)");
                strList.Add("WaitFor(5000)");
                strList.Add("Exit()");
                strList.Add("}");
                strList.Add("else");
                strList.Add("{");
                strList.Add("var_sdisplay = \" find file path+name = \" + var_txt_filename");
                strList.Add("}");
                strList.Add("");
                strList.Add("//clear PointList.txt data");
                strList.Add("if (file_exist_LTP == true)");
                strList.Add("{");
                strList.Add("File_WriteLine(var_log_filename, \"Clear PointList File\", 1)");
                strList.Add("//Weld Service");
                strList.Add("Socket Test = \"127.0.0.1\", 11421");
                strList.Add("string ResponseString = \"\"");
                strList.Add("string[] ResponseStringArray = {\"\"}");
                strList.Add("");
                // A send result other than 1 is only logged; what ends the run is a reply whose
                // first $-separated field is not "OK".
                strList.Add("if (socket_send(\"Test\", \"ClearPathFile\") != 1)");
                strList.Add("{");
                strList.Add("File_WriteLine(var_log_filename, \"ClearPathFile Fail\", 1)");
                strList.Add("}");
                strList.Add("ResponseString = socket_read_string(\"Test\", 0, 10000)");
                strList.Add("ResponseStringArray = String_Split(ResponseString, \"$\")");
                strList.Add("if (ResponseStringArray[0] != \"OK\")");
                strList.Add("{");
                strList.Add("var_sdisplay = \"Weld_Service ClearPathFile Fail, Please restart project again！\"");
                strList.Add("File_WriteLine(var_log_filename, \"Weld_Service ClearPathFile Fail\", 1)");
                strList.Add("WaitFor(5000)");
                strList.Add("Exit()");
                strList.Add("}");
                strList.Add("socket_close(\"Test\")");
                strList.Add("WaitFor(100)");
                strList.Add("}");
                strList.Add("");

                // PointList.txt must exist before the first request, otherwise the run pauses and
                // then exits.
                strList.Add("bool file_exist_PL = false");
                strList.Add("file_exist_PL = File_Exists(\"PointList.txt\")");
                strList.Add("if (file_exist_PL == false)");
                strList.Add("{");
                strList.Add("var_sdisplay = \"can't find file path+name = PointList.txt\"");
                strList.Add("Pause()");
                strList.Add("Exit()");
                strList.Add("}");
                strList.Add("");

                strList.Add("string[] pointlist = {\"\"}");
                strList.Add("string[] pointlist_txt = {\"\"}");
                strList.Add("string[] ss_split = {\"\"}");
                strList.Add("string[] ss_array = {\"\"}");
                strList.Add("float[] p = {0, 0, 0, 0, 0, 0}");
                strList.Add("float spd = 0");
                strList.Add("string ss = \"\"");
                strList.Add("string ss_multilayer = \"\"");
                strList.Add("");
                // The recorded points for the welding stage are read back from the point file here
                // and copied to the log.
                strList.Add("pointlist = File_ReadLines(var_txt_filename, 2, 0)");
                strList.Add("File_WriteLine(var_log_filename, GetString(pointlist) , 1)");
                strList.Add("var_sdisplay = \" Send Pointlist to Weld Service ...\"");
                strList.Add("");
                // Every non-empty line is appended to var_ss behind a $ separator. For the first
                // weld var_ss starts with whatever it held before, since it is reset only for
                // later welds.
                strList.Add("for (int i = 0; i < Length(pointlist) ; i++)");
                strList.Add("{");

                strList.Add("");
                strList.Add("if (pointlist[i] != \"\")");
                strList.Add("{");
                strList.Add("var_ss += \"$\" + pointlist[i] //save points");
                strList.Add("}");
                strList.Add("");
                strList.Add("//Send Command to Service");
                // The request is built on the last line only, so a point file with no lines sends
                // nothing and welds nothing for this weld.
                strList.Add("if (i == (Length(pointlist) - 1))");
                strList.Add("{");

                strList.Add("//process Multilayer");
                // One pass per enabled layer, five values apart. With a layer count of 0 the slice
                // takes no values and this weld gets no pass.
                strList.Add("for (int j = 0; j < Length(var_Multilayer) ; j += 5)");
                strList.Add("{");
                strList.Add("ss_multilayer = var_ss");
                // A weave width of 0 raises the step to at least 4. The change stays in var_Weave
                // for the weld's remaining layers and is replaced when the next weld reloads it.
                strList.Add("if(var_Weave[0] == 0 && var_Weave[1] < 4)");
                strList.Add("{");
                strList.Add("var_Weave[1] = 4");
                strList.Add("}");
                // The request is the point list followed by $width$step$first recipe
                // value${X,Z,Ry,Rz,PRy}. Example tail: $2.5$4$8${0,1.5,0,0,0}.
                strList.Add("ss_multilayer += \"$\" + var_Weave[0] + \"$\" + var_Weave[1] + \"$\" + var_Recipe[0] + \"${\" + var_Multilayer[j] + \",\" + var_Multilayer[j + 1] + \",\" + var_Multilayer[j + 2] + \",\" + var_Multilayer[j + 3] + \",\" + var_Multilayer[j + 4] + \"}\"");
                strList.Add("");
                // Passes after the first clear the service's path file again before sending their
                // own request.
                strList.Add("if (j > 0)");
                strList.Add("{");
                strList.Add("//clear PointList.txt data");
                strList.Add("if (File_Exists(var_txt_filename))");
                strList.Add("{");
                strList.Add("//Weld Service");
                strList.Add("Socket Test = \"127.0.0.1\", 11421");
                strList.Add("string ResponseString = \"\"");
                strList.Add("string[] ResponseStringArray = {\"\"}");
                strList.Add("");
                strList.Add("if (socket_send(\"Test\", \"ClearPathFile\") != 1)");
                strList.Add("{");
                strList.Add("File_WriteLine(var_log_filename, \"ClearPathFile Fail\", 1)");
                strList.Add("}");
                strList.Add("ResponseString = socket_read_string(\"Test\", 0, 10000)");
                strList.Add("ResponseStringArray = String_Split(ResponseString, \"$\")");
                strList.Add("if (ResponseStringArray[0] != \"OK\")");
                strList.Add("{");
                strList.Add("var_sdisplay = \"Weld_Service ClearPathFile Fail, Please restart project again！\"");
                strList.Add("File_WriteLine(var_log_filename, \"Weld_Service ClearPathFile Fail\", 1)");
                strList.Add("WaitFor(5000)");
                strList.Add("Exit()");
                strList.Add("}");
                strList.Add("socket_close(\"Test\")");
                strList.Add("WaitFor(100)");
                strList.Add("}");
                strList.Add("}");
                strList.Add("");
                strList.Add("{");
                strList.Add("//Weld Service");
                strList.Add("Socket Test = \"127.0.0.1\", 11421");
                strList.Add("string getsplinepoint = \"GetSplinePoint\"");
                strList.Add("string ResponseString = \"\"");
                strList.Add("string[] ResponseStringArray = {\"\"}");
                strList.Add("");
                // The GetSplinePoint request carries the whole text; after an OK the pass reads
                // PointList.txt and welds its lines.
                strList.Add("getsplinepoint += ss_multilayer");
                strList.Add("File_WriteLine(var_log_filename, getsplinepoint, 1)");
                strList.Add("");
                strList.Add("//socket_open(\"Test\")");
                strList.Add("if (socket_send(\"Test\", getsplinepoint) != 1)");
                strList.Add("{");
                strList.Add("File_WriteLine(var_log_filename, \"GetSplinePoint Fail\", 1)");
                strList.Add("}");
                strList.Add("ResponseString = socket_read_string(\"Test\", 0, 10000)");
                strList.Add("ResponseStringArray = String_Split(ResponseString, \"$\")");
                strList.Add("if (ResponseStringArray[0] != \"OK\")");
                strList.Add("{");
                strList.Add("var_sdisplay = \"Weld_Service GetSplinePoint Fail, Please restart project again！\"");
                strList.Add("File_WriteLine(var_log_filename, \"Weld_Service GetSplinePoint Fail\", 1)");
                strList.Add("WaitFor(5000)");
                strList.Add("Exit()");
                strList.Add("}");
                strList.Add("socket_close(\"Test\")");
                strList.Add("WaitFor(500)");
                strList.Add("");
                strList.Add("var_sdisplay = \" Weld Service Calculate Spline Point done.\"");
                strList.Add("WaitFor(1000)");
                strList.Add("}");
                strList.Add("");

                strList.Add("//M1 entry_point");
                strList.Add("var_sdisplay = \"Move to Entry_Point\" + newline");
                strList.Add("PTP(\"CPP\", Point[\"entry_point\"].Value, 100, 1200, var_blend, true)");
                strList.Add("WaitQueueTag()");
                strList.Add("");

                strList.Add("//calculate new_Weld_Tool (tref_point)");
                strList.Add("var_sdisplay = \"Move to tref_point\" + newline");
                // The weld tool is taken to tref_point, where the robot posture is recorded to
                // rebuild the tool.
                strList.Add("ChangeTCP(\"Weld_Tool\")");
                strList.Add("WaitQueueTag()");
                strList.Add("PTP(\"CPP\", Point[\"tref_point\"].Value, 100, 1200, var_blend, true)");
                strList.Add("WaitQueueTag()");
                strList.Add("");

                strList.Add("var_sdisplay = \"Record tref_point robot posture\" + newline");
                strList.Add("float[] robotbase = {0,0,0,0,0,0}");
                strList.Add("float[] flange = {0,0,0,0,0,0}");
                // The Weld_Tool value is saved here and written back after the pass, so each layer
                // pass starts from the same value.
                strList.Add("var_Weld_Tool_backup = TCP[\"Weld_Tool\"].Value //TCP value");
                strList.Add("//calculate tool shift");
                // The shift uses the offset variables with 3 added to z and is applied to
                // Weld_Tool against a zero flange pose.
                strList.Add("float[] tool_shift = {var_x_offset, var_y_offset, var_z_offset + 3, 0, 0, 0}");
                strList.Add("TCP[\"Weld_Tool\"].Value = changeref(tool_shift, TCP[\"Weld_Tool\"].Value, flange)");
                strList.Add("ChangeTCP(\"Weld_Tool\")");
                strList.Add("WaitQueueTag()");

                strList.Add("//calculate new_Weld_Tool (Weld_Start_Point)");
                // The current pose under the shifted tool keeps its position but takes the
                // orientation of the captured first point.
                strList.Add("float[] robotb_weldtool = Robot[0].CoordRobot // Weld_Tool, base on robotbase");
                strList.Add("robotb_weldtool[3] = var_firstpoint_coord[3]");
                strList.Add("robotb_weldtool[4] = var_firstpoint_coord[4]");
                strList.Add("robotb_weldtool[5] = var_firstpoint_coord[5]");
                strList.Add("ChangeTCP(\"RobotEndFlange\")");
                strList.Add("WaitQueueTag()");
                strList.Add("WaitFor(500)");
                // After switching to the flange and waiting 500 ms the flange pose is read;
                // changeref of the two poses gives the Weld_Tool value set on the next line.
                strList.Add("float[] robotb_flange = Robot[0].CoordRobot // Flange, base on robotbase");
                strList.Add("float[] weld_tool_tcp_new = changeref(robotb_weldtool, robotbase, robotb_flange) //calculate new_Weld_Tool TCP value");
                strList.Add("TCP[\"Weld_Tool\"].Value = weld_tool_tcp_new //change to new_Weld_Tool value");
                strList.Add("");

                strList.Add("//ChangeTCP to Weld_Tool");
                strList.Add("ChangeTCP(\"Weld_Tool\")");
                strList.Add("WaitQueueTag()");
                strList.Add("//M3 motion");
                // The robot moves to the captured first point with the rebuilt tool before welding
                // starts.
                strList.Add("Line(\"CDP\", var_firstpoint_coord, var_weld_speed, var_spd_acctime, var_blend, true, 0)");
                strList.Add("//script");
                strList.Add("File_WriteLine(var_log_filename, \"Line(/CDP/,\" + GetString(var_firstpoint_coord) + \",\" + GetString(var_weld_speed) + \",\" + GetString(var_spd_acctime) + \",\" + GetString(var_blend) + \",false,0)\", 1)");
                strList.Add("WaitQueueTag()");
                strList.Add("");

                strList.Add("var_sdisplay = \" Welding start ...\"");
                // The file is read again for every layer pass, after that pass's request.
                strList.Add("pointlist_txt = File_ReadLines(\"PointList.txt\")");
                strList.Add("");
                strList.Add("//M4 process pointlist");
                strList.Add("for (int k = 0; k < Length(pointlist_txt) ; k++)");
                strList.Add("{");
                strList.Add("if (pointlist_txt[k] != \"\")");
                strList.Add("{");
                // Braces are stripped and the line split on commas; the sixth field holds rz and
                // speed joined by $. Example: "{1,2,3,4,5,6$20}" gives p {1,2,3,4,5,6} and spd 20.
                strList.Add("ss = pointlist_txt[k]");
                strList.Add("ss = String_Replace(ss, \"{\", \"\")");
                strList.Add("ss = String_Replace(ss, \"}\", \"\")");
                strList.Add("ss_array = String_Split(ss, \",\", 1)");
                strList.Add("for (int n = 0; n < 6; n++)");
                strList.Add("{");
                strList.Add("if (n != 5)");
                strList.Add("{");
                strList.Add("p[n] = String_ToFloat(ss_array[n])");
                strList.Add("}");
                strList.Add("else");
                strList.Add("{");
                strList.Add("ss_split = String_Split(ss_array[n], \"$\", 1)");
                strList.Add("p[n] = String_ToFloat(ss_split[0])");
                strList.Add("spd = String_ToFloat(ss_split[1])");
                strList.Add("}");
                strList.Add("}");
                strList.Add("");
                // From the second layer on, the first point is reached at var_weld_speed, and when
                // it has no side wait the queue is drained before the arc starts.
                strList.Add("if (j > 0 && k == 0) spd = var_weld_speed");
                strList.Add("");

                strList.Add("//motion");
                // Even lines with a left wait end exactly on the point with blending 0, then
                // QueueTag and a WaitFor of var_Weave[2] times 1000; odd lines do the same with
                // the right wait.
                strList.Add("if (k % 2 == 0 && var_Weave[2] > 0) //wait left");
                strList.Add("{");
                strList.Add("Line(\"CDP\", p, spd, var_spd_acctime, 0, true)");
                strList.Add("QueueTag(1, 1)");
                strList.Add("WaitFor(var_Weave[2] * 1000)");
                strList.Add("}");
                strList.Add("else if (k % 2 == 1 && var_Weave[3] > 0) //wait right");
                strList.Add("{");
                strList.Add("Line(\"CDP\", p, spd, var_spd_acctime, 0, true)");
                strList.Add("QueueTag(1, 1)");
                strList.Add("WaitFor(var_Weave[3] * 1000)");
                strList.Add("}");
                strList.Add("else //no wait");
                strList.Add("{");
                // Without a side wait, weaving moves keep blending 0 and moves without weaving
                // blend with var_Recipe[2].
                strList.Add("if (var_Weave[0] > 0) //weaving");
                strList.Add("{");
                strList.Add("Line(\"CDP\", p, spd, var_spd_acctime, 0, true)");
                strList.Add("}");
                strList.Add("else //no weaving");
                strList.Add("{");
                strList.Add("Line(\"CDP\", p, spd, var_spd_acctime, (int)var_Recipe[2], true)");
                strList.Add("}");
                strList.Add("");
                strList.Add("if (j > 0 && k == 0) WaitQueueTag()");
                strList.Add("}");
                // Gas and arc start after the first point of each layer pass is queued. These
                // calls use weld device 0 for every weld.
                strList.Add("if (k == 0)");
                strList.Add("{");
                strList.AddRange(WeldPreFlow(0));
                strList.AddRange(WeldStartIO(0));
                strList.Add("}");
                strList.Add("//script");
                strList.Add("//File_WriteLine(var_log_filename, \"Line(/CDP/,\" + GetString(p) + \",\" + GetString(spd) + \",\" + GetString(var_spd_acctime) + \",\" + GetString(var_blend) + \",false,100)\", 1)");
                strList.Add("File_WriteLine(var_log_filename, \"PLine(/CDP/,\" + GetString(p) + \",\" + GetString(spd) + \",\" + GetString(var_spd_acctime) + \",\" + GetString(var_Recipe[2]) + \")\", 1)");

                strList.Add("}");
                strList.Add("}");
                // WaitQueueTag keeps the arc on until all queued weld moves are done; arc end and
                // post-flow follow.
                strList.Add("WaitQueueTag()");
                strList.AddRange(WeldEndIO(0));
                strList.AddRange(WeldPostFlow(0));
                // Weld_Tool is reset after every layer pass, so the next pass backs up the
                // original value again.
                strList.Add("TCP[\"Weld_Tool\"].Value = var_Weld_Tool_backup");
                strList.Add("ChangeTCP(\"Laser_Tool\")");
                strList.Add("WaitQueueTag()");
                strList.Add("//M5 Exit_Point");
                // Each layer pass ends at the exit point, and the next pass comes back through
                // entry and tref_point.
                strList.Add("PTP(\"CPP\", Point[\"exit_point\"].Value, 100, 1200, var_blend, true)");
                strList.Add("WaitQueueTag()");
                strList.Add("}");
                // The break leaves the point-list loop once every layer pass for this weld is
                // done.
                strList.Add("break");
                strList.Add("}");
                strList.Add("}");
                strList.Add("}");


                // The finish block logs the end of the weld and waits for the queue to drain
                // before the next weld begins.
                strList.Add("//Welding finish");
                strList.Add("{");
                strList.Add("//finish");
                strList.Add("File_WriteLine(var_log_filename, \"Welding finish\", 1)");
                strList.Add("var_sdisplay = \" Welding motion done.\"");
                strList.Add("WaitFor(500)");
                strList.Add("File_WriteLine(var_log_filename, \"-- Done --\" + newline, 1)");
                strList.Add("WaitQueueTag()");
                strList.Add("}");
                strList.Add("{");
                // The final message is shown only after the last weld.
                strList.Add("if (loop_w == var_W)");
                strList.Add("{");
                strList.Add("var_sdisplay = \"All Recipe Done.\"");
                strList.Add("}");
                strList.Add("}");
                strList.Add("}");
            }
            catch (Exception E)
            {
                MessageBox.Show("ScriptCommand Error: \n" + E.Message);
                strList.Clear();
            }
            // The script is saved to a fixed relative path one level up from the working
            // directory. After a failed build the saved and returned script is empty, and an I/O
            // error here is not caught.
            File.WriteAllLines("..\\SavedLists.txt", strList);
            return strList;
        }
        #endregion GeneratedProgram
    }
}
