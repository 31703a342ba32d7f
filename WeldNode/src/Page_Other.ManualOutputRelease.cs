/*
 * Manual output tests that send welding signals to a Modbus TCP device on port 502, some of them
 * also through TMNodeEditor's virtual IO and project variables. TestArc_Modbus keeps one
 * connection open and rewrites ten mapped values every 50 ms while UserControl1.bTestModbus stays
 * true. The three mouse-up handlers each clear that flag and wait 80 ms first. They then set
 * virtual outputs from an IO table, turn voltage and current formulas into project variables, and
 * make one Modbus pass on a fresh connection. All share one mapping rule: a slot whose Var_Name is
 * "-1" is skipped, and otherwise Var_Name indexes Main.ModbusSetting, whose type picks a scaled
 * register write or a coil write. Each method catches every error at its end, closes the client if
 * one was created, and shows the message.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Threading;
using TMcraft;
using System.Net.Sockets;

namespace WeldNode
{
    public partial class Page_Other : UserControl
    {
        /// <summary>
        /// Runs the arc test loop against UserControl1.regIP. Before the loop, coil 7206 is set
        /// from entry 16 of IO_ArcTrigger_On and then of IO_GasArcOn. Each pass writes slots 0 to 4
        /// of Variables_ArcTrigger, then slots 0 to 4 of Variables_ArcGas, and pauses 50 ms. The
        /// method returns only after the flag is cleared or an exception is thrown, so it holds
        /// whatever thread calls it for the whole test.
        /// </summary>
        private void TestArc_Modbus()
        {
            // Declared outside the try so the catch can disconnect it; it stays null if the
            // constructor throws, and the null-conditional call in the catch allows for that.
            EasyModbus.ModbusClient modbus = null;
            try
            {
                // Port 502 is the standard Modbus TCP port. Here the host comes from
                // UserControl1.regIP, while the mouse-up handlers below read it from
                // TB_Modbus.Text.
                modbus = new EasyModbus.ModbusClient(UserControl1.regIP, 502);
                modbus.Connect();
                // If Connect throws, the catch reports it. If Connect returns but Connected is
                // false, the else branch shows Connect Error and nothing is written.
                var result = modbus.Connected;
                Thread.Sleep(30);

                if (result)
                {
                    // IO_Value is a nullable flag: true writes the coil on, null writes it off,
                    // and false issues no write, so the device keeps whatever state the coil
                    // already had.
                    if (Main.IO_ArcTrigger_On[16].IO_Value == true) { modbus.WriteSingleCoil(7206, true); }
                    else if (Main.IO_ArcTrigger_On[16].IO_Value == null) { modbus.WriteSingleCoil(7206, false); }
                    // This writes the same coil 7206 as the line above, so when both entries are
                    // non-false the gas entry sets the final state. For example, trigger true and
                    // gas null leaves the coil off.
                    if (Main.IO_GasArcOn[16].IO_Value == true) { modbus.WriteSingleCoil(7206, true); }
                    else if (Main.IO_GasArcOn[16].IO_Value == null) { modbus.WriteSingleCoil(7206, false); }

                    // The flag is read fresh before every pass. Setting UserControl1.bTestModbus
                    // to false elsewhere, as the mouse-up handlers do, ends the loop once the
                    // current pass has finished its writes and its 50 ms pause.
                    while (UserControl1.bTestModbus)
                    {
                        // A Var_Name of "-1" marks an unmapped slot, which is skipped. Any other
                        // value must parse as a 16-bit integer that indexes Main.ModbusSetting.
                        if (Main.Variables_ArcTrigger[0].Var_Name != "-1")
                        {
                            // Convert.ToInt16 throws on text that is not a whole number or lies
                            // outside -32768..32767. A number past the end of ModbusSetting throws
                            // when it is used as an index. Either way the loop ends in the catch.
                            int index = Convert.ToInt16(Main.Variables_ArcTrigger[0].Var_Name);
                            // Type 0 writes a single holding register and type 1 writes a single
                            // coil; any other type value writes nothing for this slot.
                            if (Main.ModbusSetting[index].Modbus_Type == 0)
                            {
                                // Var_Data is parsed with the invariant culture, so it must use a
                                // decimal point. The register gets round(data * ScaleMul +
                                // ScaleAdd). For example, data "12.5" with ScaleMul 10 and
                                // ScaleAdd 0 gives 125, and data "3.27" with ScaleMul 100 gives
                                // 327.
                                modbus.WriteSingleRegister(Main.ModbusSetting[index].Modbus_Address, (ushort)Math.Round((Convert.ToSingle(Main.Variables_ArcTrigger[0].Var_Data, CultureInfo.InvariantCulture) * Main.ModbusSetting[index].Modbus_ScaleMul) + Main.ModbusSetting[index].Modbus_ScaleAdd));
                            }
                            else if (Main.ModbusSetting[index].Modbus_Type == 1)
                            {
                                // The coil is on when the data rounds to a non-zero number.
                                // Math.Round sends halves to the even neighbour, so "0.5" gives 0
                                // and writes off, "1.5" gives 2 and writes on, and "0.6" gives 1
                                // and writes on. A negative value such as "-1" also writes on.
                                modbus.WriteSingleCoil(Main.ModbusSetting[index].Modbus_Address, Convert.ToBoolean(Math.Round(Convert.ToSingle(Main.Variables_ArcTrigger[0].Var_Data, CultureInfo.InvariantCulture))));
                            }
                        }
                        // Slots 1 to 4 repeat the slot 0 rule, each reading its own entry of
                        // Variables_ArcTrigger.
                        if (Main.Variables_ArcTrigger[1].Var_Name != "-1")
                        {
                            int index = Convert.ToInt16(Main.Variables_ArcTrigger[1].Var_Name);
                            if (Main.ModbusSetting[index].Modbus_Type == 0)
                            {
                                modbus.WriteSingleRegister(Main.ModbusSetting[index].Modbus_Address, (ushort)Math.Round((Convert.ToSingle(Main.Variables_ArcTrigger[1].Var_Data, CultureInfo.InvariantCulture) * Main.ModbusSetting[index].Modbus_ScaleMul) + Main.ModbusSetting[index].Modbus_ScaleAdd));
                            }
                            else if (Main.ModbusSetting[index].Modbus_Type == 1)
                            {
                                modbus.WriteSingleCoil(Main.ModbusSetting[index].Modbus_Address, Convert.ToBoolean(Math.Round(Convert.ToSingle(Main.Variables_ArcTrigger[1].Var_Data, CultureInfo.InvariantCulture))));
                            }
                        }
                        if (Main.Variables_ArcTrigger[2].Var_Name != "-1")
                        {
                            int index = Convert.ToInt16(Main.Variables_ArcTrigger[2].Var_Name);
                            if (Main.ModbusSetting[index].Modbus_Type == 0)
                            {
                                modbus.WriteSingleRegister(Main.ModbusSetting[index].Modbus_Address, (ushort)Math.Round((Convert.ToSingle(Main.Variables_ArcTrigger[2].Var_Data, CultureInfo.InvariantCulture) * Main.ModbusSetting[index].Modbus_ScaleMul) + Main.ModbusSetting[index].Modbus_ScaleAdd));
                            }
                            else if (Main.ModbusSetting[index].Modbus_Type == 1)
                            {
                                modbus.WriteSingleCoil(Main.ModbusSetting[index].Modbus_Address, Convert.ToBoolean(Math.Round(Convert.ToSingle(Main.Variables_ArcTrigger[2].Var_Data, CultureInfo.InvariantCulture))));
                            }
                        }
                        if (Main.Variables_ArcTrigger[3].Var_Name != "-1")
                        {
                            int index = Convert.ToInt16(Main.Variables_ArcTrigger[3].Var_Name);
                            if (Main.ModbusSetting[index].Modbus_Type == 0)
                            {
                                modbus.WriteSingleRegister(Main.ModbusSetting[index].Modbus_Address, (ushort)Math.Round((Convert.ToSingle(Main.Variables_ArcTrigger[3].Var_Data, CultureInfo.InvariantCulture) * Main.ModbusSetting[index].Modbus_ScaleMul) + Main.ModbusSetting[index].Modbus_ScaleAdd));
                            }
                            else if (Main.ModbusSetting[index].Modbus_Type == 1)
                            {
                                modbus.WriteSingleCoil(Main.ModbusSetting[index].Modbus_Address, Convert.ToBoolean(Math.Round(Convert.ToSingle(Main.Variables_ArcTrigger[3].Var_Data, CultureInfo.InvariantCulture))));
                            }
                        }
                        if (Main.Variables_ArcTrigger[4].Var_Name != "-1")
                        {
                            int index = Convert.ToInt16(Main.Variables_ArcTrigger[4].Var_Name);
                            if (Main.ModbusSetting[index].Modbus_Type == 0)
                            {
                                modbus.WriteSingleRegister(Main.ModbusSetting[index].Modbus_Address, (ushort)Math.Round((Convert.ToSingle(Main.Variables_ArcTrigger[4].Var_Data, CultureInfo.InvariantCulture) * Main.ModbusSetting[index].Modbus_ScaleMul) + Main.ModbusSetting[index].Modbus_ScaleAdd));
                            }
                            else if (Main.ModbusSetting[index].Modbus_Type == 1)
                            {
                                modbus.WriteSingleCoil(Main.ModbusSetting[index].Modbus_Address, Convert.ToBoolean(Math.Round(Convert.ToSingle(Main.Variables_ArcTrigger[4].Var_Data, CultureInfo.InvariantCulture))));
                            }
                        }
                        // The five gas slots use the same mapping and are written after all
                        // trigger slots of the same pass. So when a trigger slot and a gas slot
                        // name the same ModbusSetting entry, each pass ends with the gas value on
                        // the device.
                        if (Main.Variables_ArcGas[0].Var_Name != "-1")
                        {
                            int index = Convert.ToInt16(Main.Variables_ArcGas[0].Var_Name);
                            if (Main.ModbusSetting[index].Modbus_Type == 0)
                            {
                                modbus.WriteSingleRegister(Main.ModbusSetting[index].Modbus_Address, (ushort)Math.Round((Convert.ToSingle(Main.Variables_ArcGas[0].Var_Data, CultureInfo.InvariantCulture) * Main.ModbusSetting[index].Modbus_ScaleMul) + Main.ModbusSetting[index].Modbus_ScaleAdd));
                            }
                            else if (Main.ModbusSetting[index].Modbus_Type == 1)
                            {
                                modbus.WriteSingleCoil(Main.ModbusSetting[index].Modbus_Address, Convert.ToBoolean(Math.Round(Convert.ToSingle(Main.Variables_ArcGas[0].Var_Data, CultureInfo.InvariantCulture))));
                            }
                        }
                        if (Main.Variables_ArcGas[1].Var_Name != "-1")
                        {
                            int index = Convert.ToInt16(Main.Variables_ArcGas[1].Var_Name);
                            if (Main.ModbusSetting[index].Modbus_Type == 0)
                            {
                                modbus.WriteSingleRegister(Main.ModbusSetting[index].Modbus_Address, (ushort)Math.Round((Convert.ToSingle(Main.Variables_ArcGas[1].Var_Data, CultureInfo.InvariantCulture) * Main.ModbusSetting[index].Modbus_ScaleMul) + Main.ModbusSetting[index].Modbus_ScaleAdd));
                            }
                            else if (Main.ModbusSetting[index].Modbus_Type == 1)
                            {
                                modbus.WriteSingleCoil(Main.ModbusSetting[index].Modbus_Address, Convert.ToBoolean(Math.Round(Convert.ToSingle(Main.Variables_ArcGas[1].Var_Data, CultureInfo.InvariantCulture))));
                            }
                        }
                        if (Main.Variables_ArcGas[2].Var_Name != "-1")
                        {
                            int index = Convert.ToInt16(Main.Variables_ArcGas[2].Var_Name);
                            if (Main.ModbusSetting[index].Modbus_Type == 0)
                            {
                                modbus.WriteSingleRegister(Main.ModbusSetting[index].Modbus_Address, (ushort)Math.Round((Convert.ToSingle(Main.Variables_ArcGas[2].Var_Data, CultureInfo.InvariantCulture) * Main.ModbusSetting[index].Modbus_ScaleMul) + Main.ModbusSetting[index].Modbus_ScaleAdd));
                            }
                            else if (Main.ModbusSetting[index].Modbus_Type == 1)
                            {
                                modbus.WriteSingleCoil(Main.ModbusSetting[index].Modbus_Address, Convert.ToBoolean(Math.Round(Convert.ToSingle(Main.Variables_ArcGas[2].Var_Data, CultureInfo.InvariantCulture))));
                            }
                        }
                        if (Main.Variables_ArcGas[3].Var_Name != "-1")
                        {
                            int index = Convert.ToInt16(Main.Variables_ArcGas[3].Var_Name);
                            if (Main.ModbusSetting[index].Modbus_Type == 0)
                            {
                                modbus.WriteSingleRegister(Main.ModbusSetting[index].Modbus_Address, (ushort)Math.Round((Convert.ToSingle(Main.Variables_ArcGas[3].Var_Data, CultureInfo.InvariantCulture) * Main.ModbusSetting[index].Modbus_ScaleMul) + Main.ModbusSetting[index].Modbus_ScaleAdd));
                            }
                            else if (Main.ModbusSetting[index].Modbus_Type == 1)
                            {
                                modbus.WriteSingleCoil(Main.ModbusSetting[index].Modbus_Address, Convert.ToBoolean(Math.Round(Convert.ToSingle(Main.Variables_ArcGas[3].Var_Data, CultureInfo.InvariantCulture))));
                            }
                        }
                        if (Main.Variables_ArcGas[4].Var_Name != "-1")
                        {
                            int index = Convert.ToInt16(Main.Variables_ArcGas[4].Var_Name);
                            if (Main.ModbusSetting[index].Modbus_Type == 0)
                            {
                                modbus.WriteSingleRegister(Main.ModbusSetting[index].Modbus_Address, (ushort)Math.Round((Convert.ToSingle(Main.Variables_ArcGas[4].Var_Data, CultureInfo.InvariantCulture) * Main.ModbusSetting[index].Modbus_ScaleMul) + Main.ModbusSetting[index].Modbus_ScaleAdd));
                            }
                            else if (Main.ModbusSetting[index].Modbus_Type == 1)
                            {
                                modbus.WriteSingleCoil(Main.ModbusSetting[index].Modbus_Address, Convert.ToBoolean(Math.Round(Convert.ToSingle(Main.Variables_ArcGas[4].Var_Data, CultureInfo.InvariantCulture))));
                            }
                        }

                        // The 50 ms pause sets the pass rate. Each pass sends at most ten writes
                        // before it, one per mapped slot.
                        Thread.Sleep(50);
                    }
                    // Reached only when the flag has been cleared and every write succeeded; the
                    // catch covers the other way out.
                    modbus.Disconnect();
                }
                else
                {
                    // Shown when the client reports no connection. No write is attempted, and the
                    // flag is left as it is.
                    MessageBox.Show("Connect Error!");
                }
            }
            catch (Exception ex)
            {
                // Parse, index and Modbus errors all end here. The loop then stops even if the
                // flag is still set, and the connection is closed.
                modbus?.Disconnect();
                MessageBox.Show("Test Arc Alive Error: \n" + ex.Message);
            }
        }

        /// <summary>
        /// Runs one wire-forward test pass. It sets virtual outputs 0 to 15 from IO_WireForward_D
        /// and evaluates the voltage and current formulas held in Main.Variables entries 20 and 21.
        /// It publishes the results as project variables, then writes slots 5 to 9 of
        /// Variables_WireForward to the host in TB_Modbus. The IO and formula steps run only when
        /// TMNodeEditor is set; the Modbus steps run either way.
        /// </summary>
        private void TestWireForward_MouseUp(object sender, EventArgs e)
        {
            // Clearing the flag makes a running TestArc_Modbus loop stop at its next check of the
            // flag.
            UserControl1.bTestModbus = false;
            // The 80 ms wait is longer than that loop's 50 ms pause, which gives it time to reach
            // the check. The wait runs on the thread that raised the mouse-up event.
            System.Threading.Thread.Sleep(80);

            // As in TestArc_Modbus, the client is kept outside the try so the catch can close it.
            // It is still null when the failure comes before it is created, for example in the IO
            // or formula steps.
            EasyModbus.ModbusClient modbus = null;
            try
            {
                //模擬IO發送
                if (TMNodeEditor != null)
                {
                    // Only indices 0 to 15 go to virtual digital outputs with the same index. The
                    // true/null/false rule from the arc coils applies, so a false entry leaves
                    // that output unchanged.
                    for (int i = 0; i < 16; i++)
                    {
                        if (Main.IO_WireForward_D[i].IO_Value == true) { TMNodeEditor.IOProvider.WriteDigitOutput(IO_TYPE.VIRTUAL, 0, i, true); }
                        else if (Main.IO_WireForward_D[i].IO_Value == null) { TMNodeEditor.IOProvider.WriteDigitOutput(IO_TYPE.VIRTUAL, 0, i, false); }
                    }

                    // Calculate the strVariable
                    string Voltage_formula = Main.Variables[20].Var_Data.Replace("var_Weld_VoltageTarget1", UserControl1.fWeld_VoltageTarget1.ToString(CultureInfo.InvariantCulture));
                    // DataTable.Compute evaluates the text as a data-column expression. For
                    // example, Var_Data "var_Weld_VoltageTarget1 * 0.5 + 2" with a target of 20
                    // becomes "20 * 0.5 + 2", which computes to 12. If Compute throws, the catch
                    // runs before any Modbus step.
                    string Voltage_result_string = new System.Data.DataTable().Compute(Voltage_formula, null).ToString();
                    // The target goes into the formula with a decimal point, as Compute reads it;
                    // the result goes from text back to float in the current culture it was
                    // written in.
                    UserControl1.fWeld_VoltageOutput1 = float.Parse(Voltage_result_string);

                    // The current formula is built the same way from entry 21, but only
                    // var_Weld_CurrentTarget1 is substituted; the voltage placeholder is not
                    // replaced in this text.
                    string Current_formula = Main.Variables[21].Var_Data.Replace("var_Weld_CurrentTarget1", UserControl1.fWeld_CurrentTarget1.ToString(CultureInfo.InvariantCulture));
                    string Current_result_string = new System.Data.DataTable().Compute(Current_formula, null).ToString();
                    // Parsed like the voltage result, in the current culture.
                    UserControl1.fWeld_CurrentOutput1 = float.Parse(Current_result_string);

                    // Each array holds a project variable name and then its value. Values are
                    // written with the invariant culture, so 12.5 goes out as "12.5" whatever the
                    // system culture is.
                    List<string[]> strVar_AI = new List<string[]>();
                    string[] Input1 = new string[2] { "var_Weld_VoltageOutput1", UserControl1.fWeld_VoltageOutput1.ToString(CultureInfo.InvariantCulture) };
                    string[] Input2 = new string[2] { "var_Weld_CurrentOutput1", UserControl1.fWeld_CurrentOutput1.ToString(CultureInfo.InvariantCulture) };
                    strVar_AI.Add(Input1);
                    strVar_AI.Add(Input2);
                    // Both results are sent in one call. The same two floats also stay in the
                    // UserControl1 fields, and each test overwrites the values left by the one
                    // before.
                    TMNodeEditor.VariableProvider.ChangeProjectVariableValue(strVar_AI);

                    if (Main.IO_WireForward_D[16].IO_Value == true) { }
                    else if (Main.IO_WireForward_D[16].IO_Value == null) { }
                }

                // A new client is made on each press, using the address typed in TB_Modbus rather
                // than UserControl1.regIP.
                modbus = new EasyModbus.ModbusClient(TB_Modbus.Text, 502);
                modbus.Connect();
                var result = modbus.Connected;
                Thread.Sleep(30);

                if (result)
                {
                    // Slots 5 to 9 of Variables_WireForward are sent once, under the same "-1",
                    // index and type rules as the arc loop; slots below 5 are not read here.
                    if (Main.Variables_WireForward[5].Var_Name != "-1")
                    {
                        int index = Convert.ToInt16(Main.Variables_WireForward[5].Var_Name);
                        if (Main.ModbusSetting[index].Modbus_Type == 0)
                        {
                            // Same scaling as the arc loop: data "4" with ScaleMul 25 and ScaleAdd
                            // 100 puts 4 * 25 + 100 = 200 in the register.
                            modbus.WriteSingleRegister(Main.ModbusSetting[index].Modbus_Address, (ushort)Math.Round((Convert.ToSingle(Main.Variables_WireForward[5].Var_Data, CultureInfo.InvariantCulture) * Main.ModbusSetting[index].Modbus_ScaleMul) + Main.ModbusSetting[index].Modbus_ScaleAdd));
                        }
                        else if (Main.ModbusSetting[index].Modbus_Type == 1)
                        {
                            // The coil state follows the rounded data, as in the arc loop: "0.4"
                            // writes off and "1" writes on.
                            modbus.WriteSingleCoil(Main.ModbusSetting[index].Modbus_Address, Convert.ToBoolean(Math.Round(Convert.ToSingle(Main.Variables_WireForward[5].Var_Data, CultureInfo.InvariantCulture))));
                        }
                    }
                    // The remaining slots run in order. An exception in one slot skips every later
                    // slot, because control leaves the sequence for the catch.
                    if (Main.Variables_WireForward[6].Var_Name != "-1")
                    {
                        int index = Convert.ToInt16(Main.Variables_WireForward[6].Var_Name);
                        if (Main.ModbusSetting[index].Modbus_Type == 0)
                        {
                            modbus.WriteSingleRegister(Main.ModbusSetting[index].Modbus_Address, (ushort)Math.Round((Convert.ToSingle(Main.Variables_WireForward[6].Var_Data, CultureInfo.InvariantCulture) * Main.ModbusSetting[index].Modbus_ScaleMul) + Main.ModbusSetting[index].Modbus_ScaleAdd));
                        }
                        else if (Main.ModbusSetting[index].Modbus_Type == 1)
                        {
                            modbus.WriteSingleCoil(Main.ModbusSetting[index].Modbus_Address, Convert.ToBoolean(Math.Round(Convert.ToSingle(Main.Variables_WireForward[6].Var_Data, CultureInfo.InvariantCulture))));
                        }
                    }
                    if (Main.Variables_WireForward[7].Var_Name != "-1")
                    {
                        int index = Convert.ToInt16(Main.Variables_WireForward[7].Var_Name);
                        if (Main.ModbusSetting[index].Modbus_Type == 0)
                        {
                            modbus.WriteSingleRegister(Main.ModbusSetting[index].Modbus_Address, (ushort)Math.Round((Convert.ToSingle(Main.Variables_WireForward[7].Var_Data, CultureInfo.InvariantCulture) * Main.ModbusSetting[index].Modbus_ScaleMul) + Main.ModbusSetting[index].Modbus_ScaleAdd));
                        }
                        else if (Main.ModbusSetting[index].Modbus_Type == 1)
                        {
                            modbus.WriteSingleCoil(Main.ModbusSetting[index].Modbus_Address, Convert.ToBoolean(Math.Round(Convert.ToSingle(Main.Variables_WireForward[7].Var_Data, CultureInfo.InvariantCulture))));
                        }
                    }
                    if (Main.Variables_WireForward[8].Var_Name != "-1")
                    {
                        int index = Convert.ToInt16(Main.Variables_WireForward[8].Var_Name);
                        if (Main.ModbusSetting[index].Modbus_Type == 0)
                        {
                            modbus.WriteSingleRegister(Main.ModbusSetting[index].Modbus_Address, (ushort)Math.Round((Convert.ToSingle(Main.Variables_WireForward[8].Var_Data, CultureInfo.InvariantCulture) * Main.ModbusSetting[index].Modbus_ScaleMul) + Main.ModbusSetting[index].Modbus_ScaleAdd));
                        }
                        else if (Main.ModbusSetting[index].Modbus_Type == 1)
                        {
                            modbus.WriteSingleCoil(Main.ModbusSetting[index].Modbus_Address, Convert.ToBoolean(Math.Round(Convert.ToSingle(Main.Variables_WireForward[8].Var_Data, CultureInfo.InvariantCulture))));
                        }
                    }
                    if (Main.Variables_WireForward[9].Var_Name != "-1")
                    {
                        int index = Convert.ToInt16(Main.Variables_WireForward[9].Var_Name);
                        if (Main.ModbusSetting[index].Modbus_Type == 0)
                        {
                            modbus.WriteSingleRegister(Main.ModbusSetting[index].Modbus_Address, (ushort)Math.Round((Convert.ToSingle(Main.Variables_WireForward[9].Var_Data, CultureInfo.InvariantCulture) * Main.ModbusSetting[index].Modbus_ScaleMul) + Main.ModbusSetting[index].Modbus_ScaleAdd));
                        }
                        else if (Main.ModbusSetting[index].Modbus_Type == 1)
                        {
                            modbus.WriteSingleCoil(Main.ModbusSetting[index].Modbus_Address, Convert.ToBoolean(Math.Round(Convert.ToSingle(Main.Variables_WireForward[9].Var_Data, CultureInfo.InvariantCulture))));
                        }
                    }

                    // The client disconnects here when every write succeeds. An exception jumps
                    // to the catch, which disconnects it.
                    modbus.Disconnect();
                }
                else
                {
                    // By this point the virtual outputs and project variables above have already
                    // been written; only the Modbus writes are skipped, and nothing is undone.
                    MessageBox.Show("Connect Error!");
                }
            }
            catch (Exception ex)
            {
                // This reports errors from the IO, formula, parse and Modbus steps alike, after
                // closing a connection that is open.
                modbus?.Disconnect();
                MessageBox.Show("Test WireForward Error: \n" + ex.Message);
            }
        }

        /// <summary>
        /// Same sequence as TestWireForward_MouseUp, driven by the wire-backward tables. Virtual
        /// outputs 0 to 15 come from IO_WireBackward_D, the formulas from Main.Variables entries 24
        /// and 25, and the Modbus writes from slots 5 to 9 of Variables_WireBackward. Entry 16 of
        /// the IO table is not read here.
        /// </summary>
        private void TestWireBackward_MouseUp(object sender, EventArgs e)
        {
            // Stops a running TestArc_Modbus loop before this one-shot test, as the forward
            // handler does.
            UserControl1.bTestModbus = false;
            System.Threading.Thread.Sleep(80);

            EasyModbus.ModbusClient modbus = null;
            try
            {
                //模擬IO發送
                if (TMNodeEditor != null)
                {
                    for (int i = 0; i < 16; i++)
                    {
                        // true switches the output on, null switches it off, and false sends
                        // nothing for that index.
                        if (Main.IO_WireBackward_D[i].IO_Value == true) { TMNodeEditor.IOProvider.WriteDigitOutput(IO_TYPE.VIRTUAL, 0, i, true); }
                        else if (Main.IO_WireBackward_D[i].IO_Value == null) { TMNodeEditor.IOProvider.WriteDigitOutput(IO_TYPE.VIRTUAL, 0, i, false); }
                    }

                    // Calculate the strVariable
                    string Voltage_formula = Main.Variables[24].Var_Data.Replace("var_Weld_VoltageTarget1", UserControl1.fWeld_VoltageTarget1.ToString(CultureInfo.InvariantCulture));
                    // The target replaces the placeholder in the entry 24 formula with a decimal
                    // point, so a target of 18.5 goes in as "18.5" before Compute evaluates the
                    // text.
                    string Voltage_result_string = new System.Data.DataTable().Compute(Voltage_formula, null).ToString();
                    // Read back with float.Parse in the current culture, like the forward handler.
                    UserControl1.fWeld_VoltageOutput1 = float.Parse(Voltage_result_string);

                    string Current_formula = Main.Variables[25].Var_Data.Replace("var_Weld_CurrentTarget1", UserControl1.fWeld_CurrentTarget1.ToString(CultureInfo.InvariantCulture));
                    string Current_result_string = new System.Data.DataTable().Compute(Current_formula, null).ToString();
                    UserControl1.fWeld_CurrentOutput1 = float.Parse(Current_result_string);

                    List<string[]> strVar_AI = new List<string[]>();
                    string[] Input1 = new string[2] { "var_Weld_VoltageOutput1", UserControl1.fWeld_VoltageOutput1.ToString(CultureInfo.InvariantCulture) };
                    string[] Input2 = new string[2] { "var_Weld_CurrentOutput1", UserControl1.fWeld_CurrentOutput1.ToString(CultureInfo.InvariantCulture) };
                    strVar_AI.Add(Input1);
                    strVar_AI.Add(Input2);
                    // Writes the same two project variables as the forward and gas handlers, so
                    // whichever test ran last sets them.
                    TMNodeEditor.VariableProvider.ChangeProjectVariableValue(strVar_AI);
                }

                // A fresh client is made on each press; it is separate from the client used by the
                // arc loop.
                modbus = new EasyModbus.ModbusClient(TB_Modbus.Text, 502);
                modbus.Connect();
                var result = modbus.Connected;
                Thread.Sleep(30);

                // When the state is false, Connect Error is shown below after the IO and variables
                // have already been written.
                if (result)
                {
                    // Each of slots 5 to 9 is either skipped on "-1" or mapped through
                    // ModbusSetting by its type, as in the other handlers.
                    if (Main.Variables_WireBackward[5].Var_Name != "-1")
                    {
                        int index = Convert.ToInt16(Main.Variables_WireBackward[5].Var_Name);
                        if (Main.ModbusSetting[index].Modbus_Type == 0)
                        {
                            // The register gets round(data * ScaleMul + ScaleAdd). For example,
                            // data "2.25" with ScaleMul 2 and ScaleAdd 0 gives 4.5, which rounds
                            // to the even value 4.
                            modbus.WriteSingleRegister(Main.ModbusSetting[index].Modbus_Address, (ushort)Math.Round((Convert.ToSingle(Main.Variables_WireBackward[5].Var_Data, CultureInfo.InvariantCulture) * Main.ModbusSetting[index].Modbus_ScaleMul) + Main.ModbusSetting[index].Modbus_ScaleAdd));
                        }
                        else if (Main.ModbusSetting[index].Modbus_Type == 1)
                        {
                            // A value that is non-zero after rounding writes the coil on: "2"
                            // writes on and "0" writes off.
                            modbus.WriteSingleCoil(Main.ModbusSetting[index].Modbus_Address, Convert.ToBoolean(Math.Round(Convert.ToSingle(Main.Variables_WireBackward[5].Var_Data, CultureInfo.InvariantCulture))));
                        }
                    }
                    if (Main.Variables_WireBackward[6].Var_Name != "-1")
                    {
                        int index = Convert.ToInt16(Main.Variables_WireBackward[6].Var_Name);
                        if (Main.ModbusSetting[index].Modbus_Type == 0)
                        {
                            modbus.WriteSingleRegister(Main.ModbusSetting[index].Modbus_Address, (ushort)Math.Round((Convert.ToSingle(Main.Variables_WireBackward[6].Var_Data, CultureInfo.InvariantCulture) * Main.ModbusSetting[index].Modbus_ScaleMul) + Main.ModbusSetting[index].Modbus_ScaleAdd));
                        }
                        else if (Main.ModbusSetting[index].Modbus_Type == 1)
                        {
                            modbus.WriteSingleCoil(Main.ModbusSetting[index].Modbus_Address, Convert.ToBoolean(Math.Round(Convert.ToSingle(Main.Variables_WireBackward[6].Var_Data, CultureInfo.InvariantCulture))));
                        }
                    }
                    if (Main.Variables_WireBackward[7].Var_Name != "-1")
                    {
                        int index = Convert.ToInt16(Main.Variables_WireBackward[7].Var_Name);
                        if (Main.ModbusSetting[index].Modbus_Type == 0)
                        {
                            modbus.WriteSingleRegister(Main.ModbusSetting[index].Modbus_Address, (ushort)Math.Round((Convert.ToSingle(Main.Variables_WireBackward[7].Var_Data, CultureInfo.InvariantCulture) * Main.ModbusSetting[index].Modbus_ScaleMul) + Main.ModbusSetting[index].Modbus_ScaleAdd));
                        }
                        else if (Main.ModbusSetting[index].Modbus_Type == 1)
                        {
                            modbus.WriteSingleCoil(Main.ModbusSetting[index].Modbus_Address, Convert.ToBoolean(Math.Round(Convert.ToSingle(Main.Variables_WireBackward[7].Var_Data, CultureInfo.InvariantCulture))));
                        }
                    }
                    if (Main.Variables_WireBackward[8].Var_Name != "-1")
                    {
                        int index = Convert.ToInt16(Main.Variables_WireBackward[8].Var_Name);
                        if (Main.ModbusSetting[index].Modbus_Type == 0)
                        {
                            modbus.WriteSingleRegister(Main.ModbusSetting[index].Modbus_Address, (ushort)Math.Round((Convert.ToSingle(Main.Variables_WireBackward[8].Var_Data, CultureInfo.InvariantCulture) * Main.ModbusSetting[index].Modbus_ScaleMul) + Main.ModbusSetting[index].Modbus_ScaleAdd));
                        }
                        else if (Main.ModbusSetting[index].Modbus_Type == 1)
                        {
                            modbus.WriteSingleCoil(Main.ModbusSetting[index].Modbus_Address, Convert.ToBoolean(Math.Round(Convert.ToSingle(Main.Variables_WireBackward[8].Var_Data, CultureInfo.InvariantCulture))));
                        }
                    }
                    // Last slot; an exception in any earlier slot means this one is never written.
                    if (Main.Variables_WireBackward[9].Var_Name != "-1")
                    {
                        int index = Convert.ToInt16(Main.Variables_WireBackward[9].Var_Name);
                        if (Main.ModbusSetting[index].Modbus_Type == 0)
                        {
                            modbus.WriteSingleRegister(Main.ModbusSetting[index].Modbus_Address, (ushort)Math.Round((Convert.ToSingle(Main.Variables_WireBackward[9].Var_Data, CultureInfo.InvariantCulture) * Main.ModbusSetting[index].Modbus_ScaleMul) + Main.ModbusSetting[index].Modbus_ScaleAdd));
                        }
                        else if (Main.ModbusSetting[index].Modbus_Type == 1)
                        {
                            modbus.WriteSingleCoil(Main.ModbusSetting[index].Modbus_Address, Convert.ToBoolean(Math.Round(Convert.ToSingle(Main.Variables_WireBackward[9].Var_Data, CultureInfo.InvariantCulture))));
                        }
                    }

                    // Reached when all writes succeed; after an exception the catch disconnects.
                    modbus.Disconnect();
                }
                else
                {
                    // Shown when no connection is reported; the virtual IO and project variables
                    // set above stay as written.
                    MessageBox.Show("Connect Error!");
                }
            }
            catch (Exception ex)
            {
                modbus?.Disconnect();
                // Errors from the IO, formula, parse and Modbus steps all arrive here. The client
                // is closed first when it was created.
                MessageBox.Show("Test WireBackward Error: \n" + ex.Message);
            }
        }

        /// <summary>
        /// Gas test, with the same sequence again. Virtual outputs 0 to 15 come from IO_Gas_D, the
        /// formulas from Main.Variables entries 28 and 29, and the Modbus writes from slots 5 to 9
        /// of Variables_Gas, sent to the host in TB_Modbus.
        /// </summary>
        private void TestGas_MouseUp(object sender, EventArgs e)
        {
            // Ends any running arc test loop first, then waits 80 ms on the calling thread before
            // starting.
            UserControl1.bTestModbus = false;
            System.Threading.Thread.Sleep(80);

            EasyModbus.ModbusClient modbus = null;
            try
            {
                //模擬IO發送
                if (TMNodeEditor != null)
                {
                    for (int i = 0; i < 16; i++)
                    {
                        if (Main.IO_Gas_D[i].IO_Value == true) { TMNodeEditor.IOProvider.WriteDigitOutput(IO_TYPE.VIRTUAL, 0, i, true); }
                        else if (Main.IO_Gas_D[i].IO_Value == null) { TMNodeEditor.IOProvider.WriteDigitOutput(IO_TYPE.VIRTUAL, 0, i, false); }
                    }

                    // Calculate the strVariable
                    string Voltage_formula = Main.Variables[28].Var_Data.Replace("var_Weld_VoltageTarget1", UserControl1.fWeld_VoltageTarget1.ToString(CultureInfo.InvariantCulture));
                    // Entry 28 holds the formula for this test. As in the other handlers, only the
                    // var_Weld_VoltageTarget1 placeholder is substituted before Compute.
                    string Voltage_result_string = new System.Data.DataTable().Compute(Voltage_formula, null).ToString();
                    UserControl1.fWeld_VoltageOutput1 = float.Parse(Voltage_result_string);

                    // Entry 29 gets var_Weld_CurrentTarget1 substituted the same way. A target of
                    // 150 turns "var_Weld_CurrentTarget1 + 10" into "150 + 10", which gives 160.
                    string Current_formula = Main.Variables[29].Var_Data.Replace("var_Weld_CurrentTarget1", UserControl1.fWeld_CurrentTarget1.ToString(CultureInfo.InvariantCulture));
                    string Current_result_string = new System.Data.DataTable().Compute(Current_formula, null).ToString();
                    UserControl1.fWeld_CurrentOutput1 = float.Parse(Current_result_string);

                    List<string[]> strVar_AI = new List<string[]>();
                    string[] Input1 = new string[2] { "var_Weld_VoltageOutput1", UserControl1.fWeld_VoltageOutput1.ToString(CultureInfo.InvariantCulture) };
                    string[] Input2 = new string[2] { "var_Weld_CurrentOutput1", UserControl1.fWeld_CurrentOutput1.ToString(CultureInfo.InvariantCulture) };
                    strVar_AI.Add(Input1);
                    strVar_AI.Add(Input2);
                    // If this call throws, the catch reports it and no Modbus connection is
                    // opened, because the client is created after it.
                    TMNodeEditor.VariableProvider.ChangeProjectVariableValue(strVar_AI);
                }

                // Connects to the address in TB_Modbus on port 502; the connection is opened for
                // this one pass only.
                modbus = new EasyModbus.ModbusClient(TB_Modbus.Text, 502);
                modbus.Connect();
                var result = modbus.Connected;
                Thread.Sleep(30);

                if (result)
                {
                    // Slots 5 to 9 of Variables_Gas go out in order, under the same skip, index
                    // and type rules.
                    if (Main.Variables_Gas[5].Var_Name != "-1")
                    {
                        int index = Convert.ToInt16(Main.Variables_Gas[5].Var_Name);
                        if (Main.ModbusSetting[index].Modbus_Type == 0)
                        {
                            // Register write example: data "0.8", ScaleMul 50 and ScaleAdd 10 give
                            // 0.8 * 50 + 10 = 50.
                            modbus.WriteSingleRegister(Main.ModbusSetting[index].Modbus_Address, (ushort)Math.Round((Convert.ToSingle(Main.Variables_Gas[5].Var_Data, CultureInfo.InvariantCulture) * Main.ModbusSetting[index].Modbus_ScaleMul) + Main.ModbusSetting[index].Modbus_ScaleAdd));
                        }
                        else if (Main.ModbusSetting[index].Modbus_Type == 1)
                        {
                            // Coil write from the rounded data: "0.5" rounds to 0 and writes off.
                            modbus.WriteSingleCoil(Main.ModbusSetting[index].Modbus_Address, Convert.ToBoolean(Math.Round(Convert.ToSingle(Main.Variables_Gas[5].Var_Data, CultureInfo.InvariantCulture))));
                        }
                    }
                    if (Main.Variables_Gas[6].Var_Name != "-1")
                    {
                        int index = Convert.ToInt16(Main.Variables_Gas[6].Var_Name);
                        if (Main.ModbusSetting[index].Modbus_Type == 0)
                        {
                            modbus.WriteSingleRegister(Main.ModbusSetting[index].Modbus_Address, (ushort)Math.Round((Convert.ToSingle(Main.Variables_Gas[6].Var_Data, CultureInfo.InvariantCulture) * Main.ModbusSetting[index].Modbus_ScaleMul) + Main.ModbusSetting[index].Modbus_ScaleAdd));
                        }
                        else if (Main.ModbusSetting[index].Modbus_Type == 1)
                        {
                            modbus.WriteSingleCoil(Main.ModbusSetting[index].Modbus_Address, Convert.ToBoolean(Math.Round(Convert.ToSingle(Main.Variables_Gas[6].Var_Data, CultureInfo.InvariantCulture))));
                        }
                    }
                    if (Main.Variables_Gas[7].Var_Name != "-1")
                    {
                        int index = Convert.ToInt16(Main.Variables_Gas[7].Var_Name);
                        if (Main.ModbusSetting[index].Modbus_Type == 0)
                        {
                            modbus.WriteSingleRegister(Main.ModbusSetting[index].Modbus_Address, (ushort)Math.Round((Convert.ToSingle(Main.Variables_Gas[7].Var_Data, CultureInfo.InvariantCulture) * Main.ModbusSetting[index].Modbus_ScaleMul) + Main.ModbusSetting[index].Modbus_ScaleAdd));
                        }
                        else if (Main.ModbusSetting[index].Modbus_Type == 1)
                        {
                            modbus.WriteSingleCoil(Main.ModbusSetting[index].Modbus_Address, Convert.ToBoolean(Math.Round(Convert.ToSingle(Main.Variables_Gas[7].Var_Data, CultureInfo.InvariantCulture))));
                        }
                    }
                    if (Main.Variables_Gas[8].Var_Name != "-1")
                    {
                        int index = Convert.ToInt16(Main.Variables_Gas[8].Var_Name);
                        if (Main.ModbusSetting[index].Modbus_Type == 0)
                        {
                            modbus.WriteSingleRegister(Main.ModbusSetting[index].Modbus_Address, (ushort)Math.Round((Convert.ToSingle(Main.Variables_Gas[8].Var_Data, CultureInfo.InvariantCulture) * Main.ModbusSetting[index].Modbus_ScaleMul) + Main.ModbusSetting[index].Modbus_ScaleAdd));
                        }
                        else if (Main.ModbusSetting[index].Modbus_Type == 1)
                        {
                            modbus.WriteSingleCoil(Main.ModbusSetting[index].Modbus_Address, Convert.ToBoolean(Math.Round(Convert.ToSingle(Main.Variables_Gas[8].Var_Data, CultureInfo.InvariantCulture))));
                        }
                    }
                    // Final gas slot; its write is the last Modbus traffic of this test.
                    if (Main.Variables_Gas[9].Var_Name != "-1")
                    {
                        int index = Convert.ToInt16(Main.Variables_Gas[9].Var_Name);
                        if (Main.ModbusSetting[index].Modbus_Type == 0)
                        {
                            modbus.WriteSingleRegister(Main.ModbusSetting[index].Modbus_Address, (ushort)Math.Round((Convert.ToSingle(Main.Variables_Gas[9].Var_Data, CultureInfo.InvariantCulture) * Main.ModbusSetting[index].Modbus_ScaleMul) + Main.ModbusSetting[index].Modbus_ScaleAdd));
                        }
                        else if (Main.ModbusSetting[index].Modbus_Type == 1)
                        {
                            modbus.WriteSingleCoil(Main.ModbusSetting[index].Modbus_Address, Convert.ToBoolean(Math.Round(Convert.ToSingle(Main.Variables_Gas[9].Var_Data, CultureInfo.InvariantCulture))));
                        }
                    }

                    // Reached when all writes succeed; after an exception the catch disconnects.
                    modbus.Disconnect();
                }
                else
                {
                    // No write is attempted; the IO and variables above keep the values just set.
                    MessageBox.Show("Connect Error!");
                }
            }
            catch (Exception ex)
            {
                modbus?.Disconnect();
                // The message names the gas test, so it can be told apart from the other handlers'
                // errors.
                MessageBox.Show("Test Gas Error: \n" + ex.Message);
            }
        }
    }
}
