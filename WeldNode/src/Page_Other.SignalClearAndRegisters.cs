/*
 * Keeps an operator page's signal settings and Modbus register grid in step with the shared lists
 * on Main and UserControl1. A reset handler matches the clicked button's Name to one entry in one
 * of five Main variable lists. It writes "0" to that entry, clears the paired combo box and shows
 * the new value in the paired text box. The grid handlers read a 1-based row number from the
 * button's Tag. Main.ModbusSetting is the working copy shown in the grid, and
 * UserControl1.regModbus is the committed copy: Edit and Cancel reload every working row from
 * regModbus, while Confirm rebuilds regModbus from the working rows.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Timers;

namespace WeldNode
{
    public partial class Page_Other : UserControl
    {

        /// <summary>
        /// Resets one signal slot to "0", chosen only by the clicked button's Name. Each branch
        /// does three things: it sets the paired combo box to SelectedIndex -1, which in WPF means
        /// no item is selected; it writes "0" into one Var_Data entry; it copies that entry into
        /// the paired text box. A name that matches no branch falls through every test, and nothing
        /// changes.
        /// </summary>
        private void btnSettingCancel_Click(object sender, RoutedEventArgs e)
        {
            // The cast requires the sender to be a Button, or it throws InvalidCastException. The
            // name comparisons below are exact, case-sensitive string equality, so a renamed
            // button in the XAML stops matching silently.
            string _name = ((Button)sender).Name;

            // Every tested name is distinct, so at most one branch runs and the order of the chain
            // does not change the result.
            if (_name == "btnSetting_WFE1")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_WFE1.SelectedIndex = -1;
                // The model is written first and the text box then reads back from it, so the
                // screen shows what Variables_WireForward actually holds rather than a separate
                // literal.
                Main.Variables_WireForward[0].Var_Data = "0";
                txtSetting_WFE1.Text = Main.Variables_WireForward[0].Var_Data;
            }
            else if(_name == "btnSetting_WFE2")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_WFE2.SelectedIndex = -1;
                Main.Variables_WireForward[1].Var_Data = "0";
                txtSetting_WFE2.Text = Main.Variables_WireForward[1].Var_Data;
            }
            else if (_name == "btnSetting_WFE3")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_WFE3.SelectedIndex = -1;
                Main.Variables_WireForward[2].Var_Data = "0";
                txtSetting_WFE3.Text = Main.Variables_WireForward[2].Var_Data;
            }
            else if (_name == "btnSetting_WFE4")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_WFE4.SelectedIndex = -1;
                Main.Variables_WireForward[3].Var_Data = "0";
                txtSetting_WFE4.Text = Main.Variables_WireForward[3].Var_Data;
            }
            else if (_name == "btnSetting_WFE5")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_WFE5.SelectedIndex = -1;
                Main.Variables_WireForward[4].Var_Data = "0";
                txtSetting_WFE5.Text = Main.Variables_WireForward[4].Var_Data;
            }
            else if (_name == "btnSetting_WFD1")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_WFD1.SelectedIndex = -1;
                // Within Variables_WireForward the E group takes slots 0 to 4 and the D group
                // continues at 5 to 9. For example, WFD1 maps to index 5 and WFD5 maps to 9, that
                // is 5 plus the digit minus 1.
                Main.Variables_WireForward[5].Var_Data = "0";
                txtSetting_WFD1.Text = Main.Variables_WireForward[5].Var_Data;
            }
            else if (_name == "btnSetting_WFD2")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_WFD2.SelectedIndex = -1;
                Main.Variables_WireForward[6].Var_Data = "0";
                txtSetting_WFD2.Text = Main.Variables_WireForward[6].Var_Data;
            }
            else if (_name == "btnSetting_WFD3")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_WFD3.SelectedIndex = -1;
                Main.Variables_WireForward[7].Var_Data = "0";
                txtSetting_WFD3.Text = Main.Variables_WireForward[7].Var_Data;
            }
            else if (_name == "btnSetting_WFD4")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_WFD4.SelectedIndex = -1;
                Main.Variables_WireForward[8].Var_Data = "0";
                txtSetting_WFD4.Text = Main.Variables_WireForward[8].Var_Data;
            }
            else if (_name == "btnSetting_WFD5")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_WFD5.SelectedIndex = -1;
                Main.Variables_WireForward[9].Var_Data = "0";
                txtSetting_WFD5.Text = Main.Variables_WireForward[9].Var_Data;
            }
            else if (_name == "btnSetting_WBE1")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_WBE1.SelectedIndex = -1;
                // Variables_WireBackward uses the same layout as the forward list: WBE1 to WBE5
                // map to 0 to 4, and WBD1 to WBD5 map to 5 to 9.
                Main.Variables_WireBackward[0].Var_Data = "0";
                txtSetting_WBE1.Text = Main.Variables_WireBackward[0].Var_Data;
            }
            else if (_name == "btnSetting_WBE2")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_WBE2.SelectedIndex = -1;
                Main.Variables_WireBackward[1].Var_Data = "0";
                txtSetting_WBE2.Text = Main.Variables_WireBackward[1].Var_Data;
            }
            else if (_name == "btnSetting_WBE3")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_WBE3.SelectedIndex = -1;
                Main.Variables_WireBackward[2].Var_Data = "0";
                txtSetting_WBE3.Text = Main.Variables_WireBackward[2].Var_Data;
            }
            else if (_name == "btnSetting_WBE4")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_WBE4.SelectedIndex = -1;
                Main.Variables_WireBackward[3].Var_Data = "0";
                txtSetting_WBE4.Text = Main.Variables_WireBackward[3].Var_Data;
            }
            else if (_name == "btnSetting_WBE5")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_WBE5.SelectedIndex = -1;
                Main.Variables_WireBackward[4].Var_Data = "0";
                txtSetting_WBE5.Text = Main.Variables_WireBackward[4].Var_Data;
            }
            else if (_name == "btnSetting_WBD1")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_WBD1.SelectedIndex = -1;
                // WBD1 is the first of the D group, so it lands at index 5, just after WBE5 at 4.
                Main.Variables_WireBackward[5].Var_Data = "0";
                txtSetting_WBD1.Text = Main.Variables_WireBackward[5].Var_Data;
            }
            else if (_name == "btnSetting_WBD2")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_WBD2.SelectedIndex = -1;
                Main.Variables_WireBackward[6].Var_Data = "0";
                txtSetting_WBD2.Text = Main.Variables_WireBackward[6].Var_Data;
            }
            else if (_name == "btnSetting_WBD3")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_WBD3.SelectedIndex = -1;
                Main.Variables_WireBackward[7].Var_Data = "0";
                txtSetting_WBD3.Text = Main.Variables_WireBackward[7].Var_Data;
            }
            else if (_name == "btnSetting_WBD4")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_WBD4.SelectedIndex = -1;
                Main.Variables_WireBackward[8].Var_Data = "0";
                txtSetting_WBD4.Text = Main.Variables_WireBackward[8].Var_Data;
            }
            else if (_name == "btnSetting_WBD5")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_WBD5.SelectedIndex = -1;
                Main.Variables_WireBackward[9].Var_Data = "0";
                txtSetting_WBD5.Text = Main.Variables_WireBackward[9].Var_Data;
            }
            else if (_name == "btnSetting_ArcTriggerOn1")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_ArcTriggerOn1.SelectedIndex = -1;
                // Variables_ArcTrigger holds three groups of five: On at 0 to 4, End at 5 to 9 and
                // Off at 10 to 14. The index is the group base plus the digit minus 1, so
                // ArcTriggerOn1 maps to 0.
                Main.Variables_ArcTrigger[0].Var_Data = "0";
                txtSetting_ArcTriggerOn1.Text = Main.Variables_ArcTrigger[0].Var_Data;
            }
            else if (_name == "btnSetting_ArcTriggerOn2")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_ArcTriggerOn2.SelectedIndex = -1;
                Main.Variables_ArcTrigger[1].Var_Data = "0";
                txtSetting_ArcTriggerOn2.Text = Main.Variables_ArcTrigger[1].Var_Data;
            }
            else if (_name == "btnSetting_ArcTriggerOn3")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_ArcTriggerOn3.SelectedIndex = -1;
                Main.Variables_ArcTrigger[2].Var_Data = "0";
                txtSetting_ArcTriggerOn3.Text = Main.Variables_ArcTrigger[2].Var_Data;
            }
            else if (_name == "btnSetting_ArcTriggerOn4")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_ArcTriggerOn4.SelectedIndex = -1;
                Main.Variables_ArcTrigger[3].Var_Data = "0";
                txtSetting_ArcTriggerOn4.Text = Main.Variables_ArcTrigger[3].Var_Data;
            }
            else if (_name == "btnSetting_ArcTriggerOn5")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_ArcTriggerOn5.SelectedIndex = -1;
                Main.Variables_ArcTrigger[4].Var_Data = "0";
                txtSetting_ArcTriggerOn5.Text = Main.Variables_ArcTrigger[4].Var_Data;
            }
            else if (_name == "btnSetting_ArcTriggerEnd1")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_ArcTriggerEnd1.SelectedIndex = -1;
                // End group base is 5, so ArcTriggerEnd1 maps to 5 and ArcTriggerEnd5 maps to 9.
                Main.Variables_ArcTrigger[5].Var_Data = "0";
                txtSetting_ArcTriggerEnd1.Text = Main.Variables_ArcTrigger[5].Var_Data;
            }
            else if (_name == "btnSetting_ArcTriggerEnd2")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_ArcTriggerEnd2.SelectedIndex = -1;
                Main.Variables_ArcTrigger[6].Var_Data = "0";
                txtSetting_ArcTriggerEnd2.Text = Main.Variables_ArcTrigger[6].Var_Data;
            }
            else if (_name == "btnSetting_ArcTriggerEnd3")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_ArcTriggerEnd3.SelectedIndex = -1;
                Main.Variables_ArcTrigger[7].Var_Data = "0";
                txtSetting_ArcTriggerEnd3.Text = Main.Variables_ArcTrigger[7].Var_Data;
            }
            else if (_name == "btnSetting_ArcTriggerEnd4")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_ArcTriggerEnd4.SelectedIndex = -1;
                Main.Variables_ArcTrigger[8].Var_Data = "0";
                txtSetting_ArcTriggerEnd4.Text = Main.Variables_ArcTrigger[8].Var_Data;
            }
            else if (_name == "btnSetting_ArcTriggerEnd5")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_ArcTriggerEnd5.SelectedIndex = -1;
                Main.Variables_ArcTrigger[9].Var_Data = "0";
                txtSetting_ArcTriggerEnd5.Text = Main.Variables_ArcTrigger[9].Var_Data;
            }
            else if (_name == "btnSetting_ArcTriggerOff1")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_ArcTriggerOff1.SelectedIndex = -1;
                // Off group base is 10, so ArcTriggerOff1 maps to 10 and, for example,
                // ArcTriggerOff3 maps to 10 + 3 - 1 = 12.
                Main.Variables_ArcTrigger[10].Var_Data = "0";
                txtSetting_ArcTriggerOff1.Text = Main.Variables_ArcTrigger[10].Var_Data;
            }
            else if (_name == "btnSetting_ArcTriggerOff2")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_ArcTriggerOff2.SelectedIndex = -1;
                Main.Variables_ArcTrigger[11].Var_Data = "0";
                txtSetting_ArcTriggerOff2.Text = Main.Variables_ArcTrigger[11].Var_Data;
            }
            else if (_name == "btnSetting_ArcTriggerOff3")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_ArcTriggerOff3.SelectedIndex = -1;
                Main.Variables_ArcTrigger[12].Var_Data = "0";
                txtSetting_ArcTriggerOff3.Text = Main.Variables_ArcTrigger[12].Var_Data;
            }
            else if (_name == "btnSetting_ArcTriggerOff4")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_ArcTriggerOff4.SelectedIndex = -1;
                Main.Variables_ArcTrigger[13].Var_Data = "0";
                txtSetting_ArcTriggerOff4.Text = Main.Variables_ArcTrigger[13].Var_Data;
            }
            else if (_name == "btnSetting_ArcTriggerOff5")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_ArcTriggerOff5.SelectedIndex = -1;
                // ArcTriggerOff5 is the highest slot these handlers touch in Variables_ArcTrigger,
                // which is index 14.
                Main.Variables_ArcTrigger[14].Var_Data = "0";
                txtSetting_ArcTriggerOff5.Text = Main.Variables_ArcTrigger[14].Var_Data;
            }
            else if (_name == "btnSetting_ArcCheckOn1")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_ArcCheckOn1.SelectedIndex = -1;
                // Variables_ArcCheck has two groups of five: On at 0 to 4 and Off at 5 to 9.
                Main.Variables_ArcCheck[0].Var_Data = "0";
                txtSetting_ArcCheckOn1.Text = Main.Variables_ArcCheck[0].Var_Data;
            }
            else if (_name == "btnSetting_ArcCheckOn2")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_ArcCheckOn2.SelectedIndex = -1;
                Main.Variables_ArcCheck[1].Var_Data = "0";
                txtSetting_ArcCheckOn2.Text = Main.Variables_ArcCheck[1].Var_Data;
            }
            else if (_name == "btnSetting_ArcCheckOn3")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_ArcCheckOn3.SelectedIndex = -1;
                Main.Variables_ArcCheck[2].Var_Data = "0";
                txtSetting_ArcCheckOn3.Text = Main.Variables_ArcCheck[2].Var_Data;
            }
            else if (_name == "btnSetting_ArcCheckOn4")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_ArcCheckOn4.SelectedIndex = -1;
                Main.Variables_ArcCheck[3].Var_Data = "0";
                txtSetting_ArcCheckOn4.Text = Main.Variables_ArcCheck[3].Var_Data;
            }
            else if (_name == "btnSetting_ArcCheckOn5")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_ArcCheckOn5.SelectedIndex = -1;
                Main.Variables_ArcCheck[4].Var_Data = "0";
                txtSetting_ArcCheckOn5.Text = Main.Variables_ArcCheck[4].Var_Data;
            }
            else if (_name == "btnSetting_ArcCheckOff1")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_ArcCheckOff1.SelectedIndex = -1;
                // ArcCheckOff1 starts the Off group at index 5, and ArcCheckOff5 ends it at 9.
                Main.Variables_ArcCheck[5].Var_Data = "0";
                txtSetting_ArcCheckOff1.Text = Main.Variables_ArcCheck[5].Var_Data;
            }
            else if (_name == "btnSetting_ArcCheckOff2")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_ArcCheckOff2.SelectedIndex = -1;
                Main.Variables_ArcCheck[6].Var_Data = "0";
                txtSetting_ArcCheckOff2.Text = Main.Variables_ArcCheck[6].Var_Data;
            }
            else if (_name == "btnSetting_ArcCheckOff3")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_ArcCheckOff3.SelectedIndex = -1;
                Main.Variables_ArcCheck[7].Var_Data = "0";
                txtSetting_ArcCheckOff3.Text = Main.Variables_ArcCheck[7].Var_Data;
            }
            else if (_name == "btnSetting_ArcCheckOff4")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_ArcCheckOff4.SelectedIndex = -1;
                Main.Variables_ArcCheck[8].Var_Data = "0";
                txtSetting_ArcCheckOff4.Text = Main.Variables_ArcCheck[8].Var_Data;
            }
            else if (_name == "btnSetting_ArcCheckOff5")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_ArcCheckOff5.SelectedIndex = -1;
                Main.Variables_ArcCheck[9].Var_Data = "0";
                txtSetting_ArcCheckOff5.Text = Main.Variables_ArcCheck[9].Var_Data;
            }
            else if (_name == "btnSetting_GasOn1")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_GasOn1.SelectedIndex = -1;
                // Variables_Gas follows the same On/Off split: GasOn1 to GasOn5 map to 0 to 4, and
                // GasOff1 to GasOff5 map to 5 to 9.
                Main.Variables_Gas[0].Var_Data = "0";
                txtSetting_GasOn1.Text = Main.Variables_Gas[0].Var_Data;
            }
            else if (_name == "btnSetting_GasOn2")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_GasOn2.SelectedIndex = -1;
                Main.Variables_Gas[1].Var_Data = "0";
                txtSetting_GasOn2.Text = Main.Variables_Gas[1].Var_Data;
            }
            else if (_name == "btnSetting_GasOn3")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_GasOn3.SelectedIndex = -1;
                Main.Variables_Gas[2].Var_Data = "0";
                txtSetting_GasOn3.Text = Main.Variables_Gas[2].Var_Data;
            }
            else if (_name == "btnSetting_GasOn4")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_GasOn4.SelectedIndex = -1;
                Main.Variables_Gas[3].Var_Data = "0";
                txtSetting_GasOn4.Text = Main.Variables_Gas[3].Var_Data;
            }
            else if (_name == "btnSetting_GasOn5")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_GasOn5.SelectedIndex = -1;
                Main.Variables_Gas[4].Var_Data = "0";
                txtSetting_GasOn5.Text = Main.Variables_Gas[4].Var_Data;
            }
            else if (_name == "btnSetting_GasOff1")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_GasOff1.SelectedIndex = -1;
                // GasOff1 is the first Off slot, index 5.
                Main.Variables_Gas[5].Var_Data = "0";
                txtSetting_GasOff1.Text = Main.Variables_Gas[5].Var_Data;
            }
            else if (_name == "btnSetting_GasOff2")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_GasOff2.SelectedIndex = -1;
                Main.Variables_Gas[6].Var_Data = "0";
                txtSetting_GasOff2.Text = Main.Variables_Gas[6].Var_Data;
            }
            else if (_name == "btnSetting_GasOff3")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_GasOff3.SelectedIndex = -1;
                Main.Variables_Gas[7].Var_Data = "0";
                txtSetting_GasOff3.Text = Main.Variables_Gas[7].Var_Data;
            }
            else if (_name == "btnSetting_GasOff4")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_GasOff4.SelectedIndex = -1;
                Main.Variables_Gas[8].Var_Data = "0";
                txtSetting_GasOff4.Text = Main.Variables_Gas[8].Var_Data;
            }
            else if (_name == "btnSetting_GasOff5")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_GasOff5.SelectedIndex = -1;
                Main.Variables_Gas[9].Var_Data = "0";
                txtSetting_GasOff5.Text = Main.Variables_Gas[9].Var_Data;
            }
            else if (_name == "btnSetting_ArcGasOn1")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_ArcGasOn1.SelectedIndex = -1;
                // Variables_ArcGas uses the same On 0 to 4 and Off 5 to 9 layout as Variables_Gas.
                Main.Variables_ArcGas[0].Var_Data = "0";
                txtSetting_ArcGasOn1.Text = Main.Variables_ArcGas[0].Var_Data;
            }
            else if (_name == "btnSetting_ArcGasOn2")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_ArcGasOn2.SelectedIndex = -1;
                Main.Variables_ArcGas[1].Var_Data = "0";
                txtSetting_ArcGasOn2.Text = Main.Variables_ArcGas[1].Var_Data;
            }
            else if (_name == "btnSetting_ArcGasOn3")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_ArcGasOn3.SelectedIndex = -1;
                Main.Variables_ArcGas[2].Var_Data = "0";
                txtSetting_ArcGasOn3.Text = Main.Variables_ArcGas[2].Var_Data;
            }
            else if (_name == "btnSetting_ArcGasOn4")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_ArcGasOn4.SelectedIndex = -1;
                Main.Variables_ArcGas[3].Var_Data = "0";
                txtSetting_ArcGasOn4.Text = Main.Variables_ArcGas[3].Var_Data;
            }
            else if (_name == "btnSetting_ArcGasOn5")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_ArcGasOn5.SelectedIndex = -1;
                Main.Variables_ArcGas[4].Var_Data = "0";
                txtSetting_ArcGasOn5.Text = Main.Variables_ArcGas[4].Var_Data;
            }
            else if (_name == "btnSetting_ArcGasOff1")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_ArcGasOff1.SelectedIndex = -1;
                // ArcGasOff1 maps to 5 and ArcGasOff5 to 9, the last branch of the chain.
                Main.Variables_ArcGas[5].Var_Data = "0";
                txtSetting_ArcGasOff1.Text = Main.Variables_ArcGas[5].Var_Data;
            }
            else if (_name == "btnSetting_ArcGasOff2")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_ArcGasOff2.SelectedIndex = -1;
                Main.Variables_ArcGas[6].Var_Data = "0";
                txtSetting_ArcGasOff2.Text = Main.Variables_ArcGas[6].Var_Data;
            }
            else if (_name == "btnSetting_ArcGasOff3")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_ArcGasOff3.SelectedIndex = -1;
                Main.Variables_ArcGas[7].Var_Data = "0";
                txtSetting_ArcGasOff3.Text = Main.Variables_ArcGas[7].Var_Data;
            }
            else if (_name == "btnSetting_ArcGasOff4")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_ArcGasOff4.SelectedIndex = -1;
                Main.Variables_ArcGas[8].Var_Data = "0";
                txtSetting_ArcGasOff4.Text = Main.Variables_ArcGas[8].Var_Data;
            }
            else if (_name == "btnSetting_ArcGasOff5")
            {
                //將下拉式選單設定為尚未選取
                cbSetting_ArcGasOff5.SelectedIndex = -1;
                Main.Variables_ArcGas[9].Var_Data = "0";
                txtSetting_ArcGasOff5.Text = Main.Variables_ArcGas[9].Var_Data;
            }
        }

        /// <summary>
        /// Reloads every working grid row from the committed list by position: row i of
        /// Main.ModbusSetting takes title, address, type, ScaleMul and ScaleAdd from
        /// UserControl1.regModbus[i]. Modbus_Num is not copied, so each row keeps its own number.
        /// The loop runs to ModbusSetting.Count, so regModbus must hold at least that many entries.
        /// </summary>
        private void Data_Initial(int index)
        {
            for (int i = 0; i < Main.ModbusSetting.Count; i++)
            {
                // The copy goes by list position, not by Modbus_Num, so both lists must keep their
                // rows in the same order for the right values to line up.
                Main.ModbusSetting[i].Modbus_Title = UserControl1.regModbus[i].Modbus_Title;
                Main.ModbusSetting[i].Modbus_Address = UserControl1.regModbus[i].Modbus_Address;
                Main.ModbusSetting[i].Modbus_Type = UserControl1.regModbus[i].Modbus_Type;
                Main.ModbusSetting[i].Modbus_ScaleMul = UserControl1.regModbus[i].Modbus_ScaleMul;
                Main.ModbusSetting[i].Modbus_ScaleAdd = UserControl1.regModbus[i].Modbus_ScaleAdd;
                // Every row leaves edit mode here. The callers rely on this and then turn the flag
                // back on for at most one row.
                Main.ModbusSetting[i].Modbus_Edit = false;

            }


        }

        /// <summary>
        /// Puts one grid row into edit mode after discarding unsaved changes in all rows. The Tag
        /// is a 1-based row number: Tag "3" selects ModbusSetting[2]. A null Tag throws
        /// NullReferenceException, and non-numeric text throws FormatException from
        /// Convert.ToInt32. Tag "0" gives index -1, which cannot address a row.
        /// </summary>
        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            string tag = ((Button)sender).Tag.ToString();
            int index = Convert.ToInt32(tag);
            // Reloading from regModbus first throws away edits left in any other row. Together
            // with Data_Initial clearing every flag, this means switching straight from one row to
            // another leaves only the new row editable.
            Data_Initial(UserControl1.regMLList - 1);

            // Ends any cell or row edit still open in the DataGrid without committing it, so a
            // pending edit is not written back over the values that were just reloaded.
            Modbus_DataGrid.CancelEdit();
            // This is the only row left with Modbus_Edit true. The subtraction turns the 1-based
            // Tag into a 0-based list index.
            Main.ModbusSetting[index - 1].Modbus_Edit = true;
            // Items.Refresh regenerates the displayed rows, so templates that read Modbus_Edit
            // show the new state for every row, not only the clicked one.
            Modbus_DataGrid.Items.Refresh();
        }

        /// <summary>
        /// Abandons edits by reloading every working row from regModbus. Data_Initial has already
        /// cleared every Modbus_Edit flag, so setting this row's flag to false below adds no
        /// further change. The Tag must parse as a 1-based row number, just as in Edit_Click.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            string tag = ((Button)sender).Tag.ToString();
            int index = Convert.ToInt32(tag);
            // After this call the working rows again match the committed list in every copied
            // field.
            Data_Initial(UserControl1.regMLList - 1);

            // Drops any pending cell edit so the grid does not push an uncommitted value back into
            // a row that was just restored.
            Modbus_DataGrid.CancelEdit();
            Main.ModbusSetting[index - 1].Modbus_Edit = false;
            Modbus_DataGrid.Items.Refresh();
        }

        /// <summary>
        /// Commits the working rows: regModbus is replaced with new Modbus objects built from every
        /// row of Main.ModbusSetting, in the same order. It does not call Data_Initial, so the
        /// edited values are kept rather than reloaded.
        /// </summary>
        private void Confirm_Click(object sender, RoutedEventArgs e)
        {
            string tag = ((Button)sender).Tag.ToString();
            // The Tag is parsed before regModbus is cleared, so a bad Tag throws here and the
            // committed list is left untouched.
            int index = Convert.ToInt32(tag);

            // Clearing and then adding every row leaves regModbus with exactly ModbusSetting.Count
            // entries in the same order. Data_Initial depends on this alignment because it copies
            // by position.
            UserControl1.regModbus.Clear();
            // Each new entry gets the row's Modbus_Num, the five fields Data_Initial copies back,
            // and false as the last constructor argument.
            for (int i = 0; i < Main.ModbusSetting.Count; i++)
                UserControl1.regModbus.Add(new UserControl1.Modbus(Main.ModbusSetting[i].Modbus_Num, Main.ModbusSetting[i].Modbus_Title, Main.ModbusSetting[i].Modbus_Address, Main.ModbusSetting[i].Modbus_Type,
                        Main.ModbusSetting[i].Modbus_ScaleMul, Main.ModbusSetting[i].Modbus_ScaleAdd, false));


            // The grid's own edit is cancelled after the commit. That commit used the values
            // already held in ModbusSetting, not any text still open in a cell.
            Modbus_DataGrid.CancelEdit();
            // Only the clicked row's flag is cleared here. Other rows keep whatever Modbus_Edit
            // value they already had.
            Main.ModbusSetting[index - 1].Modbus_Edit = false;
            // Redraws the rows so the clicked row leaves edit mode on screen.
            Modbus_DataGrid.Items.Refresh();
        }
    }
}
