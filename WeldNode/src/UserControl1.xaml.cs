/*
 * Builds robot script lines for a weld node from the weld point list, the WeldDevice settings and
 * the WeaveProgram entries. The output includes gas and arc signal sequences, weld moves (Line,
 * PLine, Circle) and dwell waits. The gas and arc builders all send their IO and preset lines
 * through WeldIOScript and differ only in which IO list, Variables list and slot range they pass.
 * The motion builders convert speed, weave size and layer offsets by unit_mode and get their
 * geometry from WeavePathAPI. Within their try blocks, a failure is reported in a message box and
 * the lines built so far are still returned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using Newtonsoft.Json;
using System.IO;
using static System.Net.Mime.MediaTypeNames;
using TMcraft;
using EasyModbus;
using WeavePath;

namespace WeldNode
{
    /// <summary>
    /// Interaction logic for UserControl1.xaml
    /// </summary>
    public partial class UserControl1 : UserControl, ITMcraftNodeEntry, INotifyPropertyChanged
    {
        #region properties

        /// <summary>
        /// Arc off: the IO_ArcTrigger_Off outputs, then the Variables_ArcTrigger presets 10 to 14.
        /// </summary>
        public List<string> WeldArcOffScript()
        {
            // Starting at slot 10 makes WeldIOScript read slots 10 to 14, so Variables_ArcTrigger
            // needs at least 15 entries.
            return WeldIOScript(IO_ArcTrigger_Off, Variables_ArcTrigger, 10);
        }

        /// <summary>
        /// Gas on (IO_GasArcOn, Variables_ArcGas 0 to 4), then the pre-flow time of weld device
        /// wdindex, waited for once the queued motion is done.
        /// </summary>
        public List<string> WeldPreFlow(int wdindex)
        {
            List<string> list = WeldIOScript(IO_GasArcOn, Variables_ArcGas, 0);
            list.Add("QueueTag(1,1)");
            // The device time is multiplied by 1000 for WaitFor, so a WD_SPFTime of 0.5 gives
            // WaitFor(500).
            list.Add("WaitFor(" + 1000 * WeldDevice[wdindex].WD_SPFTime + ")");
            return list;
        }

        /// <summary>
        /// Arc on: IO_ArcTrigger_On, Variables_ArcTrigger 0 to 4. The weld device is not used.
        /// </summary>
        public List<string> WeldStartIO(int wdindex)
        {
            return WeldIOScript(IO_ArcTrigger_On, Variables_ArcTrigger, 0);
        }

        /// <summary>
        /// Arc end (IO_ArcTrigger_End, Variables_ArcTrigger 5 to 9), the end time of weld device
        /// wdindex, then arc off. The caller waits for the weld motion first (WaitQueueTag).
        /// </summary>
        public List<string> WeldEndIO(int wdindex)
        {
            // Each signal builder must pass a first slot that leaves five entries in the list,
            // because WeldIOScript always reads five slots from there.
            List<string> list = WeldIOScript(IO_ArcTrigger_End, Variables_ArcTrigger, 5);
            // A WD_ETime of 0.2 gives WaitFor(200), placed after the end signal and before the
            // arc-off lines.
            list.Add("WaitFor(" + 1000 * WeldDevice[wdindex].WD_ETime + ")");
            // WeldEndIO appends the arc-off lines itself, so a caller that also adds
            // WeldArcOffScript after it would send those lines twice.
            list.AddRange(WeldArcOffScript());
            return list;
        }

        /// <summary>
        /// The post-flow time of weld device wdindex, then gas off (IO_GasArcOff, Variables_ArcGas
        /// 5 to 9).
        /// </summary>
        public List<string> WeldPostFlow(int wdindex)
        {
            List<string> list = new List<string>();
            // The wait comes before the gas-off lines, so the gas keeps flowing for the whole
            // post-flow time.
            list.Add("WaitFor(" + 1000 * WeldDevice[wdindex].WD_EPFTime + ")");
            list.AddRange(WeldIOScript(IO_GasArcOff, Variables_ArcGas, 5));
            return list;
        }

        /// <summary>
        /// Script lines for one signal: the 17 IO outputs of io, then the presets of the five
        /// Variables slots vars[first] to vars[first + 4].
        /// </summary>
        private List<string> WeldIOScript(IList<IO> io, IList<Var> vars, int first)
        {
            List<string> list = new List<string>();

            // Only entries 0 to 15 drive ControlBox DO 0 to 15. True writes 1 and null writes 0.
            // False emits nothing, so that output keeps whatever state it already had.
            for (int i = 0; i < 16; i++)
            {
                if (io[i].IO_Value == true)
                {
                    list.Add(@"IO[""ControlBox""].DO[" + i + @"] = 1");
                }
                else if (io[i].IO_Value == null)
                {
                    list.Add(@"IO[""ControlBox""].DO[" + i + @"] = 0");
                }
            }

            // Entry 16 follows the same three-state rule but goes to modbus DO address 7206 on
            // localhost, so io must hold at least 17 entries.
            if (io[16].IO_Value == true)
            {
                list.Add(@"modbus_write(""localhost"",1,""DO"", 7206, 1)");
            }
            else if (io[16].IO_Value == null)
            {
                list.Add(@"modbus_write(""localhost"",1,""DO"", 7206, 0)");
            }

            // Variables_Modbus[0].Var_Data is the modbus target of every preset write. If it is
            // empty or "N/A", all five presets are skipped, but the IO lines above are kept.
            if (!String.IsNullOrEmpty(this.Variables_Modbus[0].Var_Data) && this.Variables_Modbus[0].Var_Data != "N/A")
            {
                for (int s = first; s < first + 5; s++)
                {
                    // A Var_Name of "-1" marks an unused slot. Any other name is read as a number
                    // that indexes ModbusSetting.
                    if (vars[s].Var_Name != "-1")//variable
                    {
                        // Convert.ToInt16 throws on a name that is not a number, and nothing in
                        // this method catches it.
                        var ind = Convert.ToInt16(vars[s].Var_Name);
                        // The value is Var_Data times Modbus_ScaleMul plus Modbus_ScaleAdd,
                        // rounded and cast to UInt16. For example, Var_Data "12.5" with mul 10,
                        // add 0 and name "0" writes 125 to preset_UserDefine1.
                        list.Add(@"modbus_write(""" + this.Variables_Modbus[0].Var_Data + @""",""preset_UserDefine" + (ind + 1) + @""", " + (UInt16)Math.Round(Convert.ToDouble(vars[s].Var_Data) * this.ModbusSetting[ind].Modbus_ScaleMul + this.ModbusSetting[ind].Modbus_ScaleAdd) + ")");
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Builds the weld move into weld point index. With a point on each side, it makes an arc
        /// through the previous, current and next points: one Circle when the weave width is zero,
        /// otherwise a zigzag of Line moves. MLArray holds five layer values, with the offsets at
        /// indexes 0 and 1, and is never modified.
        /// </summary>
        public List<string> WeldArcScript(int index, double[] MLArray)
        {
            List<string> list = new List<string>();

            //start weld index
            int wsindex = index - 1;
            //Weld data
            int wdindex = weldpointCollection[index].WD;

            //WP data
            int wpindex = weldpointCollection[index].WP;
            // The WD and WP lookups above run before the try, so a bad index throws to the caller
            // instead of showing the message box. If unit_mode matches none of the four modes,
            // these raw, unrounded values are used and MLArray1 stays all zeros.
            double WD_LWSpeed = WeldDevice[wdindex].WD_LWSpeed;
            float WP_Width = WeaveProgram[wpindex].WP_Width;
            float WP_Step = WeaveProgram[wpindex].WP_Step;
            
            double[] MLArray1 = new double[5];

            try
            {
                // The arc needs both neighbours, so index 0 and the last index take the else
                // branch: one straight Line to the point at the unconverted WD_LWSpeed. For
                // example, with 4 points, indexes 1 and 2 arc while 0 and 3 go straight.
                if (wsindex >= 0 && index < weldpointCollection.Count - 1 ) //No move to end
                {
                    
                    if (unit_mode == (int)UNIT_MODE.Metric)
                    {
                        WD_LWSpeed = Math.Round(WeldDevice[wdindex].WD_LWSpeed, 0);
                        WP_Width = WeaveProgram[wpindex].WP_Width;
                        WP_Step = WeaveProgram[wpindex].WP_Step;

                        MLArray1[0] = MLArray[0];
                        MLArray1[1] = MLArray[1];
                        MLArray1[2] = MLArray[2];
                        MLArray1[3] = MLArray[3];
                        MLArray1[4] = MLArray[4];
                    }
                    else if (unit_mode == (int)UNIT_MODE.Metric2)
                    {
                        // Metric2 divides the speed by 60 and multiplies by 10, so 600 becomes
                        // 100, while width, step and layer values pass through unchanged.
                        WD_LWSpeed = Math.Round(WeldDevice[wdindex].WD_LWSpeed / 60 * 10, 0);
                        WP_Width = WeaveProgram[wpindex].WP_Width;
                        WP_Step = WeaveProgram[wpindex].WP_Step;

                        MLArray1[0] = MLArray[0];
                        MLArray1[1] = MLArray[1];
                        MLArray1[2] = MLArray[2];
                        MLArray1[3] = MLArray[3];
                        MLArray1[4] = MLArray[4];
                    }
                    else if (unit_mode == (int)UNIT_MODE.Imperial)
                    {
                        // Mode 2 scales speed, weave sizes and layer offsets X and Z by 25.4 (inch
                        // to millimetre): speed 10 becomes 254 and width 0.1 becomes 2.5. Sizes are
                        // rounded to 0.1, speed to a whole number. The layer angles stay degrees.
                        WD_LWSpeed = Math.Round(WeldDevice[wdindex].WD_LWSpeed * 25.4, 0);
                        WP_Width = (float)Math.Round(WeaveProgram[wpindex].WP_Width * 25.4, 1);
                        WP_Step = (float)Math.Round(WeaveProgram[wpindex].WP_Step * 25.4, 1);

                        MLArray1[0] = MLArray[0] * 25.4;
                        MLArray1[1] = MLArray[1] * 25.4;
                        MLArray1[2] = MLArray[2];
                        MLArray1[3] = MLArray[3];
                        MLArray1[4] = MLArray[4];
                    }
                    else if (unit_mode == (int)UNIT_MODE.Imperial2)
                    {
                        // Imperial2 also divides by 60 after the inch scaling, so a speed of 60
                        // becomes 25.4, rounded to 25.
                        WD_LWSpeed = Math.Round(WeldDevice[wdindex].WD_LWSpeed * 25.4 / 60, 0);
                        WP_Width = (float)Math.Round(WeaveProgram[wpindex].WP_Width * 25.4, 1);
                        WP_Step = (float)Math.Round(WeaveProgram[wpindex].WP_Step * 25.4, 1);

                        MLArray1[0] = MLArray[0] * 25.4;
                        MLArray1[1] = MLArray[1] * 25.4;
                        MLArray1[2] = MLArray[2];
                        MLArray1[3] = MLArray[3];
                        MLArray1[4] = MLArray[4];
                    }

                    // This tests the stored width rather than the converted one. A zero width
                    // stays zero under every conversion, so the choice of branch is the same
                    // either way.
                    if (WeaveProgram[wpindex].WP_Width == 0)
                    {
                        WeavePathAPI wp = new WeavePathAPI();
                        double[] current_point = { 0, 0, 0, 0, 0, 0 };
                        double[] interpolated_point = { 0, 0, 0, 0, 0, 0 };
                        double[] target_point = { 0, 0, 0, 0, 0, 0 };

                        double[] previous_point_i = Array.ConvertAll(weldpointCollection[wsindex].Coord, Convert.ToDouble);
                        double[] target_point_i = Array.ConvertAll(weldpointCollection[index].Coord, Convert.ToDouble);
                        double[] next_point_i = Array.ConvertAll(weldpointCollection[index+1].Coord, Convert.ToDouble);

                        (current_point, interpolated_point, target_point) = wp.Offset_Point_Arc_new(previous_point_i, target_point_i, next_point_i, MLArray1);

                        // Circle gets the interpolated point first and the target point second,
                        // six values each, followed by the converted speed, 100, the device
                        // blending and the fixed 0,false.
                        list.Add("Circle(\"CDP\", " + interpolated_point[0] + "," +
                           interpolated_point[1] + "," + interpolated_point[2] + "," +
                           interpolated_point[3] + "," + interpolated_point[4] + "," +
                           interpolated_point[5] + "," +
                           target_point[0] + "," + target_point[1] + "," +
                           target_point[2] + "," + target_point[3] + "," +
                           target_point[4] + "," + target_point[5] + "," +
                           WD_LWSpeed + ", 100," + WeldDevice[wdindex].WD_Blending + ",0,false)");
                    }
                    else
                    {
                        WeavePathAPI wp = new WeavePathAPI();
                        double[] previous_point_i = Array.ConvertAll(weldpointCollection[wsindex].Coord, Convert.ToDouble);
                        double[] target_point_i = Array.ConvertAll(weldpointCollection[index].Coord, Convert.ToDouble);
                        double[] next_point_i = Array.ConvertAll(weldpointCollection[index + 1].Coord, Convert.ToDouble);

                        //generate the weave path
                        List<double[]> vertices = new List<double[]>();
                        // The zigzag generator receives the converted width, step and layer array,
                        // so its vertices follow the same unit_mode conversion as the speed.
                        vertices.AddRange(wp.MultiLayer_Zigzag_Circle_new(previous_point_i, target_point_i, next_point_i, WP_Width, WP_Step, MLArray1));

                        //Generate the liner path
                        float x_c, y_c, z_c, rx_c, ry_c, rz_c;
                        if (WeaveProgram[wpindex].WP_Width != 0)
                        {
                            // The speed is raised by 1/cos(atan(2·width/step)). For example, width
                            // 2.5 and step 5 give atan(1), 45 degrees, a factor of about 1.414, so
                            // a speed of 254 becomes 359.
                            WD_LWSpeed = Math.Round((1 / Math.Cos(Math.Atan(2 * WP_Width / WP_Step))) * WD_LWSpeed); 
                        }
                        
                        for (int i = 0; i < vertices.Count; i++)
                        {
                            // Coordinates and angles are rounded to two decimals before being
                            // written into the script text.
                            x_c = (float)Math.Round(vertices[i][0], 2);
                            y_c = (float)Math.Round(vertices[i][1], 2);
                            z_c = (float)Math.Round(vertices[i][2], 2);
                            rx_c = (float)Math.Round(vertices[i][3], 2);
                            ry_c = (float)Math.Round(vertices[i][4], 2);
                            rz_c = (float)Math.Round(vertices[i][5], 2);

                            list.Add("Line(\"CDP\", " + x_c + ", " + y_c + ", " + z_c + ", " + rx_c + ", " + ry_c + ", " + rz_c + ", " + WD_LWSpeed + ", 100, " + WeldDevice[wdindex].WD_Blending + ", false)");
                            // Even vertices get the left dwell and odd vertices the right dwell,
                            // with vertex 0 counting as even. Each wait is preceded by
                            // QueueTag(1,1). A dwell time of zero or less adds no lines.
                            if (i % 2 == 0)
                            {
                                if (WeaveProgram[wpindex].WP_WTimeL > 0)
                                {
                                    list.Add("QueueTag(1,1)");
                                    list.Add("WaitFor(" + 1000 * WeaveProgram[wpindex].WP_WTimeL + ")");
                                }
                            }
                            else
                            {
                                if (WeaveProgram[wpindex].WP_WTimeR > 0)
                                {
                                    list.Add("QueueTag(1,1)");
                                    list.Add("WaitFor(" + 1000 * WeaveProgram[wpindex].WP_WTimeR + ")");
                                }
                            }
                        }
                    }

                }
                else
                    list.Add("Line(\"CDP\", " + weldpointCollection[index].Coord[0].ToString() + ", " + weldpointCollection[index].Coord[1].ToString() + ", " + weldpointCollection[index].Coord[2].ToString()
                        + ", " + weldpointCollection[index].Coord[3].ToString() + ", " + weldpointCollection[index].Coord[4].ToString() + ", " + weldpointCollection[index].Coord[5].ToString() + ", " +
                        WeldDevice[wdindex].WD_LWSpeed.ToString() + ", 100, " + WeldDevice[wdindex].WD_Blending + ", false)");
            }
            catch (Exception ex)
            {
                // This reports any failure inside the try, and the lines built before the failure
                // are still returned.
                MessageBox.Show("WeldArc Script Error: \n" + ex.Message);
            }
            return list;
        }

        /// <summary>
        /// Builds one spline weave through weld points sindex to eindex inclusive, using the WD and
        /// WP of sindex for the whole run. It also writes the generated vertices to PointList.txt
        /// as it emits the moves.
        /// </summary>
        public List<string> WeldSplineScript(int sindex, int eindex, double[] MLArray)
        {
            List<string> list = new List<string>();

            //WD data
            int wdindex = weldpointCollection[sindex].WD;
            //WP data
            int wpindex = weldpointCollection[sindex].WP;
            List<double[]> points = new List<double[]>();

            double WD_LWSpeed = WeldDevice[wdindex].WD_LWSpeed;
            float WP_Width = WeaveProgram[wpindex].WP_Width;
            float WP_Step = WeaveProgram[wpindex].WP_Step;
            // eindex is inclusive, so sindex 2 and eindex 5 collect four points. This conversion
            // runs before the try, so a bad coordinate or index throws to the caller.
            for (int i = sindex; i <= eindex; i++)
            {
                points.Add(Array.ConvertAll(weldpointCollection[i].Coord, Convert.ToDouble));
            }
            try
            {
                if (unit_mode == (int)UNIT_MODE.Metric)
                {
                    WD_LWSpeed = Math.Round(WeldDevice[wdindex].WD_LWSpeed, 0);
                    WP_Width = WeaveProgram[wpindex].WP_Width;
                    WP_Step = WeaveProgram[wpindex].WP_Step;
                }
                else if (unit_mode == (int)UNIT_MODE.Metric2)
                {
                    WD_LWSpeed = Math.Round(WeldDevice[wdindex].WD_LWSpeed / 60 * 10, 0);
                    WP_Width = WeaveProgram[wpindex].WP_Width;
                    WP_Step = WeaveProgram[wpindex].WP_Step;
                }
                else if (unit_mode == (int)UNIT_MODE.Imperial)
                {
                    WD_LWSpeed = Math.Round(WeldDevice[wdindex].WD_LWSpeed * 25.4, 0);
                    WP_Width = (float)Math.Round(WeaveProgram[wpindex].WP_Width * 25.4, 1);
                    WP_Step = (float)Math.Round(WeaveProgram[wpindex].WP_Step * 25.4, 1);
                    // Layer offsets X and Z are inches here, as in WeldArcScript; the
                    // caller's array is not changed.
                    MLArray = new double[] { MLArray[0] * 25.4, MLArray[1] * 25.4, MLArray[2], MLArray[3], MLArray[4] };
                }
                else if (unit_mode == (int)UNIT_MODE.Imperial2)
                {
                    WD_LWSpeed = Math.Round(WeldDevice[wdindex].WD_LWSpeed * 25.4 / 60, 0);
                    WP_Width = (float)Math.Round(WeaveProgram[wpindex].WP_Width * 25.4, 1);
                    WP_Step = (float)Math.Round(WeaveProgram[wpindex].WP_Step * 25.4, 1);
                    MLArray = new double[] { MLArray[0] * 25.4, MLArray[1] * 25.4, MLArray[2], MLArray[3], MLArray[4] };
                }

                WeavePathAPI wp = new WeavePathAPI();
                List<double[]> vertices = new List<double[]>();

                // With zero width, a step under 3 is passed to the generator as 3: width 0 and
                // step 1 pass 3. The local WP_Step still holds 1, but nothing reads it later on
                // this path.
                if (WP_Width == 0 && WP_Step < 3)
                {
                    vertices.AddRange(wp.MultiLayer_Zigzag_Spline(points, WP_Width, 3, MLArray));
                }
                else
                {
                    vertices.AddRange(wp.MultiLayer_Zigzag_Spline(points, WP_Width, WP_Step, MLArray));
                }



                if (WeaveProgram[wpindex].WP_Width != 0)
                {
                    // This uses the same factor as WeldArcScript but with the converted width and
                    // step. For example, width 2 and step 4 give a factor of about 1.414, so a
                    // speed of 10 becomes 14.
                    WD_LWSpeed = Math.Round((1 / Math.Cos(Math.Atan(2 * WP_Width / WP_Step))) * WD_LWSpeed);
                }

                //writes each waypoint to a txt file, one line per point
                File.Create("PointList.txt").Close();//to create the file

                // The file is in the process's current directory and is recreated empty on every
                // call, so it holds only the latest spline.
                using (StreamWriter sw = new StreamWriter("PointList.txt"))
                {

                    //X,Y,Z,R,P,Y


                    float x_c, y_c, z_c, rx_c, ry_c, rz_c;
                    string teststring = "";
                    // The loop starts at 1, so vertex 0 is neither written to the file nor sent as
                    // a move.
                    for (int i = 1; i < vertices.Count; i++)
                    {
                        teststring = "";
                        // Each text line holds the six unrounded values separated by commas,
                        // formatted by the current culture because of string concatenation.
                        for (int j = 0; j < 5; j++)
                        {
                            teststring = teststring + vertices[i][j] + ",";
                        }
                        teststring += (vertices[i][5]).ToString();
                        sw.WriteLine(teststring);

                        x_c = (float)Math.Round(vertices[i][0], 2);
                        y_c = (float)Math.Round(vertices[i][1], 2);
                        z_c = (float)Math.Round(vertices[i][2], 2);
                        rx_c = (float)Math.Round(vertices[i][3], 2);
                        ry_c = (float)Math.Round(vertices[i][4], 2);
                        rz_c = (float)Math.Round(vertices[i][5], 2);

                        // A zero width sends Line with true as its last argument. A weave sends
                        // PLine with speed, 100 and 0, and no blending value.
                        if (WP_Width == 0)
                        {
                            list.Add("Line(\"CDP\", " + x_c + ", " + y_c + ", " + z_c + ", " + rx_c + ", " + ry_c + ", " + rz_c + ", " + WD_LWSpeed + ", 100, " + WeldDevice[wdindex].WD_Blending + ", true)");
                        }
                        else
                        {
                            list.Add("PLine(\"CDP\", " + x_c + ", " + y_c + ", " + z_c + ", " + rx_c + ", " + ry_c + ", " + rz_c + ", " + WD_LWSpeed + ", 100, 0)");
                        }


                        // Because i starts at 1, the first move is odd and gets the right dwell;
                        // after that, left and right alternate.
                        if (i % 2 == 0)
                        {
                            if (WeaveProgram[wpindex].WP_WTimeL > 0)
                            {
                                list.Add("QueueTag(1,1)");
                                list.Add("WaitFor(" + 1000 * WeaveProgram[wpindex].WP_WTimeL + ")");
                            }
                        }
                        else
                        {
                            if (WeaveProgram[wpindex].WP_WTimeR > 0)
                            {
                                list.Add("QueueTag(1,1)");
                                list.Add("WaitFor(" + 1000 * WeaveProgram[wpindex].WP_WTimeR + ")");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // This reports any failure inside the try, including file errors, and returns the
                // moves built so far.
                MessageBox.Show("WeldSpline Script Error: \n" + ex.Message);
            }
            return list;
        }

        /// <summary>
        /// Builds straight CPP moves at WD_MSpeed: first to the first point whose Function is 5,
        /// then through up to 20 points after it. wsindex only supplies the starting WD and WP,
        /// which are replaced once such a point is found. If no such point exists, the list is
        /// empty.
        /// </summary>
        public List<string> MoveMLTransScript(int wsindex) 
        {
            List<string> list = new List<string>();
            try
            {

                //Weld
                var firstweldpoint = weldpointCollection.Where(x => x.Function == 5).FirstOrDefault();

                //count of added transition points
                int wpcount = 0;
                //WD,WP data
                int wdindex = weldpointCollection[wsindex].WD;
                int wpindex = weldpointCollection[wsindex].WP;

                WeldPoints mpwp;


                if (firstweldpoint != null)
                {
                    //WD,WP data
                    wdindex = firstweldpoint.WD;
                    wpindex = firstweldpoint.WP;

                    // The move to the first weld point uses that point's own device for speed and
                    // blending.
                    list.Add("Line(\"CPP\", " + firstweldpoint.Coord[0].ToString() + ", " + firstweldpoint.Coord[1].ToString() + ", " + firstweldpoint.Coord[2].ToString() + ", "
                        + firstweldpoint.Coord[3].ToString() + ", " + firstweldpoint.Coord[4].ToString() + ", " + firstweldpoint.Coord[5].ToString() + ", " +
                        WeldDevice[wdindex].WD_MSpeed.ToString() + ", 100, " + WeldDevice[wdindex].WD_Blending.ToString() + ", false)");


                    // If the first weld point is the last entry, only this one move is made.
                    if (weldpointCollection.IndexOf(firstweldpoint) < weldpointCollection.Count - 1)
                    {
                        //start at first weldpoint
                        var tempwpindex = weldpointCollection.IndexOf(firstweldpoint) + 1;
                        mpwp = weldpointCollection[tempwpindex];
                        //repeat for up to 20 points or until the end of the collection
                        while (wpcount < 20)
                        {

                            // The loop stops at the end of the collection or after 20 moves. For
                            // example, a first weld point at index 3 in 30 points moves through
                            // indexes 4 to 23.
                            if (tempwpindex <= weldpointCollection.Count - 1)
                            {
                                mpwp = weldpointCollection[tempwpindex];
                                // wdindex is updated only after this line, so each move uses the
                                // speed and blending of the point before it, starting with the
                                // first weld point's device.
                                list.Add("Line(\"CPP\", " + mpwp.Coord[0].ToString() + ", " + mpwp.Coord[1].ToString() + ", " + mpwp.Coord[2].ToString() + ", "
                                    + mpwp.Coord[3].ToString() + ", " + mpwp.Coord[4].ToString() + ", " + mpwp.Coord[5].ToString() + ", " +
                                    WeldDevice[wdindex].WD_MSpeed.ToString() + ", 100, " + WeldDevice[wdindex].WD_Blending.ToString() + ", false)");
                                wpcount = wpcount + 1;
                                wdindex = mpwp.WD;
                                wpindex = mpwp.WP;

                                tempwpindex = tempwpindex + 1;
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // This reports any failure, such as a bad wsindex or WD index, in a message box,
                // and the moves added before it are still returned.
                MessageBox.Show("MultiLayer Script Error: \n" + ex.Message);
            }

            return list;
        }

        #endregion
    }
}
