/*
 * Drives manual tests of welder outputs from a settings page, and returns that page to its default
 * layout. Each test click first works on the robot side, only when TMNodeEditor is set: it writes
 * 16 digital outputs from a bool? table, evaluates voltage and current expressions against the
 * current targets, and pushes the results into two project variables. It then stops and joins any
 * earlier test loop, sets the shared UserControl1.bTestModbus flag, and starts a worker thread.
 * That worker connects to UserControl1.regIP on Modbus TCP port 502 and writes up to five
 * configured slots every 50 ms until the flag is cleared.
 */
using EasyModbus;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;


using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using TMcraft;

namespace WeldNode
{
    /// <summary>
    /// Page_Other.xaml 的互動邏輯
    /// </summary>
    public partial class Page_Other : UserControl
    {
        // The test loop started last; a new test waits for it to end before it starts its own.
        private Thread testModbusThread;

        /// <summary>
        /// Restores the first settings page. It shows OtherPage, hides OtherPage2 and the detail
        /// panels listed here, clears the welding label, selects the first transfer entry and
        /// collapses the expanders of each function, so the next visit opens with those sections
        /// closed.
        /// </summary>
        private void btnBack2OtherPage_Click(object sender, RoutedEventArgs e)
        {
            lbSettingWelding.Content = "";
            OtherPage.Visibility = Visibility.Visible;
            OtherPage2.Visibility = Visibility.Hidden;
            gModbus.Visibility = Visibility.Collapsed;
            gWireFoeward.Visibility = Visibility.Collapsed;
            gWireBackward.Visibility = Visibility.Collapsed;
            gGas.Visibility = Visibility.Collapsed;
            gArcSetting.Visibility = Visibility.Collapsed;
            gForce.Visibility = Visibility.Collapsed;
            gForceSettings.Visibility = Visibility.Collapsed;
            gSystemFile.Visibility = Visibility.Collapsed;
            // gFileLoad is the only panel in this list left visible.
            gFileLoad.Visibility = Visibility.Visible;
            gLaserTip.Visibility = Visibility.Collapsed;
            gLaser.Visibility = Visibility.Collapsed;
            // Hidden, unlike the Collapsed panels above, keeps the layout space of gFileUpload
            // reserved.
            gFileUpload.Visibility = Visibility.Hidden;

            // Resets the transfer list to its first entry.
            listFileTrans.SelectedIndex = 0;


            // Each function has two expander sets, one plain and one suffixed D or _D, and both
            // are closed here.
            IOWireForward.IsExpanded = false;
            VarWireForward.IsExpanded = false;
            ModbusWireForward.IsExpanded = false;

            IOWireForwardD.IsExpanded = false;
            VarWireForward_D.IsExpanded = false;
            ModbusWireForward_D.IsExpanded = false;


            IOWireBackward.IsExpanded = false;
            VarWireBackward.IsExpanded = false;
            ModbusWireBackward.IsExpanded = false;

            IOWireBackwardD.IsExpanded = false;
            VarWireBackward_D.IsExpanded = false;
            ModbusWireBackward_D.IsExpanded = false;

            IOGas.IsExpanded = false;
            VarGas.IsExpanded = false;
            ModbusGas.IsExpanded = false;

            IOGasD.IsExpanded = false;
            VarGas_D.IsExpanded = false;
            ModbusGas_D.IsExpanded = false;

            // The arc trigger, end, off, check and gas groups have only IO and Modbus expanders,
            // with no variable expander.
            IOArcTrigger.IsExpanded = false;
            ModbusArcTrigger_On.IsExpanded = false;

            IOArcTrigger_End.IsExpanded = false;
            ModbusArcTrigger_End.IsExpanded = false;

            IOArcTrigger_Off.IsExpanded = false;
            ModbusArcTrigger_Off.IsExpanded = false;

            IOArcCheck.IsExpanded = false;
            ModbusArcCheck.IsExpanded = false;

            IOArcCheck_Off.IsExpanded = false;
            ModbusArcCheck_Off.IsExpanded = false;

            IOArcGasOn.IsExpanded = false;
            IOArcGasOff.IsExpanded = false;

            ModbusArcGasOn.IsExpanded = false;
            ModbusArcGasOff.IsExpanded = false;
        }

        /// <summary>
        /// Runs the wire-forward test. When the robot editor is available, it applies the
        /// IO_WireForward table and recomputes the voltage and current outputs from Variables[0]
        /// and Variables[1]. An exception in that block skips its remaining steps and shows a
        /// message. The Modbus loop is started in every case, even with no editor or after an
        /// error.
        /// </summary>
        private void TestWireForward_Click(object sender, EventArgs e)
        {
            if (TMNodeEditor != null)             // 如果有連線才做事
            {
                try
                {
                    // The table holds 16 tri-state entries. True drives output i high, null drives
                    // it low, and false leaves it untouched. Example: {true, false, null, ...}
                    // sets output 0, keeps output 1 as it is and clears output 2.
                    for (int i = 0; i < 16; i++)
                    {
                        if (Main.IO_WireForward[i].IO_Value == true)
                        {
                            TMNodeEditor.IOProvider.WriteDigitOutput(IO_TYPE.DO, 0, i, true);
                        }
                        else if (Main.IO_WireForward[i].IO_Value == null)
                        {
                            TMNodeEditor.IOProvider.WriteDigitOutput(IO_TYPE.DO, 0, i, false);
                        }
                    }

                    // Variables[0] holds an expression text that uses var_Weld_VoltageTarget1 as
                    // a placeholder. The placeholder is replaced by the current target, written
                    // with a decimal point as the evaluator reads it, before evaluation. Example:
                    // "var_Weld_VoltageTarget1*2" with a target of 12.5 becomes "12.5*2", which
                    // evaluates to 25.
                    string s_VoltageOutput = Main.Variables[0].Var_Data.Replace("var_Weld_VoltageTarget1", UserControl1.fWeld_VoltageTarget1.ToString(CultureInfo.InvariantCulture));
                    // DataTable.Compute evaluates the arithmetic text. A malformed or non-numeric
                    // expression throws and jumps to the catch, leaving both outputs and the
                    // project variables unchanged.
                    String x = new System.Data.DataTable().Compute(s_VoltageOutput, null).ToString();     // 計算運算式
                    // The result is written and parsed back in the current culture.
                    UserControl1.fWeld_VoltageOutput1 = float.Parse(x); // 轉換為浮點數

                    // Same substitution for current, using Variables[1]. Example:
                    // "var_Weld_CurrentTarget1+10" with a target of 150 gives 160.
                    string s_CurrentOutput = Main.Variables[1].Var_Data.Replace("var_Weld_CurrentTarget1", UserControl1.fWeld_CurrentTarget1.ToString(CultureInfo.InvariantCulture));
                    // If this second expression fails, fWeld_VoltageOutput1 has already been
                    // updated, but neither value reaches the project variables.
                    String y = new System.Data.DataTable().Compute(s_CurrentOutput, null).ToString();     // 計算運算式
                    UserControl1.fWeld_CurrentOutput1 = float.Parse(y); // 轉換為浮點數

                    // Each entry pairs a project variable name with its value, written with
                    // invariant culture so the value always carries a decimal point. Example:
                    // outputs 25 and 160 produce {var_Weld_VoltageOutput1, 25} and
                    // {var_Weld_CurrentOutput1, 160}.
                    List<string[]> Target_List = new List<string[]>();
                    string[] l11 = new string[2] { "var_Weld_VoltageOutput1", UserControl1.fWeld_VoltageOutput1.ToString(CultureInfo.InvariantCulture) };
                    string[] l12 = new string[2] { "var_Weld_CurrentOutput1", UserControl1.fWeld_CurrentOutput1.ToString(CultureInfo.InvariantCulture) };
                    Target_List.Add(l11);
                    Target_List.Add(l12);
                    // Both variables are sent in one call.
                    TMNodeEditor.VariableProvider.ChangeProjectVariableValue(Target_List);
                }
                catch (Exception ex)
                {
                    // After this message the method still goes on to start the Modbus thread.
                    MessageBox.Show(("Test WireForward Error: \n" + ex.Message));
                }
            }
            // The address is copied into a shared static before the thread starts, because the
            // worker reads UserControl1.regIP and not the text box.
            UserControl1.regIP = TB_Modbus.Text;
            // 創建一個新的執行緒
            Thread TestWireForward_Alive = new Thread(TestWireForward_Modbus);
            // The loop runs until something else sets bTestModbus to false. A loop still running
            // from an earlier click is stopped and waited for first, so only one thread writes to
            // the welder.
            UserControl1.bTestModbus = false;
            // Join runs on the UI thread, so the click waits until the previous loop sees the
            // cleared flag. That is usually one pass of writes plus the 50 ms sleep. A thread
            // still inside Connect is waited for until Connect returns.
            testModbusThread?.Join();
            testModbusThread = TestWireForward_Alive;
            // The flag is set only after the join, so the old loop cannot see true again and keep
            // running alongside the new one.
            UserControl1.bTestModbus = true;

            // 啟動新的執行緒
            TestWireForward_Alive.Start();
        }

        /// <summary>
        /// Worker for the wire-forward test. It connects once, then repeats a pass over the five
        /// Variables_WireForward slots every 50 ms while UserControl1.bTestModbus stays true. Slot
        /// data is reread on each pass, so edits made while the test runs take effect on the next
        /// cycle.
        /// </summary>
        private void TestWireForward_Modbus()
        {
            ModbusClient modbusClient = null;
            try
            {
                // 開啟與 Modbus TCP 伺服器的連接
                modbusClient = new ModbusClient(UserControl1.regIP, 502);
                // If Connect throws, control lands in the catch. Connected is read once here and
                // not rechecked in the loop, so a dropped link shows up later as a write
                // exception.
                modbusClient.Connect();
                bool bConnectionRet = modbusClient.Connected;
                Thread.Sleep(30);
                if (bConnectionRet == true)
                {
                    while (UserControl1.bTestModbus)
                    {
                        // Var_Name holds, as text, an index into Main.ModbusSetting, and "-1"
                        // marks an unused slot. Text that is not a 16-bit integer, or an index
                        // outside ModbusSetting, throws and ends the test.
                        if (Main.Variables_WireForward[0].Var_Name != "-1")
                        {
                            int i1 = Convert.ToInt16(Main.Variables_WireForward[0].Var_Name);
                            // Type 0 writes a holding register with Var_Data*ScaleMul+ScaleAdd,
                            // rounded and cast to ushort. Type 1 writes a coil that is true when
                            // the rounded data is non-zero. Any other type writes nothing.
                            // Example: data "12.5" with ScaleMul 10 and ScaleAdd 0 gives register
                            // value 125. Coil data "0.6" rounds to 1 and sets the coil; "0.4"
                            // rounds to 0 and clears it.
                            if (Main.ModbusSetting[i1].Modbus_Type == 0)
                                modbusClient.WriteSingleRegister(Main.ModbusSetting[i1].Modbus_Address, (ushort)Math.Round(Convert.ToSingle(Main.Variables_WireForward[0].Var_Data, CultureInfo.InvariantCulture) * Main.ModbusSetting[i1].Modbus_ScaleMul + Main.ModbusSetting[i1].Modbus_ScaleAdd));
                            else if (Main.ModbusSetting[i1].Modbus_Type == 1)
                                modbusClient.WriteSingleCoil(Main.ModbusSetting[i1].Modbus_Address, Convert.ToBoolean((int)Math.Round(Convert.ToSingle(Main.Variables_WireForward[0].Var_Data, CultureInfo.InvariantCulture))));
                        }
                        // Slots 1 to 4 use the same mapping. Each slot names its own ModbusSetting
                        // entry, and with it its own address, type and scale.
                        if (Main.Variables_WireForward[1].Var_Name != "-1")
                        {
                            int i1 = Convert.ToInt16(Main.Variables_WireForward[1].Var_Name);
                            if (Main.ModbusSetting[i1].Modbus_Type == 0)
                                modbusClient.WriteSingleRegister(Main.ModbusSetting[i1].Modbus_Address, (ushort)Math.Round(Convert.ToSingle(Main.Variables_WireForward[1].Var_Data, CultureInfo.InvariantCulture) * Main.ModbusSetting[i1].Modbus_ScaleMul + Main.ModbusSetting[i1].Modbus_ScaleAdd));
                            else if (Main.ModbusSetting[i1].Modbus_Type == 1)
                                modbusClient.WriteSingleCoil(Main.ModbusSetting[i1].Modbus_Address, Convert.ToBoolean((int)Math.Round(Convert.ToSingle(Main.Variables_WireForward[1].Var_Data, CultureInfo.InvariantCulture))));
                        }
                        if (Main.Variables_WireForward[2].Var_Name != "-1")
                        {
                            int i1 = Convert.ToInt16(Main.Variables_WireForward[2].Var_Name);
                            if (Main.ModbusSetting[i1].Modbus_Type == 0)
                                modbusClient.WriteSingleRegister(Main.ModbusSetting[i1].Modbus_Address, (ushort)Math.Round(Convert.ToSingle(Main.Variables_WireForward[2].Var_Data, CultureInfo.InvariantCulture) * Main.ModbusSetting[i1].Modbus_ScaleMul + Main.ModbusSetting[i1].Modbus_ScaleAdd));
                            else if (Main.ModbusSetting[i1].Modbus_Type == 1)
                                modbusClient.WriteSingleCoil(Main.ModbusSetting[i1].Modbus_Address, Convert.ToBoolean((int)Math.Round(Convert.ToSingle(Main.Variables_WireForward[2].Var_Data, CultureInfo.InvariantCulture))));
                        }
                        if (Main.Variables_WireForward[3].Var_Name != "-1")
                        {
                            int i1 = Convert.ToInt16(Main.Variables_WireForward[3].Var_Name);
                            if (Main.ModbusSetting[i1].Modbus_Type == 0)
                                modbusClient.WriteSingleRegister(Main.ModbusSetting[i1].Modbus_Address, (ushort)Math.Round(Convert.ToSingle(Main.Variables_WireForward[3].Var_Data, CultureInfo.InvariantCulture) * Main.ModbusSetting[i1].Modbus_ScaleMul + Main.ModbusSetting[i1].Modbus_ScaleAdd));
                            else if (Main.ModbusSetting[i1].Modbus_Type == 1)
                                modbusClient.WriteSingleCoil(Main.ModbusSetting[i1].Modbus_Address, Convert.ToBoolean((int)Math.Round(Convert.ToSingle(Main.Variables_WireForward[3].Var_Data, CultureInfo.InvariantCulture))));
                        }
                        // This is the last of the five slots; every pass writes them in order 0 to
                        // 4.
                        if (Main.Variables_WireForward[4].Var_Name != "-1")
                        {
                            int i1 = Convert.ToInt16(Main.Variables_WireForward[4].Var_Name);
                            if (Main.ModbusSetting[i1].Modbus_Type == 0)
                                modbusClient.WriteSingleRegister(Main.ModbusSetting[i1].Modbus_Address, (ushort)Math.Round(Convert.ToSingle(Main.Variables_WireForward[4].Var_Data, CultureInfo.InvariantCulture) * Main.ModbusSetting[i1].Modbus_ScaleMul + Main.ModbusSetting[i1].Modbus_ScaleAdd));
                            else if (Main.ModbusSetting[i1].Modbus_Type == 1)
                                modbusClient.WriteSingleCoil(Main.ModbusSetting[i1].Modbus_Address, Convert.ToBoolean((int)Math.Round(Convert.ToSingle(Main.Variables_WireForward[4].Var_Data, CultureInfo.InvariantCulture))));
                        }

                        // Sets the pause between passes. It also bounds how long a stop request
                        // waits, since the flag is read only at the top of the loop.
                        Thread.Sleep(50);
                    }

                    // After a normal loop exit the client disconnects here; after an exception
                    // the catch below does it.
                    modbusClient.Disconnect();
                }
                else
                {
                    // Shown from the worker thread. The test ends here without retrying.
                    MessageBox.Show("Connect Error!");
                }
            }
            catch (Exception ex)
            {
                // Any failure inside the loop, such as a bad slot name or a lost connection, ends
                // this test thread after the connection is closed and the message is shown.
                modbusClient?.Disconnect();
                MessageBox.Show(("Test WireForward Alive Error: \n" + ex.Message));
            }
        }

        /// <summary>
        /// Wire-backward counterpart of the wire-forward click. It runs the same sequence with
        /// IO_WireBackward, expressions Variables[4] and Variables[5], and the
        /// TestWireBackward_Modbus worker.
        /// </summary>
        private void TestWireBackward_Click(object sender, EventArgs e)
        {
            if (TMNodeEditor != null)             // 如果有連線才做事
            {
                try
                {
                    // Same tri-state rule: true sets, null clears, false leaves output i as it
                    // was.
                    for (int i = 0; i < 16; i++)
                    {
                        if (Main.IO_WireBackward[i].IO_Value == true)
                        {
                            TMNodeEditor.IOProvider.WriteDigitOutput(IO_TYPE.DO, 0, i, true);
                        }
                        else if (Main.IO_WireBackward[i].IO_Value == null)
                        {
                            TMNodeEditor.IOProvider.WriteDigitOutput(IO_TYPE.DO, 0, i, false);
                        }
                    }

                    // The voltage expression comes from Variables[4]. Example:
                    // "var_Weld_VoltageTarget1-1" with a target of 20 becomes "20-1" and gives 19.
                    string s_VoltageOutput = Main.Variables[4].Var_Data.Replace("var_Weld_VoltageTarget1", UserControl1.fWeld_VoltageTarget1.ToString(CultureInfo.InvariantCulture));
                    String x = new System.Data.DataTable().Compute(s_VoltageOutput, null).ToString();     // 計算運算式
                    UserControl1.fWeld_VoltageOutput1 = float.Parse(x); // 轉換為浮點數

                    // The current expression comes from Variables[5]. A failure here leaves the
                    // voltage output updated but not published.
                    string s_CurrentOutput = Main.Variables[5].Var_Data.Replace("var_Weld_CurrentTarget1", UserControl1.fWeld_CurrentTarget1.ToString(CultureInfo.InvariantCulture));
                    String y = new System.Data.DataTable().Compute(s_CurrentOutput, null).ToString();     // 計算運算式
                    UserControl1.fWeld_CurrentOutput1 = float.Parse(y); // 轉換為浮點數

                    List<string[]> Target_List = new List<string[]>();
                    string[] l11 = new string[2] { "var_Weld_VoltageOutput1", UserControl1.fWeld_VoltageOutput1.ToString(CultureInfo.InvariantCulture) };
                    string[] l12 = new string[2] { "var_Weld_CurrentOutput1", UserControl1.fWeld_CurrentOutput1.ToString(CultureInfo.InvariantCulture) };
                    Target_List.Add(l11);
                    Target_List.Add(l12);
                    // The same two output variables are written by every test, so the last test
                    // run decides their values.
                    TMNodeEditor.VariableProvider.ChangeProjectVariableValue(Target_List);
                }
                catch (Exception ex)
                {
                    // The Modbus thread is still started after this message.
                    MessageBox.Show(("Test WireBackward Error: \n" + ex.Message));
                }
            }
            // The worker reads the address from this shared static.
            UserControl1.regIP = TB_Modbus.Text;
            // 創建一個新的執行緒
            Thread TestWireBackward_Alive = new Thread(TestWireBackward_Modbus);
            // testModbusThread is shared by all tests, so starting the backward test also stops a
            // running forward, gas or arc loop before its own starts.
            UserControl1.bTestModbus = false;
            testModbusThread?.Join();
            testModbusThread = TestWireBackward_Alive;
            // Re-armed only after the old loop has ended.
            UserControl1.bTestModbus = true;

            // 啟動新的執行緒
            TestWireBackward_Alive.Start();
        }

        /// <summary>
        /// Worker for the wire-backward test. Its loop matches TestWireForward_Modbus but reads the
        /// Variables_WireBackward slots.
        /// </summary>
        private void TestWireBackward_Modbus()
        {
            ModbusClient modbusClient = null;
            try
            {
                // 開啟與 Modbus TCP 伺服器的連接
                modbusClient = new ModbusClient(UserControl1.regIP, 502);
                modbusClient.Connect();
                bool bConnectionRet = modbusClient.Connected;
                Thread.Sleep(30);
                if (bConnectionRet == true)
                {
                    while (UserControl1.bTestModbus)
                    {
                        // Same slot rule: "-1" skips the slot, otherwise the name indexes
                        // ModbusSetting.
                        if (Main.Variables_WireBackward[0].Var_Name != "-1")
                        {
                            int i1 = Convert.ToInt16(Main.Variables_WireBackward[0].Var_Name);
                            // Rounding uses Math.Round, which rounds halves to even. Example: data
                            // "3" with ScaleMul 2 and ScaleAdd 0.5 gives 6.5, which is written as
                            // 6.
                            if (Main.ModbusSetting[i1].Modbus_Type == 0)
                                modbusClient.WriteSingleRegister(Main.ModbusSetting[i1].Modbus_Address, (ushort)Math.Round(Convert.ToSingle(Main.Variables_WireBackward[0].Var_Data, CultureInfo.InvariantCulture) * Main.ModbusSetting[i1].Modbus_ScaleMul + Main.ModbusSetting[i1].Modbus_ScaleAdd));
                            else if (Main.ModbusSetting[i1].Modbus_Type == 1)
                                modbusClient.WriteSingleCoil(Main.ModbusSetting[i1].Modbus_Address, Convert.ToBoolean((int)Math.Round(Convert.ToSingle(Main.Variables_WireBackward[0].Var_Data, CultureInfo.InvariantCulture))));
                        }
                        // Slots 1 to 4 follow the same mapping, each through its own ModbusSetting
                        // entry.
                        if (Main.Variables_WireBackward[1].Var_Name != "-1")
                        {
                            int i1 = Convert.ToInt16(Main.Variables_WireBackward[1].Var_Name);
                            if (Main.ModbusSetting[i1].Modbus_Type == 0)
                                modbusClient.WriteSingleRegister(Main.ModbusSetting[i1].Modbus_Address, (ushort)Math.Round(Convert.ToSingle(Main.Variables_WireBackward[1].Var_Data, CultureInfo.InvariantCulture) * Main.ModbusSetting[i1].Modbus_ScaleMul + Main.ModbusSetting[i1].Modbus_ScaleAdd));
                            else if (Main.ModbusSetting[i1].Modbus_Type == 1)
                                modbusClient.WriteSingleCoil(Main.ModbusSetting[i1].Modbus_Address, Convert.ToBoolean((int)Math.Round(Convert.ToSingle(Main.Variables_WireBackward[1].Var_Data, CultureInfo.InvariantCulture))));
                        }
                        if (Main.Variables_WireBackward[2].Var_Name != "-1")
                        {
                            int i1 = Convert.ToInt16(Main.Variables_WireBackward[2].Var_Name);
                            if (Main.ModbusSetting[i1].Modbus_Type == 0)
                                modbusClient.WriteSingleRegister(Main.ModbusSetting[i1].Modbus_Address, (ushort)Math.Round(Convert.ToSingle(Main.Variables_WireBackward[2].Var_Data, CultureInfo.InvariantCulture) * Main.ModbusSetting[i1].Modbus_ScaleMul + Main.ModbusSetting[i1].Modbus_ScaleAdd));
                            else if (Main.ModbusSetting[i1].Modbus_Type == 1)
                                modbusClient.WriteSingleCoil(Main.ModbusSetting[i1].Modbus_Address, Convert.ToBoolean((int)Math.Round(Convert.ToSingle(Main.Variables_WireBackward[2].Var_Data, CultureInfo.InvariantCulture))));
                        }
                        if (Main.Variables_WireBackward[3].Var_Name != "-1")
                        {
                            int i1 = Convert.ToInt16(Main.Variables_WireBackward[3].Var_Name);
                            if (Main.ModbusSetting[i1].Modbus_Type == 0)
                                modbusClient.WriteSingleRegister(Main.ModbusSetting[i1].Modbus_Address, (ushort)Math.Round(Convert.ToSingle(Main.Variables_WireBackward[3].Var_Data, CultureInfo.InvariantCulture) * Main.ModbusSetting[i1].Modbus_ScaleMul + Main.ModbusSetting[i1].Modbus_ScaleAdd));
                            else if (Main.ModbusSetting[i1].Modbus_Type == 1)
                                modbusClient.WriteSingleCoil(Main.ModbusSetting[i1].Modbus_Address, Convert.ToBoolean((int)Math.Round(Convert.ToSingle(Main.Variables_WireBackward[3].Var_Data, CultureInfo.InvariantCulture))));
                        }
                        if (Main.Variables_WireBackward[4].Var_Name != "-1")
                        {
                            int i1 = Convert.ToInt16(Main.Variables_WireBackward[4].Var_Name);
                            if (Main.ModbusSetting[i1].Modbus_Type == 0)
                                modbusClient.WriteSingleRegister(Main.ModbusSetting[i1].Modbus_Address, (ushort)Math.Round(Convert.ToSingle(Main.Variables_WireBackward[4].Var_Data, CultureInfo.InvariantCulture) * Main.ModbusSetting[i1].Modbus_ScaleMul + Main.ModbusSetting[i1].Modbus_ScaleAdd));
                            else if (Main.ModbusSetting[i1].Modbus_Type == 1)
                                modbusClient.WriteSingleCoil(Main.ModbusSetting[i1].Modbus_Address, Convert.ToBoolean((int)Math.Round(Convert.ToSingle(Main.Variables_WireBackward[4].Var_Data, CultureInfo.InvariantCulture))));
                        }

                        // Same 50 ms cycle as the forward loop.
                        Thread.Sleep(50);
                    }

                    // Reached only after the flag is cleared and the loop exits normally.
                    modbusClient.Disconnect();
                }
                else
                {
                    // The connection was not reported, so the worker ends.
                    MessageBox.Show("Connect Error!");
                }
            }
            catch (Exception ex)
            {
                // Runs after a failed connect or a failed write, before the message is shown.
                modbusClient?.Disconnect();
                MessageBox.Show(("Test WireBackward Alive Error: \n" + ex.Message));
            }
        }

        /// <summary>
        /// Gas test. It runs the same sequence with the IO_Gas table, expressions Variables[8] and
        /// Variables[9], and the TestGas_Modbus worker.
        /// </summary>
        private void TestGas_Click(object sender, EventArgs e)
        {
            if (TMNodeEditor != null)             // 如果有連線才做事
            {
                try
                {
                    // True sets output i, null clears it, and false leaves it unchanged.
                    for (int i = 0; i < 16; i++)
                    {
                        if (Main.IO_Gas[i].IO_Value == true)
                        {
                            TMNodeEditor.IOProvider.WriteDigitOutput(IO_TYPE.DO, 0, i, true);
                        }
                        else if (Main.IO_Gas[i].IO_Value == null)
                        {
                            TMNodeEditor.IOProvider.WriteDigitOutput(IO_TYPE.DO, 0, i, false);
                        }
                    }

                    // Voltage placeholder substitution as in the other tests, here from
                    // Variables[8].
                    string s_VoltageOutput = Main.Variables[8].Var_Data.Replace("var_Weld_VoltageTarget1", UserControl1.fWeld_VoltageTarget1.ToString(CultureInfo.InvariantCulture));
                    String x = new System.Data.DataTable().Compute(s_VoltageOutput, null).ToString();     // 計算運算式
                    UserControl1.fWeld_VoltageOutput1 = float.Parse(x); // 轉換為浮點數

                    // Current expression from Variables[9]. If it throws, the voltage output is
                    // already updated but nothing is published.
                    string s_CurrentOutput = Main.Variables[9].Var_Data.Replace("var_Weld_CurrentTarget1", UserControl1.fWeld_CurrentTarget1.ToString(CultureInfo.InvariantCulture));
                    String y = new System.Data.DataTable().Compute(s_CurrentOutput, null).ToString();     // 計算運算式
                    UserControl1.fWeld_CurrentOutput1 = float.Parse(y); // 轉換為浮點數

                    List<string[]> Target_List = new List<string[]>();
                    string[] l11 = new string[2] { "var_Weld_VoltageOutput1", UserControl1.fWeld_VoltageOutput1.ToString(CultureInfo.InvariantCulture) };
                    string[] l12 = new string[2] { "var_Weld_CurrentOutput1", UserControl1.fWeld_CurrentOutput1.ToString(CultureInfo.InvariantCulture) };
                    Target_List.Add(l11);
                    Target_List.Add(l12);
                    // Publishes both outputs to the project in one call.
                    TMNodeEditor.VariableProvider.ChangeProjectVariableValue(Target_List);
                }
                catch (Exception ex)
                {
                    // After this message, the Modbus thread below is still started.
                    MessageBox.Show(("Test Gas Error: \n" + ex.Message));
                }
            }
            // Captured before the thread starts, for the worker to read.
            UserControl1.regIP = TB_Modbus.Text;
            // 創建一個新的執行緒
            Thread TestGas_Alive = new Thread(TestGas_Modbus);
            // Stops and joins any running test loop, then re-arms the flag for the new gas worker.
            UserControl1.bTestModbus = false;
            testModbusThread?.Join();
            testModbusThread = TestGas_Alive;
            UserControl1.bTestModbus = true;

            // 啟動新的執行緒
            TestGas_Alive.Start();
        }

        /// <summary>
        /// Worker for the gas test. It uses the same connect, loop and disconnect sequence over the
        /// Variables_Gas slots.
        /// </summary>
        private void TestGas_Modbus()
        {
            ModbusClient modbusClient = null;
            try
            {
                // 開啟與 Modbus TCP 伺服器的連接
                modbusClient = new ModbusClient(UserControl1.regIP, 502);
                modbusClient.Connect();
                bool bConnectionRet = modbusClient.Connected;
                Thread.Sleep(30);
                if (bConnectionRet == true)
                {
                    while (UserControl1.bTestModbus)
                    {
                        // A "-1" name skips the slot. Otherwise the name is parsed as an index
                        // into ModbusSetting.
                        if (Main.Variables_Gas[0].Var_Name != "-1")
                        {
                            int i1 = Convert.ToInt16(Main.Variables_Gas[0].Var_Name);
                            // Register value is data*ScaleMul+ScaleAdd rounded to ushort. A coil
                            // is true for any non-zero rounded data.
                            if (Main.ModbusSetting[i1].Modbus_Type == 0)
                                modbusClient.WriteSingleRegister(Main.ModbusSetting[i1].Modbus_Address, (ushort)Math.Round(Convert.ToSingle(Main.Variables_Gas[0].Var_Data, CultureInfo.InvariantCulture) * Main.ModbusSetting[i1].Modbus_ScaleMul + Main.ModbusSetting[i1].Modbus_ScaleAdd));
                            else if (Main.ModbusSetting[i1].Modbus_Type == 1)
                                modbusClient.WriteSingleCoil(Main.ModbusSetting[i1].Modbus_Address, Convert.ToBoolean((int)Math.Round(Convert.ToSingle(Main.Variables_Gas[0].Var_Data, CultureInfo.InvariantCulture))));
                        }
                        // Slots 1 to 4 repeat the mapping with their own settings entries.
                        if (Main.Variables_Gas[1].Var_Name != "-1")
                        {
                            int i1 = Convert.ToInt16(Main.Variables_Gas[1].Var_Name);
                            if (Main.ModbusSetting[i1].Modbus_Type == 0)
                                modbusClient.WriteSingleRegister(Main.ModbusSetting[i1].Modbus_Address, (ushort)Math.Round(Convert.ToSingle(Main.Variables_Gas[1].Var_Data, CultureInfo.InvariantCulture) * Main.ModbusSetting[i1].Modbus_ScaleMul + Main.ModbusSetting[i1].Modbus_ScaleAdd));
                            else if (Main.ModbusSetting[i1].Modbus_Type == 1)
                                modbusClient.WriteSingleCoil(Main.ModbusSetting[i1].Modbus_Address, Convert.ToBoolean((int)Math.Round(Convert.ToSingle(Main.Variables_Gas[1].Var_Data, CultureInfo.InvariantCulture))));
                        }
                        if (Main.Variables_Gas[2].Var_Name != "-1")
                        {
                            int i1 = Convert.ToInt16(Main.Variables_Gas[2].Var_Name);
                            if (Main.ModbusSetting[i1].Modbus_Type == 0)
                                modbusClient.WriteSingleRegister(Main.ModbusSetting[i1].Modbus_Address, (ushort)Math.Round(Convert.ToSingle(Main.Variables_Gas[2].Var_Data, CultureInfo.InvariantCulture) * Main.ModbusSetting[i1].Modbus_ScaleMul + Main.ModbusSetting[i1].Modbus_ScaleAdd));
                            else if (Main.ModbusSetting[i1].Modbus_Type == 1)
                                modbusClient.WriteSingleCoil(Main.ModbusSetting[i1].Modbus_Address, Convert.ToBoolean((int)Math.Round(Convert.ToSingle(Main.Variables_Gas[2].Var_Data, CultureInfo.InvariantCulture))));
                        }
                        if (Main.Variables_Gas[3].Var_Name != "-1")
                        {
                            int i1 = Convert.ToInt16(Main.Variables_Gas[3].Var_Name);
                            if (Main.ModbusSetting[i1].Modbus_Type == 0)
                                modbusClient.WriteSingleRegister(Main.ModbusSetting[i1].Modbus_Address, (ushort)Math.Round(Convert.ToSingle(Main.Variables_Gas[3].Var_Data, CultureInfo.InvariantCulture) * Main.ModbusSetting[i1].Modbus_ScaleMul + Main.ModbusSetting[i1].Modbus_ScaleAdd));
                            else if (Main.ModbusSetting[i1].Modbus_Type == 1)
                                modbusClient.WriteSingleCoil(Main.ModbusSetting[i1].Modbus_Address, Convert.ToBoolean((int)Math.Round(Convert.ToSingle(Main.Variables_Gas[3].Var_Data, CultureInfo.InvariantCulture))));
                        }
                        if (Main.Variables_Gas[4].Var_Name != "-1")
                        {
                            int i1 = Convert.ToInt16(Main.Variables_Gas[4].Var_Name);
                            if (Main.ModbusSetting[i1].Modbus_Type == 0)
                                modbusClient.WriteSingleRegister(Main.ModbusSetting[i1].Modbus_Address, (ushort)Math.Round(Convert.ToSingle(Main.Variables_Gas[4].Var_Data, CultureInfo.InvariantCulture) * Main.ModbusSetting[i1].Modbus_ScaleMul + Main.ModbusSetting[i1].Modbus_ScaleAdd));
                            else if (Main.ModbusSetting[i1].Modbus_Type == 1)
                                modbusClient.WriteSingleCoil(Main.ModbusSetting[i1].Modbus_Address, Convert.ToBoolean((int)Math.Round(Convert.ToSingle(Main.Variables_Gas[4].Var_Data, CultureInfo.InvariantCulture))));
                        }

                        // The pause between passes, and the upper part of the wait seen by a stop
                        // request.
                        Thread.Sleep(50);
                    }

                    // Disconnects after a normal loop exit.
                    modbusClient.Disconnect();
                }
                else
                {
                    // No loop runs when the connection was not reported.
                    MessageBox.Show("Connect Error!");
                }
            }
            catch (Exception ex)
            {
                // Closes the connection, if one was created, before the message.
                modbusClient?.Disconnect();
                MessageBox.Show(("Test Gas Alive Error: \n" + ex.Message));
            }
        }

        /// <summary>
        /// Arc test. It writes the IO_ArcTrigger_On table, evaluates Variables[12] and
        /// Variables[13], publishes both outputs, then applies the IO_GasArcOn table. Finally it
        /// starts the TestArc_Modbus worker, as the other tests do. An exception in any robot-side
        /// step skips the steps after it, including the gas table.
        /// </summary>
        private void TestArc_Click(object sender, EventArgs e)
        {
            if (TMNodeEditor != null)             // 如果有連線才做事
            {
                try
                {
                    // Trigger outputs use the tri-state rule: true sets, null clears, false leaves
                    // the output unchanged.
                    for (int i = 0; i < 16; i++)
                    {
                        if (Main.IO_ArcTrigger_On[i].IO_Value == true)
                        {
                            TMNodeEditor.IOProvider.WriteDigitOutput(IO_TYPE.DO, 0, i, true);
                        }
                        else if (Main.IO_ArcTrigger_On[i].IO_Value == null)
                        {
                            TMNodeEditor.IOProvider.WriteDigitOutput(IO_TYPE.DO, 0, i, false);
                        }
                    }

                    // Voltage expression from Variables[12], with the target substituted in
                    // invariant culture.
                    string s_VoltageOutput = Main.Variables[12].Var_Data.Replace("var_Weld_VoltageTarget1", UserControl1.fWeld_VoltageTarget1.ToString(CultureInfo.InvariantCulture));
                    String x = new System.Data.DataTable().Compute(s_VoltageOutput, null).ToString();     // 計算運算式
                    UserControl1.fWeld_VoltageOutput1 = float.Parse(x); // 轉換為浮點數

                    // Current expression from Variables[13]. A failure here skips both the
                    // publishing and the gas table.
                    string s_CurrentOutput = Main.Variables[13].Var_Data.Replace("var_Weld_CurrentTarget1", UserControl1.fWeld_CurrentTarget1.ToString(CultureInfo.InvariantCulture));
                    String y = new System.Data.DataTable().Compute(s_CurrentOutput, null).ToString();     // 計算運算式
                    UserControl1.fWeld_CurrentOutput1 = float.Parse(y); // 轉換為浮點數

                    List<string[]> Target_List = new List<string[]>();
                    string[] l11 = new string[2] { "var_Weld_VoltageOutput1", UserControl1.fWeld_VoltageOutput1.ToString(CultureInfo.InvariantCulture) };
                    string[] l12 = new string[2] { "var_Weld_CurrentOutput1", UserControl1.fWeld_CurrentOutput1.ToString(CultureInfo.InvariantCulture) };
                    Target_List.Add(l11);
                    Target_List.Add(l12);
                    // The output variables are published before any gas output is written.
                    TMNodeEditor.VariableProvider.ChangeProjectVariableValue(Target_List);

                    // IO氣體開啟
                    for (int i = 0; i < 16; i++)
                    {
                        // This table is applied after the trigger table, so where both mark the
                        // same output, this one wins. Example: IO_ArcTrigger_On[3] true with
                        // IO_GasArcOn[3] null leaves output 3 low. With IO_GasArcOn[3] false,
                        // output 3 stays high.
                        if (Main.IO_GasArcOn[i].IO_Value == true)
                        {
                            TMNodeEditor.IOProvider.WriteDigitOutput(IO_TYPE.DO, 0, i, true);
                        }
                        else if (Main.IO_GasArcOn[i].IO_Value == null)
                        {
                            TMNodeEditor.IOProvider.WriteDigitOutput(IO_TYPE.DO, 0, i, false);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Reported on the UI thread; the Modbus worker still starts afterwards.
                    MessageBox.Show(("Test Arc Error: \n" + ex.Message));
                }

            }
            // The worker reads the address from this shared static.
            UserControl1.regIP = TB_Modbus.Text;
            // 創建一個新的執行緒
            Thread TestArc_Alive = new Thread(TestArc_Modbus);
            // Any earlier test loop that is still running is stopped and waited for first.
            UserControl1.bTestModbus = false;
            testModbusThread?.Join();
            testModbusThread = TestArc_Alive;
            // Set only after the earlier loop has ended.
            UserControl1.bTestModbus = true;

            // 啟動新的執行緒
            TestArc_Alive.Start();
        }
    }
}
