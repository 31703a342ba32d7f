/*
 * Copies the selections of four groups of ten combo boxes into the Var_Name strings of four arrays
 * on Main (wire forward, wire backward, gas and arc gas). Each handler fires on a selection change
 * but rewrites all ten entries of its array from the current boxes, so the array always mirrors
 * every box in the group, not just the one that changed. All four handlers only write while
 * UserControl1.bInitialWeldingModbus is true. Each target array must hold at least ten entries, or
 * the first out-of-range write throws IndexOutOfRangeException.
 */
using System.Windows;
using System.Windows.Controls;

namespace WeldNode
{
    /// <summary>
    /// Page_Other.xaml 的互動邏輯
    /// </summary>
    public partial class Page_Other : UserControl
    {
        /// <summary>
        /// Handles a selection change on any of the ten wire-forward boxes; which box raised the
        /// event has no effect on the result.
        /// </summary>
        private void cbSetting_WF_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // While the flag is false, selection changes are ignored and Variables_WireForward
            // keeps whatever names it held before.
            if (UserControl1.bInitialWeldingModbus)
            {
                // Slots 0–4 take the E1–E5 boxes in order. Each slot stores the selected index as
                // decimal text, or "-1" when nothing is selected. For example, picking the fourth
                // item in cbSetting_WFE1 stores "3" in slot 0.
                Main.Variables_WireForward[0].Var_Name = cbSetting_WFE1.SelectedIndex != -1 ? cbSetting_WFE1.SelectedIndex.ToString() : "-1";
                Main.Variables_WireForward[1].Var_Name = cbSetting_WFE2.SelectedIndex != -1 ? cbSetting_WFE2.SelectedIndex.ToString() : "-1";
                Main.Variables_WireForward[2].Var_Name = cbSetting_WFE3.SelectedIndex != -1 ? cbSetting_WFE3.SelectedIndex.ToString() : "-1";
                Main.Variables_WireForward[3].Var_Name = cbSetting_WFE4.SelectedIndex != -1 ? cbSetting_WFE4.SelectedIndex.ToString() : "-1";
                Main.Variables_WireForward[4].Var_Name = cbSetting_WFE5.SelectedIndex != -1 ? cbSetting_WFE5.SelectedIndex.ToString() : "-1";

                // Slots 5–9 take the D1–D5 boxes, so a box's slot is its number plus 4. For
                // example, index 2 in cbSetting_WFD3 becomes "2" in slot 7.
                Main.Variables_WireForward[5].Var_Name = cbSetting_WFD1.SelectedIndex != -1 ? cbSetting_WFD1.SelectedIndex.ToString() : "-1";
                Main.Variables_WireForward[6].Var_Name = cbSetting_WFD2.SelectedIndex != -1 ? cbSetting_WFD2.SelectedIndex.ToString() : "-1";
                Main.Variables_WireForward[7].Var_Name = cbSetting_WFD3.SelectedIndex != -1 ? cbSetting_WFD3.SelectedIndex.ToString() : "-1";
                Main.Variables_WireForward[8].Var_Name = cbSetting_WFD4.SelectedIndex != -1 ? cbSetting_WFD4.SelectedIndex.ToString() : "-1";
                Main.Variables_WireForward[9].Var_Name = cbSetting_WFD5.SelectedIndex != -1 ? cbSetting_WFD5.SelectedIndex.ToString() : "-1";
            }
        }

        /// <summary>
        /// Does the same work as the wire-forward handler, for the wire-backward boxes and
        /// Variables_WireBackward.
        /// </summary>
        private void cbSetting_WB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (UserControl1.bInitialWeldingModbus)
            {
                // The E1–E5 boxes fill slots 0–4 with the selected index as text, or "-1" when
                // nothing is selected.
                Main.Variables_WireBackward[0].Var_Name = cbSetting_WBE1.SelectedIndex != -1 ? cbSetting_WBE1.SelectedIndex.ToString() : "-1";
                Main.Variables_WireBackward[1].Var_Name = cbSetting_WBE2.SelectedIndex != -1 ? cbSetting_WBE2.SelectedIndex.ToString() : "-1";
                Main.Variables_WireBackward[2].Var_Name = cbSetting_WBE3.SelectedIndex != -1 ? cbSetting_WBE3.SelectedIndex.ToString() : "-1";
                Main.Variables_WireBackward[3].Var_Name = cbSetting_WBE4.SelectedIndex != -1 ? cbSetting_WBE4.SelectedIndex.ToString() : "-1";
                Main.Variables_WireBackward[4].Var_Name = cbSetting_WBE5.SelectedIndex != -1 ? cbSetting_WBE5.SelectedIndex.ToString() : "-1";

                // The D1–D5 boxes fill slots 5–9. If any Var_Name is read elsewhere, it must keep
                // this order: E boxes before D boxes.
                Main.Variables_WireBackward[5].Var_Name = cbSetting_WBD1.SelectedIndex != -1 ? cbSetting_WBD1.SelectedIndex.ToString() : "-1";
                Main.Variables_WireBackward[6].Var_Name = cbSetting_WBD2.SelectedIndex != -1 ? cbSetting_WBD2.SelectedIndex.ToString() : "-1";
                Main.Variables_WireBackward[7].Var_Name = cbSetting_WBD3.SelectedIndex != -1 ? cbSetting_WBD3.SelectedIndex.ToString() : "-1";
                Main.Variables_WireBackward[8].Var_Name = cbSetting_WBD4.SelectedIndex != -1 ? cbSetting_WBD4.SelectedIndex.ToString() : "-1";
                Main.Variables_WireBackward[9].Var_Name = cbSetting_WBD5.SelectedIndex != -1 ? cbSetting_WBD5.SelectedIndex.ToString() : "-1";
            }
        }

        /// <summary>
        /// Maps the ten gas boxes into Variables_Gas, under the same flag gate and slot layout as
        /// the wire handlers.
        /// </summary>
        private void cbSetting_Gas_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (UserControl1.bInitialWeldingModbus)
            {
                // The GasOn1–GasOn5 boxes go to slots 0–4. An empty selection is stored as "-1"
                // rather than left unchanged.
                Main.Variables_Gas[0].Var_Name = cbSetting_GasOn1.SelectedIndex != -1 ? cbSetting_GasOn1.SelectedIndex.ToString() : "-1";
                Main.Variables_Gas[1].Var_Name = cbSetting_GasOn2.SelectedIndex != -1 ? cbSetting_GasOn2.SelectedIndex.ToString() : "-1";
                Main.Variables_Gas[2].Var_Name = cbSetting_GasOn3.SelectedIndex != -1 ? cbSetting_GasOn3.SelectedIndex.ToString() : "-1";
                Main.Variables_Gas[3].Var_Name = cbSetting_GasOn4.SelectedIndex != -1 ? cbSetting_GasOn4.SelectedIndex.ToString() : "-1";
                Main.Variables_Gas[4].Var_Name = cbSetting_GasOn5.SelectedIndex != -1 ? cbSetting_GasOn5.SelectedIndex.ToString() : "-1";

                // The GasOff1–GasOff5 boxes go to slots 5–9. For example, index 0 in
                // cbSetting_GasOff5 sets slot 9 to "0".
                Main.Variables_Gas[5].Var_Name = cbSetting_GasOff1.SelectedIndex != -1 ? cbSetting_GasOff1.SelectedIndex.ToString() : "-1";
                Main.Variables_Gas[6].Var_Name = cbSetting_GasOff2.SelectedIndex != -1 ? cbSetting_GasOff2.SelectedIndex.ToString() : "-1";
                Main.Variables_Gas[7].Var_Name = cbSetting_GasOff3.SelectedIndex != -1 ? cbSetting_GasOff3.SelectedIndex.ToString() : "-1";
                Main.Variables_Gas[8].Var_Name = cbSetting_GasOff4.SelectedIndex != -1 ? cbSetting_GasOff4.SelectedIndex.ToString() : "-1";
                Main.Variables_Gas[9].Var_Name = cbSetting_GasOff5.SelectedIndex != -1 ? cbSetting_GasOff5.SelectedIndex.ToString() : "-1";
            }
        }

        /// <summary>
        /// Maps the ten arc-gas boxes into Variables_ArcGas, under the same flag gate and slot
        /// layout as the gas handler.
        /// </summary>
        private void cbSetting_ArcGas_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (UserControl1.bInitialWeldingModbus)
            {
                // The ArcGasOn1–ArcGasOn5 boxes go to slots 0–4.
                Main.Variables_ArcGas[0].Var_Name = cbSetting_ArcGasOn1.SelectedIndex != -1 ? cbSetting_ArcGasOn1.SelectedIndex.ToString() : "-1";
                Main.Variables_ArcGas[1].Var_Name = cbSetting_ArcGasOn2.SelectedIndex != -1 ? cbSetting_ArcGasOn2.SelectedIndex.ToString() : "-1";
                Main.Variables_ArcGas[2].Var_Name = cbSetting_ArcGasOn3.SelectedIndex != -1 ? cbSetting_ArcGasOn3.SelectedIndex.ToString() : "-1";
                Main.Variables_ArcGas[3].Var_Name = cbSetting_ArcGasOn4.SelectedIndex != -1 ? cbSetting_ArcGasOn4.SelectedIndex.ToString() : "-1";
                Main.Variables_ArcGas[4].Var_Name = cbSetting_ArcGasOn5.SelectedIndex != -1 ? cbSetting_ArcGasOn5.SelectedIndex.ToString() : "-1";

                // The ArcGasOff1–ArcGasOff5 boxes go to slots 5–9. For example, no selection in
                // cbSetting_ArcGasOff2 sets slot 6 to "-1".
                Main.Variables_ArcGas[5].Var_Name = cbSetting_ArcGasOff1.SelectedIndex != -1 ? cbSetting_ArcGasOff1.SelectedIndex.ToString() : "-1";
                Main.Variables_ArcGas[6].Var_Name = cbSetting_ArcGasOff2.SelectedIndex != -1 ? cbSetting_ArcGasOff2.SelectedIndex.ToString() : "-1";
                Main.Variables_ArcGas[7].Var_Name = cbSetting_ArcGasOff3.SelectedIndex != -1 ? cbSetting_ArcGasOff3.SelectedIndex.ToString() : "-1";
                Main.Variables_ArcGas[8].Var_Name = cbSetting_ArcGasOff4.SelectedIndex != -1 ? cbSetting_ArcGasOff4.SelectedIndex.ToString() : "-1";
                Main.Variables_ArcGas[9].Var_Name = cbSetting_ArcGasOff5.SelectedIndex != -1 ? cbSetting_ArcGasOff5.SelectedIndex.ToString() : "-1";
            }
        }
    }
}
