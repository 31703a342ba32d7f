/*
 * Sends a test set of welding outputs and fills the page's welding Modbus selectors from stored
 * settings. When a node editor is present, the test handler first sets digital outputs from one
 * stored pattern. It then evaluates the voltage and current output formulas, pushes the results
 * into project variables and applies a second output pattern. Whether or not the editor is
 * present, it then opens a Modbus TCP connection to the host typed in the page, sets one coil and
 * writes each mapped arc-trigger and arc-gas value as a scaled register or as a coil. The
 * initializer turns the stored mapping numbers into combo box selections and sets a shared flag
 * when done; the test reads the same numbers as rows of Main.ModbusSetting, so a selector's index
 * is the row the test writes to.
 */
using EasyModbus;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Data;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace WeldNode
{
    public partial class Page_Other : UserControl
    {
        /// <summary>
        /// Handles a mouse-up on the test control. Any exception from formula evaluation, parsing,
        /// row lookup or Modbus I/O lands in the single catch, so steps already done (outputs
        /// written, variables changed) stay as they are and every later step is skipped.
        /// </summary>
        private void TestArc_MouseUp(object sender, EventArgs e)
        {
            // The shared flag is cleared before anything is written, and the thread then blocks
            // for 80 ms; as an event handler, this wait holds up its caller for that time.
            UserControl1.bTestModbus = false;
            Thread.Sleep(80);
            // Declared outside the try so the catch can reach it; it is still null if the failure
            // comes before the client is built, which is why the catch uses the null-conditional
            // call.
            ModbusClient Modbus = null;
            try
            {
                // Only the output patterns and variable updates need the node editor; the Modbus
                // part below runs whether or not it is present.
                if (TMNodeEditor != null)
                {
                    // Each entry is three-state: true drives output i on, null drives it off, and
                    // false leaves that output untouched. For example a pattern starting {true,
                    // null, false} sets DO 0 on, DO 1 off and does not write DO 2 at all.
                    for (int i = 0; i < 16; i++)
                    {
                        if (Main.IO_ArcTrigger_Off[i].IO_Value == true)
                        {
                            TMNodeEditor.IOProvider.WriteDigitOutput(TMcraft.IO_TYPE.DO, 0, i, true);
                        }
                        else if (Main.IO_ArcTrigger_Off[i].IO_Value == null)
                        {
                            TMNodeEditor.IOProvider.WriteDigitOutput(TMcraft.IO_TYPE.DO, 0, i, false);
                        }
                    }

                    // Every occurrence of the token in the stored formula is replaced by the
                    // current target, written with a decimal point, and DataTable.Compute then
                    // evaluates the text. For example,
                    // a formula of "var_Weld_VoltageTarget1*2+1" with a target of 10 becomes
                    // "10*2+1", which gives 21.
                    string Weld_VoltageOutput1_Calculation = Main.Variables[16].Var_Data.Replace("var_Weld_VoltageTarget1", UserControl1.fWeld_VoltageTarget1.ToString(CultureInfo.InvariantCulture));
                    // Compute returns an object whose text is parsed back below. A formula
                    // DataTable cannot evaluate throws and ends the handler in the catch, after
                    // the first output pattern has already been written; a stored text without the
                    // token is evaluated as it stands, so "12" gives 12.
                    string Weld_VoltageOutput1_Calculation_Answer = new DataTable().Compute(Weld_VoltageOutput1_Calculation, null).ToString();
                    // The result text is formatted and parsed with the same current culture, so
                    // the round trip keeps its decimal separator; the float is kept in shared
                    // state and reused in the variable list below.
                    UserControl1.fWeld_VoltageOutput1 = float.Parse(Weld_VoltageOutput1_Calculation_Answer);

                    // Same substitution for current, using the current target and the formula in
                    // variable slot 17; for example "var_Weld_CurrentTarget1/2" with a target of
                    // 150 gives 75.
                    string Weld_CurrentOutput1_Calculation = Main.Variables[17].Var_Data.Replace("var_Weld_CurrentTarget1", UserControl1.fWeld_CurrentTarget1.ToString(CultureInfo.InvariantCulture));
                    string Weld_CurrentOutput1_Calculation_Answer = new DataTable().Compute(Weld_CurrentOutput1_Calculation, null).ToString();
                    UserControl1.fWeld_CurrentOutput1 = float.Parse(Weld_CurrentOutput1_Calculation_Answer);

                    // Each pair is a variable name then its value text; the values use the
                    // invariant culture, so a decimal point is written whatever the machine's
                    // locale.
                    List<string[]> list = new List<string[]>();
                    string[] pair1 = { "var_Weld_VoltageOutput1", UserControl1.fWeld_VoltageOutput1.ToString(CultureInfo.InvariantCulture) };
                    string[] pair2 = { "var_Weld_CurrentOutput1", UserControl1.fWeld_CurrentOutput1.ToString(CultureInfo.InvariantCulture) };
                    list.Add(pair1);
                    list.Add(pair2);
                    // Both project variables change in one call, made only after both formulas
                    // have evaluated, so a failure in the current formula leaves neither project
                    // variable changed.
                    TMNodeEditor.VariableProvider.ChangeProjectVariableValue(list);

                    // Second pattern, applied after the variables are updated, with the same
                    // true/null/false rule; since both patterns address DO 0 to 15, this one can
                    // overwrite what the first set.
                    for (int i = 0; i < 16; i++)
                    {
                        if (Main.IO_GasArcOff[i].IO_Value == true)
                        {
                            TMNodeEditor.IOProvider.WriteDigitOutput(TMcraft.IO_TYPE.DO, 0, i, true);
                        }
                        else if (Main.IO_GasArcOff[i].IO_Value == null)
                        {
                            TMNodeEditor.IOProvider.WriteDigitOutput(TMcraft.IO_TYPE.DO, 0, i, false);
                        }
                    }
                }

                // Port 502 is the standard Modbus TCP port; the host comes straight from the text
                // box, and a new client is created on every test.
                Modbus = new ModbusClient(TB_Modbus.Text, 502);
                Modbus.Connect();
                // Connection state is read once, right after Connect; the 30 ms wait comes after
                // this read and does not change the decision below.
                bool isConnecting = Modbus.Connected;
                Thread.Sleep(30);
                if (isConnecting == true)
                {
                    // Entry 16 of the gas pattern, past the 16 digital outputs, is sent as coil
                    // 7206 with the same rule: true sets it, null clears it, false writes nothing.
                    if (Main.IO_GasArcOff[16].IO_Value == true)
                    {
                        Modbus.WriteSingleCoil(7206, true);
                    }
                    else if (Main.IO_GasArcOff[16].IO_Value == null)
                    {
                        Modbus.WriteSingleCoil(7206, false);
                    }

                    // ArcTrigger
                    if (Main.Variables_ArcTrigger[10].Var_Name != "-1")
                    {
                        // Var_Name holds the chosen row number as text; "-1" means unmapped and
                        // was skipped above. The number picks the Main.ModbusSetting row that
                        // gives address, kind and scaling; text that is not a whole number throws
                        // and ends the handler in the catch.
                        int Index = Convert.ToInt16(Main.Variables_ArcTrigger[10].Var_Name);
                        // Kind 0 writes a holding register and kind 1 a coil; any other kind
                        // writes nothing for this slot.
                        if (Main.ModbusSetting[Index].Modbus_Type == 0)
                        {
                            // The register value is round(value * ScaleMul + ScaleAdd) cast to
                            // ushort; for example "12.5" with ScaleMul 10 and ScaleAdd 0 gives
                            // 125. Math.Round sends halves to the even neighbour, so 2.5 gives 2
                            // and 3.5 gives 4, and the result must lie in 0..65535 to be a
                            // register value.
                            Modbus.WriteSingleRegister(Main.ModbusSetting[Index].Modbus_Address, (ushort)Math.Round(Convert.ToSingle(Main.Variables_ArcTrigger[10].Var_Data, CultureInfo.InvariantCulture) * Main.ModbusSetting[Index].Modbus_ScaleMul + Main.ModbusSetting[Index].Modbus_ScaleAdd));
                        }
                        else if (Main.ModbusSetting[Index].Modbus_Type == 1)
                        {
                            // For a coil the value is rounded and any non-zero result turns it on:
                            // "0.4" rounds to 0 and clears it, "0.6" rounds to 1 and sets it, and
                            // "-1" also sets it.
                            Modbus.WriteSingleCoil(Main.ModbusSetting[Index].Modbus_Address, Convert.ToBoolean((int)Math.Round(Convert.ToSingle(Main.Variables_ArcTrigger[10].Var_Data, CultureInfo.InvariantCulture))));
                        }
                    }
                    // Slots 11 to 14 repeat the steps of slot 10; these five are the slots the
                    // initializer shows in the ArcTriggerOff selectors.
                    if (Main.Variables_ArcTrigger[11].Var_Name != "-1")
                    {
                        int Index = Convert.ToInt16(Main.Variables_ArcTrigger[11].Var_Name);
                        if (Main.ModbusSetting[Index].Modbus_Type == 0)
                        {
                            Modbus.WriteSingleRegister(Main.ModbusSetting[Index].Modbus_Address, (ushort)Math.Round(Convert.ToSingle(Main.Variables_ArcTrigger[11].Var_Data, CultureInfo.InvariantCulture) * Main.ModbusSetting[Index].Modbus_ScaleMul + Main.ModbusSetting[Index].Modbus_ScaleAdd));
                        }
                        else if (Main.ModbusSetting[Index].Modbus_Type == 1)
                        {
                            Modbus.WriteSingleCoil(Main.ModbusSetting[Index].Modbus_Address, Convert.ToBoolean((int)Math.Round(Convert.ToSingle(Main.Variables_ArcTrigger[11].Var_Data, CultureInfo.InvariantCulture))));
                        }
                    }
                    if (Main.Variables_ArcTrigger[12].Var_Name != "-1")
                    {
                        int Index = Convert.ToInt16(Main.Variables_ArcTrigger[12].Var_Name);
                        if (Main.ModbusSetting[Index].Modbus_Type == 0)
                        {
                            Modbus.WriteSingleRegister(Main.ModbusSetting[Index].Modbus_Address, (ushort)Math.Round(Convert.ToSingle(Main.Variables_ArcTrigger[12].Var_Data, CultureInfo.InvariantCulture) * Main.ModbusSetting[Index].Modbus_ScaleMul + Main.ModbusSetting[Index].Modbus_ScaleAdd));
                        }
                        else if (Main.ModbusSetting[Index].Modbus_Type == 1)
                        {
                            Modbus.WriteSingleCoil(Main.ModbusSetting[Index].Modbus_Address, Convert.ToBoolean((int)Math.Round(Convert.ToSingle(Main.Variables_ArcTrigger[12].Var_Data, CultureInfo.InvariantCulture))));
                        }
                    }
                    if (Main.Variables_ArcTrigger[13].Var_Name != "-1")
                    {
                        int Index = Convert.ToInt16(Main.Variables_ArcTrigger[13].Var_Name);
                        if (Main.ModbusSetting[Index].Modbus_Type == 0)
                        {
                            Modbus.WriteSingleRegister(Main.ModbusSetting[Index].Modbus_Address, (ushort)Math.Round(Convert.ToSingle(Main.Variables_ArcTrigger[13].Var_Data, CultureInfo.InvariantCulture) * Main.ModbusSetting[Index].Modbus_ScaleMul + Main.ModbusSetting[Index].Modbus_ScaleAdd));
                        }
                        else if (Main.ModbusSetting[Index].Modbus_Type == 1)
                        {
                            Modbus.WriteSingleCoil(Main.ModbusSetting[Index].Modbus_Address, Convert.ToBoolean((int)Math.Round(Convert.ToSingle(Main.Variables_ArcTrigger[13].Var_Data, CultureInfo.InvariantCulture))));
                        }
                    }
                    if (Main.Variables_ArcTrigger[14].Var_Name != "-1")
                    {
                        int Index = Convert.ToInt16(Main.Variables_ArcTrigger[14].Var_Name);
                        if (Main.ModbusSetting[Index].Modbus_Type == 0)
                        {
                            Modbus.WriteSingleRegister(Main.ModbusSetting[Index].Modbus_Address, (ushort)Math.Round(Convert.ToSingle(Main.Variables_ArcTrigger[14].Var_Data, CultureInfo.InvariantCulture) * Main.ModbusSetting[Index].Modbus_ScaleMul + Main.ModbusSetting[Index].Modbus_ScaleAdd));
                        }
                        else if (Main.ModbusSetting[Index].Modbus_Type == 1)
                        {
                            Modbus.WriteSingleCoil(Main.ModbusSetting[Index].Modbus_Address, Convert.ToBoolean((int)Math.Round(Convert.ToSingle(Main.Variables_ArcTrigger[14].Var_Data, CultureInfo.InvariantCulture))));
                        }
                    }

                    // ArcGas
                    if (Main.Variables_ArcGas[5].Var_Name != "-1")
                    {
                        // ArcGas slots 5 to 9 follow the same lookup, scaling and coil rules as
                        // the trigger slots; they are the slots behind the ArcGasOff selectors.
                        int Index = Convert.ToInt16(Main.Variables_ArcGas[5].Var_Name);
                        if (Main.ModbusSetting[Index].Modbus_Type == 0)
                        {
                            Modbus.WriteSingleRegister(Main.ModbusSetting[Index].Modbus_Address, (ushort)Math.Round(Convert.ToSingle(Main.Variables_ArcGas[5].Var_Data, CultureInfo.InvariantCulture) * Main.ModbusSetting[Index].Modbus_ScaleMul + Main.ModbusSetting[Index].Modbus_ScaleAdd));
                        }
                        else if (Main.ModbusSetting[Index].Modbus_Type == 1)
                        {
                            Modbus.WriteSingleCoil(Main.ModbusSetting[Index].Modbus_Address, Convert.ToBoolean((int)Math.Round(Convert.ToSingle(Main.Variables_ArcGas[5].Var_Data, CultureInfo.InvariantCulture))));
                        }
                    }
                    if (Main.Variables_ArcGas[6].Var_Name != "-1")
                    {
                        int Index = Convert.ToInt16(Main.Variables_ArcGas[6].Var_Name);
                        if (Main.ModbusSetting[Index].Modbus_Type == 0)
                        {
                            Modbus.WriteSingleRegister(Main.ModbusSetting[Index].Modbus_Address, (ushort)Math.Round(Convert.ToSingle(Main.Variables_ArcGas[6].Var_Data, CultureInfo.InvariantCulture) * Main.ModbusSetting[Index].Modbus_ScaleMul + Main.ModbusSetting[Index].Modbus_ScaleAdd));
                        }
                        else if (Main.ModbusSetting[Index].Modbus_Type == 1)
                        {
                            Modbus.WriteSingleCoil(Main.ModbusSetting[Index].Modbus_Address, Convert.ToBoolean((int)Math.Round(Convert.ToSingle(Main.Variables_ArcGas[6].Var_Data, CultureInfo.InvariantCulture))));
                        }
                    }
                    if (Main.Variables_ArcGas[7].Var_Name != "-1")
                    {
                        int Index = Convert.ToInt16(Main.Variables_ArcGas[7].Var_Name);
                        if (Main.ModbusSetting[Index].Modbus_Type == 0)
                        {
                            Modbus.WriteSingleRegister(Main.ModbusSetting[Index].Modbus_Address, (ushort)Math.Round(Convert.ToSingle(Main.Variables_ArcGas[7].Var_Data, CultureInfo.InvariantCulture) * Main.ModbusSetting[Index].Modbus_ScaleMul + Main.ModbusSetting[Index].Modbus_ScaleAdd));
                        }
                        else if (Main.ModbusSetting[Index].Modbus_Type == 1)
                        {
                            Modbus.WriteSingleCoil(Main.ModbusSetting[Index].Modbus_Address, Convert.ToBoolean((int)Math.Round(Convert.ToSingle(Main.Variables_ArcGas[7].Var_Data, CultureInfo.InvariantCulture))));
                        }
                    }
                    if (Main.Variables_ArcGas[8].Var_Name != "-1")
                    {
                        int Index = Convert.ToInt16(Main.Variables_ArcGas[8].Var_Name);
                        if (Main.ModbusSetting[Index].Modbus_Type == 0)
                        {
                            Modbus.WriteSingleRegister(Main.ModbusSetting[Index].Modbus_Address, (ushort)Math.Round(Convert.ToSingle(Main.Variables_ArcGas[8].Var_Data, CultureInfo.InvariantCulture) * Main.ModbusSetting[Index].Modbus_ScaleMul + Main.ModbusSetting[Index].Modbus_ScaleAdd));
                        }
                        else if (Main.ModbusSetting[Index].Modbus_Type == 1)
                        {
                            Modbus.WriteSingleCoil(Main.ModbusSetting[Index].Modbus_Address, Convert.ToBoolean((int)Math.Round(Convert.ToSingle(Main.Variables_ArcGas[8].Var_Data, CultureInfo.InvariantCulture))));
                        }
                    }
                    if (Main.Variables_ArcGas[9].Var_Name != "-1")
                    {
                        int Index = Convert.ToInt16(Main.Variables_ArcGas[9].Var_Name);
                        if (Main.ModbusSetting[Index].Modbus_Type == 0)
                        {
                            Modbus.WriteSingleRegister(Main.ModbusSetting[Index].Modbus_Address, (ushort)Math.Round(Convert.ToSingle(Main.Variables_ArcGas[9].Var_Data, CultureInfo.InvariantCulture) * Main.ModbusSetting[Index].Modbus_ScaleMul + Main.ModbusSetting[Index].Modbus_ScaleAdd));
                        }
                        else if (Main.ModbusSetting[Index].Modbus_Type == 1)
                        {
                            Modbus.WriteSingleCoil(Main.ModbusSetting[Index].Modbus_Address, Convert.ToBoolean((int)Math.Round(Convert.ToSingle(Main.Variables_ArcGas[9].Var_Data, CultureInfo.InvariantCulture))));
                        }
                    }

                    // Disconnect is reached here when the connect succeeded and every write went
                    // through; after an exception the catch disconnects.
                    Modbus.Disconnect();
                }
                else
                {
                    // Shown when Connect returns without a connection; no Modbus write is made,
                    // though any digital outputs and project variables above were already written.
                    MessageBox.Show("Connect Error!");
                }
            }
            catch (Exception ex)
            {
                // Closes the connection when the client was built, so a failed write does not
                // leave it open; the message then shows the exception text.
                Modbus?.Disconnect();
                MessageBox.Show("Test Arc Error: " + "\n" + ex.Message);
            }
        }

        /// <summary>
        /// Copies the stored mapping numbers into the selectors. There is no try here: a Var_Name
        /// that is not a whole number in Int16 range throws out of this method before the flag at
        /// its end is set.
        /// </summary>
        private void Initialization_Welding_Modbus()
        {
            // One array per group, sized to the slots read: 15 trigger slots (on, end and off,
            // five each) and 10 for every other group (two sets of five).
            int[] Variables_ArcTrigger_RobotIndex = new int[15];
            int[] Variables_ArcCheck_RobotIndex = new int[10];
            int[] Variables_WireForward_RobotIndex = new int[10];
            int[] Variables_WireBackward_RobotIndex = new int[10];
            int[] Variables_Gas_RobotIndex = new int[10];
            int[] Variables_ArcGas_RobotIndex = new int[10];

            for (int i = 0; i < 15; i++)
            {
                // Each Var_Name is parsed as Int16 and widened to int; the unmapped text "-1"
                // becomes -1, which in a WPF selector means no item is selected.
                Variables_ArcTrigger_RobotIndex[i] = Convert.ToInt16(Main.Variables_ArcTrigger[i].Var_Name);
            }
            for (int i = 0; i < 10; i++)
            {
                Variables_ArcCheck_RobotIndex[i] = Convert.ToInt16(Main.Variables_ArcCheck[i].Var_Name);
            }
            for (int i = 0; i < 10; i++)
            {
                Variables_WireForward_RobotIndex[i] = Convert.ToInt16(Main.Variables_WireForward[i].Var_Name);
            }
            for (int i = 0; i < 10; i++)
            {
                Variables_WireBackward_RobotIndex[i] = Convert.ToInt16(Main.Variables_WireBackward[i].Var_Name);
            }
            for (int i = 0; i < 10; i++)
            {
                Variables_Gas_RobotIndex[i] = Convert.ToInt16(Main.Variables_Gas[i].Var_Name);
            }
            for (int i = 0; i < 10; i++)
            {
                Variables_ArcGas_RobotIndex[i] = Convert.ToInt16(Main.Variables_ArcGas[i].Var_Name);
            }

            // Trigger slots 0 to 4 go to the five On selectors, in order.
            cbSetting_ArcTriggerOn1.SelectedIndex = Variables_ArcTrigger_RobotIndex[0];
            cbSetting_ArcTriggerOn2.SelectedIndex = Variables_ArcTrigger_RobotIndex[1];
            cbSetting_ArcTriggerOn3.SelectedIndex = Variables_ArcTrigger_RobotIndex[2];
            cbSetting_ArcTriggerOn4.SelectedIndex = Variables_ArcTrigger_RobotIndex[3];
            cbSetting_ArcTriggerOn5.SelectedIndex = Variables_ArcTrigger_RobotIndex[4];

            // Trigger slots 5 to 9 go to the five End selectors.
            cbSetting_ArcTriggerEnd1.SelectedIndex = Variables_ArcTrigger_RobotIndex[5];
            cbSetting_ArcTriggerEnd2.SelectedIndex = Variables_ArcTrigger_RobotIndex[6];
            cbSetting_ArcTriggerEnd3.SelectedIndex = Variables_ArcTrigger_RobotIndex[7];
            cbSetting_ArcTriggerEnd4.SelectedIndex = Variables_ArcTrigger_RobotIndex[8];
            cbSetting_ArcTriggerEnd5.SelectedIndex = Variables_ArcTrigger_RobotIndex[9];

            // Trigger slots 10 to 14 go to the Off selectors; these are the slots the arc test
            // writes over Modbus.
            cbSetting_ArcTriggerOff1.SelectedIndex = Variables_ArcTrigger_RobotIndex[10];
            cbSetting_ArcTriggerOff2.SelectedIndex = Variables_ArcTrigger_RobotIndex[11];
            cbSetting_ArcTriggerOff3.SelectedIndex = Variables_ArcTrigger_RobotIndex[12];
            cbSetting_ArcTriggerOff4.SelectedIndex = Variables_ArcTrigger_RobotIndex[13];
            cbSetting_ArcTriggerOff5.SelectedIndex = Variables_ArcTrigger_RobotIndex[14];

            // Check, wire forward, wire backward, gas and arc gas each split their ten slots as
            // the first five for one selector set and the last five for the other.
            cbSetting_ArcCheckOn1.SelectedIndex = Variables_ArcCheck_RobotIndex[0];
            cbSetting_ArcCheckOn2.SelectedIndex = Variables_ArcCheck_RobotIndex[1];
            cbSetting_ArcCheckOn3.SelectedIndex = Variables_ArcCheck_RobotIndex[2];
            cbSetting_ArcCheckOn4.SelectedIndex = Variables_ArcCheck_RobotIndex[3];
            cbSetting_ArcCheckOn5.SelectedIndex = Variables_ArcCheck_RobotIndex[4];
            cbSetting_ArcCheckOff1.SelectedIndex = Variables_ArcCheck_RobotIndex[5];
            cbSetting_ArcCheckOff2.SelectedIndex = Variables_ArcCheck_RobotIndex[6];
            cbSetting_ArcCheckOff3.SelectedIndex = Variables_ArcCheck_RobotIndex[7];
            cbSetting_ArcCheckOff4.SelectedIndex = Variables_ArcCheck_RobotIndex[8];
            cbSetting_ArcCheckOff5.SelectedIndex = Variables_ArcCheck_RobotIndex[9];

            cbSetting_WFE1.SelectedIndex = Variables_WireForward_RobotIndex[0];
            cbSetting_WFE2.SelectedIndex = Variables_WireForward_RobotIndex[1];
            cbSetting_WFE3.SelectedIndex = Variables_WireForward_RobotIndex[2];
            cbSetting_WFE4.SelectedIndex = Variables_WireForward_RobotIndex[3];
            cbSetting_WFE5.SelectedIndex = Variables_WireForward_RobotIndex[4];
            cbSetting_WFD1.SelectedIndex = Variables_WireForward_RobotIndex[5];
            cbSetting_WFD2.SelectedIndex = Variables_WireForward_RobotIndex[6];
            cbSetting_WFD3.SelectedIndex = Variables_WireForward_RobotIndex[7];
            cbSetting_WFD4.SelectedIndex = Variables_WireForward_RobotIndex[8];
            cbSetting_WFD5.SelectedIndex = Variables_WireForward_RobotIndex[9];

            cbSetting_WBE1.SelectedIndex = Variables_WireBackward_RobotIndex[0];
            cbSetting_WBE2.SelectedIndex = Variables_WireBackward_RobotIndex[1];
            cbSetting_WBE3.SelectedIndex = Variables_WireBackward_RobotIndex[2];
            cbSetting_WBE4.SelectedIndex = Variables_WireBackward_RobotIndex[3];
            cbSetting_WBE5.SelectedIndex = Variables_WireBackward_RobotIndex[4];
            cbSetting_WBD1.SelectedIndex = Variables_WireBackward_RobotIndex[5];
            cbSetting_WBD2.SelectedIndex = Variables_WireBackward_RobotIndex[6];
            cbSetting_WBD3.SelectedIndex = Variables_WireBackward_RobotIndex[7];
            cbSetting_WBD4.SelectedIndex = Variables_WireBackward_RobotIndex[8];
            cbSetting_WBD5.SelectedIndex = Variables_WireBackward_RobotIndex[9];

            cbSetting_GasOn1.SelectedIndex = Variables_Gas_RobotIndex[0];
            cbSetting_GasOn2.SelectedIndex = Variables_Gas_RobotIndex[1];
            cbSetting_GasOn3.SelectedIndex = Variables_Gas_RobotIndex[2];
            cbSetting_GasOn4.SelectedIndex = Variables_Gas_RobotIndex[3];
            cbSetting_GasOn5.SelectedIndex = Variables_Gas_RobotIndex[4];
            cbSetting_GasOff1.SelectedIndex = Variables_Gas_RobotIndex[5];
            cbSetting_GasOff2.SelectedIndex = Variables_Gas_RobotIndex[6];
            cbSetting_GasOff3.SelectedIndex = Variables_Gas_RobotIndex[7];
            cbSetting_GasOff4.SelectedIndex = Variables_Gas_RobotIndex[8];
            cbSetting_GasOff5.SelectedIndex = Variables_Gas_RobotIndex[9];

            // ArcGas slots 5 to 9 land in the ArcGasOff selectors, the same slots the arc test
            // sends over Modbus.
            cbSetting_ArcGasOn1.SelectedIndex = Variables_ArcGas_RobotIndex[0];
            cbSetting_ArcGasOn2.SelectedIndex = Variables_ArcGas_RobotIndex[1];
            cbSetting_ArcGasOn3.SelectedIndex = Variables_ArcGas_RobotIndex[2];
            cbSetting_ArcGasOn4.SelectedIndex = Variables_ArcGas_RobotIndex[3];
            cbSetting_ArcGasOn5.SelectedIndex = Variables_ArcGas_RobotIndex[4];
            cbSetting_ArcGasOff1.SelectedIndex = Variables_ArcGas_RobotIndex[5];
            cbSetting_ArcGasOff2.SelectedIndex = Variables_ArcGas_RobotIndex[6];
            cbSetting_ArcGasOff3.SelectedIndex = Variables_ArcGas_RobotIndex[7];
            cbSetting_ArcGasOff4.SelectedIndex = Variables_ArcGas_RobotIndex[8];
            cbSetting_ArcGasOff5.SelectedIndex = Variables_ArcGas_RobotIndex[9];

            // Set only after every selector has been assigned, so a parse failure above leaves it
            // false.
            UserControl1.bInitialWeldingModbus = true;
        }
    }
}
