/*
 * Attaches event handlers to the controls of the Page_Other user control, one subscription per
 * control event, so the code that reacts to user input lives in the handler methods rather than in
 * markup. ConnectLayout does all the wiring and relies on ConnectSettingRow for each repeated row
 * of combo box, cancel button and value text box. Because C# events add a new delegate on every
 * +=, ConnectLayout has to run once per page instance. If it ran twice, each handler would be
 * invoked twice per event.
 */
using System.Dynamic;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace WeldNode
{
    /// <summary>
    /// Page_Other.xaml 的互動邏輯
    /// </summary>
    public partial class Page_Other : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Subscriptions are grouped by settings area: Modbus, arc, gas, wire forward, wire
        /// backward, laser, file, units, language and coordinate choices, file transfer, and the
        /// alive signal. Within each area a Setting button opens the area and a Test button drives
        /// it. Nothing here is unsubscribed, so the handlers stay attached for the lifetime of the
        /// control.
        /// </summary>
        private void ConnectLayout()
        {
            // WPF can raise Loaded and Unloaded more than once if the page is removed from the
            // visual tree and added again. Those handlers may therefore run repeatedly, while the
            // subscriptions themselves are made only once.
            Loaded += UserControl_Loaded;
            Unloaded += UserControl_Unloaded;

            btnSettingModbus.Click += btnSettingModbus_Click;

            btnSettingArc.Click += btnSettingArc_Click;
            // Test buttons use the tunneling Preview events, which are raised before the button's
            // own Click processing. The press goes to one handler and the release to its partner.
            // Both mouse and touch are routed to the same pair, so either input produces a
            // matching down/up sequence.
            btnArc_Test.PreviewMouseLeftButtonDown += TestArc_Click;
            btnArc_Test.PreviewMouseLeftButtonUp += TestArc_MouseUp;
            btnArc_Test.PreviewTouchDown += TestArc_Click;
            btnArc_Test.PreviewTouchUp += TestArc_MouseUp;

            btnSettingGas.Click += btnSettingGas_Click;
            // Same press/release wiring as the arc test button: one handler for down and one for
            // up, shared by mouse and touch.
            btnGas_Test.PreviewMouseLeftButtonDown += TestGas_Click;
            btnGas_Test.PreviewMouseLeftButtonUp += TestGas_MouseUp;
            btnGas_Test.PreviewTouchDown += TestGas_Click;
            btnGas_Test.PreviewTouchUp += TestGas_MouseUp;

            btnSettingWF.Click += btnSettingWF_Click;
            // Wire-forward test follows the same down/up pattern with its own pair of handlers.
            btnWF_Test.PreviewMouseLeftButtonDown += TestWireForward_Click;
            btnWF_Test.PreviewMouseLeftButtonUp += TestWireForward_MouseUp;
            btnWF_Test.PreviewTouchDown += TestWireForward_Click;
            btnWF_Test.PreviewTouchUp += TestWireForward_MouseUp;

            btnSettingWB.Click += btnSettingWB_Click;
            // Wire-backward test follows the same down/up pattern with its own pair of handlers.
            btnWB_Test.PreviewMouseLeftButtonDown += TestWireBackward_Click;
            btnWB_Test.PreviewMouseLeftButtonUp += TestWireBackward_MouseUp;
            btnWB_Test.PreviewTouchDown += TestWireBackward_Click;
            btnWB_Test.PreviewTouchUp += TestWireBackward_MouseUp;

            btnSettingLaser.Click += btnSettingLaser_Click;
            btnSettingLaserTip.Click += btnSettingLaserTip_Click;
            btnSettingFile.Click += btnSettingFile_Click;

            // Only Checked is subscribed for the four unit radio buttons. Selecting one unit
            // raises Checked on that button, and the button losing its check calls nothing. The
            // handler of the newly checked button is therefore the only place a unit change is
            // seen.
            radbtnMetric_mmSec.Checked += radbtnMetric_mmSec_Checked;
            radbtnMetric_cmMin.Checked += radbtnMetric_cmMin_Checked;
            radbtnImperial_inSec.Checked += radbtnImperial_inSec_Checked;
            radbtnImperial_inMin.Checked += radbtnImperial_inMin_Checked;

            // SelectionChanged also fires when SelectedIndex or SelectedItem is set from code.
            // Assigning these combo boxes programmatically, for example while loading stored
            // values, will run the handlers too.
            CB_Language.SelectionChanged += cbLanguage_SelectionChanged;
            CB_Base.SelectionChanged += CB_Base_SelectionChanged;
            CB_Tcp.SelectionChanged += CB_Tcp_SelectionChanged;

            btnBack2OtherPage.Click += btnBack2OtherPage_Click;
            listFileTrans.SelectionChanged += listFileTrans_SelectionChanged;
            btnFileLoad.Click += btnFileLoad_Click;
            // The weld data name box has only a PreviewTextInput handler and no TextChanged
            // handler. Text that arrives by paste or by assignment from code does not pass through
            // this handler.
            tbWeldDataName.PreviewTextInput += tbWeldDataName_PreviewTextInput;
            btnFileUpload.Click += btnFileUpload_Click;

            // Each ConnectSettingRow call wires one row. The five Trigger rows in the On, End and
            // Off groups all share cbSetting_ArcTrigger_SelectionChanged, so that handler sees
            // fifteen combo boxes and can tell them apart only through its sender argument.
            ConnectSettingRow(cbSetting_ArcTriggerOn1, cbSetting_ArcTrigger_SelectionChanged, btnSetting_ArcTriggerOn1, txtSetting_ArcTriggerOn1);
            ConnectSettingRow(cbSetting_ArcTriggerOn2, cbSetting_ArcTrigger_SelectionChanged, btnSetting_ArcTriggerOn2, txtSetting_ArcTriggerOn2);
            ConnectSettingRow(cbSetting_ArcTriggerOn3, cbSetting_ArcTrigger_SelectionChanged, btnSetting_ArcTriggerOn3, txtSetting_ArcTriggerOn3);
            ConnectSettingRow(cbSetting_ArcTriggerOn4, cbSetting_ArcTrigger_SelectionChanged, btnSetting_ArcTriggerOn4, txtSetting_ArcTriggerOn4);
            ConnectSettingRow(cbSetting_ArcTriggerOn5, cbSetting_ArcTrigger_SelectionChanged, btnSetting_ArcTriggerOn5, txtSetting_ArcTriggerOn5);

            // The ten ArcCheck rows, On and Off, share one selection handler.
            ConnectSettingRow(cbSetting_ArcCheckOn1, cbSetting_ArcCheck_SelectionChanged, btnSetting_ArcCheckOn1, txtSetting_ArcCheckOn1);
            ConnectSettingRow(cbSetting_ArcCheckOn2, cbSetting_ArcCheck_SelectionChanged, btnSetting_ArcCheckOn2, txtSetting_ArcCheckOn2);
            ConnectSettingRow(cbSetting_ArcCheckOn3, cbSetting_ArcCheck_SelectionChanged, btnSetting_ArcCheckOn3, txtSetting_ArcCheckOn3);
            ConnectSettingRow(cbSetting_ArcCheckOn4, cbSetting_ArcCheck_SelectionChanged, btnSetting_ArcCheckOn4, txtSetting_ArcCheckOn4);
            ConnectSettingRow(cbSetting_ArcCheckOn5, cbSetting_ArcCheck_SelectionChanged, btnSetting_ArcCheckOn5, txtSetting_ArcCheckOn5);

            // The ten ArcGas rows, On and Off, share one selection handler.
            ConnectSettingRow(cbSetting_ArcGasOn1, cbSetting_ArcGas_SelectionChanged, btnSetting_ArcGasOn1, txtSetting_ArcGasOn1);
            ConnectSettingRow(cbSetting_ArcGasOn2, cbSetting_ArcGas_SelectionChanged, btnSetting_ArcGasOn2, txtSetting_ArcGasOn2);
            ConnectSettingRow(cbSetting_ArcGasOn3, cbSetting_ArcGas_SelectionChanged, btnSetting_ArcGasOn3, txtSetting_ArcGasOn3);
            ConnectSettingRow(cbSetting_ArcGasOn4, cbSetting_ArcGas_SelectionChanged, btnSetting_ArcGasOn4, txtSetting_ArcGasOn4);
            ConnectSettingRow(cbSetting_ArcGasOn5, cbSetting_ArcGas_SelectionChanged, btnSetting_ArcGasOn5, txtSetting_ArcGasOn5);

            ConnectSettingRow(cbSetting_ArcTriggerEnd1, cbSetting_ArcTrigger_SelectionChanged, btnSetting_ArcTriggerEnd1, txtSetting_ArcTriggerEnd1);
            ConnectSettingRow(cbSetting_ArcTriggerEnd2, cbSetting_ArcTrigger_SelectionChanged, btnSetting_ArcTriggerEnd2, txtSetting_ArcTriggerEnd2);
            ConnectSettingRow(cbSetting_ArcTriggerEnd3, cbSetting_ArcTrigger_SelectionChanged, btnSetting_ArcTriggerEnd3, txtSetting_ArcTriggerEnd3);
            ConnectSettingRow(cbSetting_ArcTriggerEnd4, cbSetting_ArcTrigger_SelectionChanged, btnSetting_ArcTriggerEnd4, txtSetting_ArcTriggerEnd4);
            ConnectSettingRow(cbSetting_ArcTriggerEnd5, cbSetting_ArcTrigger_SelectionChanged, btnSetting_ArcTriggerEnd5, txtSetting_ArcTriggerEnd5);

            ConnectSettingRow(cbSetting_ArcTriggerOff1, cbSetting_ArcTrigger_SelectionChanged, btnSetting_ArcTriggerOff1, txtSetting_ArcTriggerOff1);
            ConnectSettingRow(cbSetting_ArcTriggerOff2, cbSetting_ArcTrigger_SelectionChanged, btnSetting_ArcTriggerOff2, txtSetting_ArcTriggerOff2);
            ConnectSettingRow(cbSetting_ArcTriggerOff3, cbSetting_ArcTrigger_SelectionChanged, btnSetting_ArcTriggerOff3, txtSetting_ArcTriggerOff3);
            ConnectSettingRow(cbSetting_ArcTriggerOff4, cbSetting_ArcTrigger_SelectionChanged, btnSetting_ArcTriggerOff4, txtSetting_ArcTriggerOff4);
            ConnectSettingRow(cbSetting_ArcTriggerOff5, cbSetting_ArcTrigger_SelectionChanged, btnSetting_ArcTriggerOff5, txtSetting_ArcTriggerOff5);

            ConnectSettingRow(cbSetting_ArcCheckOff1, cbSetting_ArcCheck_SelectionChanged, btnSetting_ArcCheckOff1, txtSetting_ArcCheckOff1);
            ConnectSettingRow(cbSetting_ArcCheckOff2, cbSetting_ArcCheck_SelectionChanged, btnSetting_ArcCheckOff2, txtSetting_ArcCheckOff2);
            ConnectSettingRow(cbSetting_ArcCheckOff3, cbSetting_ArcCheck_SelectionChanged, btnSetting_ArcCheckOff3, txtSetting_ArcCheckOff3);
            ConnectSettingRow(cbSetting_ArcCheckOff4, cbSetting_ArcCheck_SelectionChanged, btnSetting_ArcCheckOff4, txtSetting_ArcCheckOff4);
            ConnectSettingRow(cbSetting_ArcCheckOff5, cbSetting_ArcCheck_SelectionChanged, btnSetting_ArcCheckOff5, txtSetting_ArcCheckOff5);

            ConnectSettingRow(cbSetting_ArcGasOff1, cbSetting_ArcGas_SelectionChanged, btnSetting_ArcGasOff1, txtSetting_ArcGasOff1);
            ConnectSettingRow(cbSetting_ArcGasOff2, cbSetting_ArcGas_SelectionChanged, btnSetting_ArcGasOff2, txtSetting_ArcGasOff2);
            ConnectSettingRow(cbSetting_ArcGasOff3, cbSetting_ArcGas_SelectionChanged, btnSetting_ArcGasOff3, txtSetting_ArcGasOff3);
            ConnectSettingRow(cbSetting_ArcGasOff4, cbSetting_ArcGas_SelectionChanged, btnSetting_ArcGasOff4, txtSetting_ArcGasOff4);
            ConnectSettingRow(cbSetting_ArcGasOff5, cbSetting_ArcGas_SelectionChanged, btnSetting_ArcGasOff5, txtSetting_ArcGasOff5);

            // The Modbus combo box reacts to DropDownClosed instead of SelectionChanged. That
            // event fires whenever the list closes, even if the selection did not change, and does
            // not fire when the selection is set from code. The text box reacts on LostFocus, so
            // its handler runs once when focus leaves the box rather than on every keystroke.
            CB_Modbus.DropDownClosed += CB_Modbus_DropDownClosed;
            TB_Modbus.LostFocus += TB_Modbus_LostFocus;
            // The alive check box subscribes both Checked and Unchecked, so turning it on and
            // turning it off each reach their own handler.
            ckModbusAlive.Checked += ckModbusAlive_Checked;
            ckModbusAlive.Unchecked += ckModbusAlive_Unchecked;
            // The alive address box uses the same PreviewTextInput/TextChanged pair as the setting
            // rows. Typed text is seen before insertion, and any other change is seen after it.
            tbAliveAddress.PreviewTextInput += PNumericOnly;
            tbAliveAddress.TextChanged += PNumericOnly_TextChanged;
            // Each of the three alive-mode radio buttons gets its own Checked handler. As with the
            // unit buttons, becoming unchecked triggers nothing.
            rbAliveFlash.Checked += rbAliveFlash_Checked;
            rbAliveNormalOn.Checked += rbAliveNormalOn_Checked;
            rbAliveNormalOff.Checked += rbAliveNormalOff_Checked;

            // The WFE and WFD rows share cbSetting_WF_SelectionChanged, so ten combo boxes feed
            // one handler.
            ConnectSettingRow(cbSetting_WFE1, cbSetting_WF_SelectionChanged, btnSetting_WFE1, txtSetting_WFE1);
            ConnectSettingRow(cbSetting_WFE2, cbSetting_WF_SelectionChanged, btnSetting_WFE2, txtSetting_WFE2);
            ConnectSettingRow(cbSetting_WFE3, cbSetting_WF_SelectionChanged, btnSetting_WFE3, txtSetting_WFE3);
            ConnectSettingRow(cbSetting_WFE4, cbSetting_WF_SelectionChanged, btnSetting_WFE4, txtSetting_WFE4);
            ConnectSettingRow(cbSetting_WFE5, cbSetting_WF_SelectionChanged, btnSetting_WFE5, txtSetting_WFE5);

            ConnectSettingRow(cbSetting_WFD1, cbSetting_WF_SelectionChanged, btnSetting_WFD1, txtSetting_WFD1);
            ConnectSettingRow(cbSetting_WFD2, cbSetting_WF_SelectionChanged, btnSetting_WFD2, txtSetting_WFD2);
            ConnectSettingRow(cbSetting_WFD3, cbSetting_WF_SelectionChanged, btnSetting_WFD3, txtSetting_WFD3);
            ConnectSettingRow(cbSetting_WFD4, cbSetting_WF_SelectionChanged, btnSetting_WFD4, txtSetting_WFD4);
            ConnectSettingRow(cbSetting_WFD5, cbSetting_WF_SelectionChanged, btnSetting_WFD5, txtSetting_WFD5);

            // The WBE and WBD rows share cbSetting_WB_SelectionChanged, so ten combo boxes feed
            // one handler.
            ConnectSettingRow(cbSetting_WBE1, cbSetting_WB_SelectionChanged, btnSetting_WBE1, txtSetting_WBE1);
            ConnectSettingRow(cbSetting_WBE2, cbSetting_WB_SelectionChanged, btnSetting_WBE2, txtSetting_WBE2);
            ConnectSettingRow(cbSetting_WBE3, cbSetting_WB_SelectionChanged, btnSetting_WBE3, txtSetting_WBE3);
            ConnectSettingRow(cbSetting_WBE4, cbSetting_WB_SelectionChanged, btnSetting_WBE4, txtSetting_WBE4);
            ConnectSettingRow(cbSetting_WBE5, cbSetting_WB_SelectionChanged, btnSetting_WBE5, txtSetting_WBE5);

            ConnectSettingRow(cbSetting_WBD1, cbSetting_WB_SelectionChanged, btnSetting_WBD1, txtSetting_WBD1);
            ConnectSettingRow(cbSetting_WBD2, cbSetting_WB_SelectionChanged, btnSetting_WBD2, txtSetting_WBD2);
            ConnectSettingRow(cbSetting_WBD3, cbSetting_WB_SelectionChanged, btnSetting_WBD3, txtSetting_WBD3);
            ConnectSettingRow(cbSetting_WBD4, cbSetting_WB_SelectionChanged, btnSetting_WBD4, txtSetting_WBD4);
            ConnectSettingRow(cbSetting_WBD5, cbSetting_WB_SelectionChanged, btnSetting_WBD5, txtSetting_WBD5);

            // The GasOn and GasOff rows share cbSetting_Gas_SelectionChanged, so ten combo boxes
            // feed one handler.
            ConnectSettingRow(cbSetting_GasOn1, cbSetting_Gas_SelectionChanged, btnSetting_GasOn1, txtSetting_GasOn1);
            ConnectSettingRow(cbSetting_GasOn2, cbSetting_Gas_SelectionChanged, btnSetting_GasOn2, txtSetting_GasOn2);
            ConnectSettingRow(cbSetting_GasOn3, cbSetting_Gas_SelectionChanged, btnSetting_GasOn3, txtSetting_GasOn3);
            ConnectSettingRow(cbSetting_GasOn4, cbSetting_Gas_SelectionChanged, btnSetting_GasOn4, txtSetting_GasOn4);
            ConnectSettingRow(cbSetting_GasOn5, cbSetting_Gas_SelectionChanged, btnSetting_GasOn5, txtSetting_GasOn5);

            ConnectSettingRow(cbSetting_GasOff1, cbSetting_Gas_SelectionChanged, btnSetting_GasOff1, txtSetting_GasOff1);
            ConnectSettingRow(cbSetting_GasOff2, cbSetting_Gas_SelectionChanged, btnSetting_GasOff2, txtSetting_GasOff2);
            ConnectSettingRow(cbSetting_GasOff3, cbSetting_Gas_SelectionChanged, btnSetting_GasOff3, txtSetting_GasOff3);
            ConnectSettingRow(cbSetting_GasOff4, cbSetting_Gas_SelectionChanged, btnSetting_GasOff4, txtSetting_GasOff4);
            ConnectSettingRow(cbSetting_GasOff5, cbSetting_Gas_SelectionChanged, btnSetting_GasOff5, txtSetting_GasOff5);

            // The path and tracking mode buttons each call a different handler on Checked only, so
            // the current mode is known from whichever handler ran last.
            radbtnPathMode.Checked += radbtn_PathMode;
            radbtnTrackingMode.Checked += radbtn_LaserMode;

            // The laser tip adjustment box uses the SpConstrainNumeric pair instead of the
            // PNumericOnly pair used by the other numeric boxes. Its typed and changed text
            // therefore goes to a separate set of handlers.
            tb_LTAdjustTip.PreviewTextInput += SpConstrainNumeric;
            tb_LTAdjustTip.TextChanged += SpConstrainNumeric_TextChanged;
        }

        /// <summary>
        /// Wires one setting row of combo box, cancel button and value text box. Every row's cancel
        /// button subscribes the same btnSettingCancel_Click, so that handler gets nothing
        /// row-specific except its sender. Every value box gets the PNumericOnly pair:
        /// PreviewTextInput is raised before typed text is inserted, and TextChanged is raised
        /// after any change, including paste or assignment from code.
        /// </summary>
        private void ConnectSettingRow(ComboBox combo, SelectionChangedEventHandler selectionChanged, Button cancel, TextBox value)
        {
            combo.SelectionChanged += selectionChanged;
            cancel.Click += btnSettingCancel_Click;
            value.PreviewTextInput += PNumericOnly;
            value.TextChanged += PNumericOnly_TextChanged;
        }
    }
}
