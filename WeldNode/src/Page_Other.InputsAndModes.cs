/*
 * Handles the input and mode controls of the other settings page. Numeric boxes get a pop-up
 * keypad placed beside the clicked box. They are filtered by a regex twice: once per typed
 * character in preview, and again on any text change. The last accepted text is kept in
 * previousText for each box so that rejected edits can be rolled back. The Loaded handler restores
 * the Modbus, frame and language selections, which fires the selection handlers that push the
 * chosen base and TCP to the robot status provider. Path and laser mode swap the path tab's
 * content and resize the tab headers.
 */
using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using TMcraft;
using EasyModbus;
using System.Windows.Input;

namespace WeldNode
{
    /// <summary>
    /// Interaction logic for page_other.xaml
    /// </summary>
    
    public partial class Page_Other : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Runs only while Main.Variables[33].Var_Bool is true; otherwise clicking a numeric box
        /// opens no keypad.
        /// </summary>
        private void Textbox_Num_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (Main.Variables[33].Var_Bool) {

                TextBox _sendFrom = sender as TextBox;

                try {
                    // The keypad is a single static window shared through UserControl1, so any
                    // open one is closed before a new one is made for this box.
                    if (UserControl1.KeyPadWindow != null && UserControl1.KeyPadWindow.IsVisible)
                    {
                        UserControl1.KeyPadWindow.Close();
                    }
                    Window? window = Window.GetWindow(this);
                    UserControl1.KeyPadWindow = new NumericKeyPad();
                    // The keypad reports typed text through this callback into previousText for
                    // this box, which PNumericOnly_TextChanged restores when new input is rejected.
                    UserControl1.KeyPadWindow.SendMessage += new NumericKeyPad.setTextValue(text => PreviousTextChanged(_sendFrom, text));
                    UserControl1.KeyPadWindow.WindowStartupLocation = WindowStartupLocation.Manual;

                    // This is the box's top-left corner inside the window; it is added to the
                    // window's screen position to place the keypad to the right of and below the
                    // box.
                    var relativePoint = _sendFrom.TransformToAncestor(window).Transform(new System.Windows.Point(0, 0));

                    UserControl1.KeyPadWindow.Left = window.Left + relativePoint.X + _sendFrom.ActualWidth * 1.1;
                    UserControl1.KeyPadWindow.Top = window.Top + relativePoint.Y + _sendFrom.ActualHeight * 1.55;//1.55 Mymouse 的位置用來變更對話框的位置

                    // Worked example: window top 0, box at Y 600, box height 40, screen height
                    // 900. Then 900 − 600 = 300 < 350, so the keypad moves up to 600 + 60 − 343 =
                    // 317.
                    if (SystemParameters.FullPrimaryScreenHeight - window.Top - relativePoint.Y < 350)//找出視窗到底部的位置，如果小於350表示底下放不下，把他往上挪343
                    {
                        UserControl1.KeyPadWindow.Top = window.Top + relativePoint.Y + _sendFrom.ActualHeight * 1.50 - 343;//1.50 Mymouse 的位置用來變更對話框的位置
                    }

                    // Likewise, with under 300 pixels left to the screen's right edge, the keypad
                    // is shifted 400 left of its default spot.
                    if (SystemParameters.FullPrimaryScreenWidth - window.Left - relativePoint.X < 300)//找出視窗靠右邊的位置，太靠右會超出邊界，重新調整視窗位置
                    {
                        UserControl1.KeyPadWindow.Left = window.Left + relativePoint.X + _sendFrom.ActualWidth * 1.1 - 400;
                    }

                    UserControl1.KeyPadWindow.ResizeMode = ResizeMode.NoResize;
                    UserControl1.KeyPadWindow.AllowsTransparency = true;
                    UserControl1.KeyPadWindow.WindowStyle = WindowStyle.None;

                    UserControl1.KeyPadWindow.SetClickedTextBox(_sendFrom);//獲取點擊的TextBox控件以及預設為黑框
                    UserControl1.KeyPadWindow.Show();//將視窗渲染出來給用戶看到
                    _sendFrom.Focus();//可以出現游標輸入框
                }
                catch (Exception ex)
                {
                    // Failures are shown in a message box instead of leaving the mouse handler as
                    // an exception.
                    System.Windows.MessageBox.Show("Textbox Num Error: " + "\n" + ex.Message);
                }
            }
        }

        private void PreviousTextChanged(TextBox textBox, string previousString)
        {
            previousText.AddOrUpdate(textBox, previousString);//獲取到按下的字符
        }

        private void PNumericOnly(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // This allows digits with at most one decimal digit: "12", "12.", ".5" and "12.3"
            // pass, "12.34" does not. The new text is tested as it would replace the selection at
            // the caret.
            Regex regex = new Regex(@"^\d*(\.\d{0,1})?$");// int or double
            TextBox textBox = sender as TextBox;
            if (!regex.IsMatch(textBox.Text.Remove(textBox.SelectionStart, textBox.SelectionLength).Insert(textBox.SelectionStart, e.Text)))
            {
                e.Handled = true;
            }
        }


        /// <summary>
        /// Catches changes that bypass the preview check, such as paste or text set from code.
        /// Accepted text becomes the new rollback value; rejected text is replaced by the stored
        /// one. Setting Text here raises this handler again, but the restored text passes, so it
        /// settles after one round.
        /// </summary>
        private void PNumericOnly_TextChanged(object sender, TextChangedEventArgs e)
        {
            var content = sender as TextBox;
            var lastValue = content.Text; //抓變更之後的string
            Regex regex = new Regex(@"^\d*(\.\d{0,1})?$");//幾位數

            if (regex.IsMatch(lastValue))
            {
                previousText.AddOrUpdate(content, lastValue);
            }
            else
            {
                // If this box has no stored value yet, lastText is null and the box is cleared.
                previousText.TryGetValue(content, out string lastText);
                content.Text = lastText ?? string.Empty;//輸入阻擋
                content.CaretIndex = content.Text.Length; //游標回到最後一個
            }

        }

        //選單位,0:mm/sec;1:cm/min;2:inch/sec;3:inch/min
        private void radbtnMetric_mmSec_Checked(object sender, RoutedEventArgs e) => UserControl1.unit_mode = (int)UserControl1.UNIT_MODE.Metric;
        /// <summary>
        /// Each unit button stores its enum value as an int in the shared unit_mode; no value
        /// already entered is converted here.
        /// </summary>
        private void radbtnMetric_cmMin_Checked(object sender, RoutedEventArgs e) => UserControl1.unit_mode = (int)UserControl1.UNIT_MODE.Metric2;
        private void radbtnImperial_inSec_Checked(object sender, RoutedEventArgs e) => UserControl1.unit_mode = (int)UserControl1.UNIT_MODE.Imperial;
        private void radbtnImperial_inMin_Checked(object sender, RoutedEventArgs e) => UserControl1.unit_mode = (int)UserControl1.UNIT_MODE.Imperial2;

        //切換語系
        private void cbLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Each change merges a new dictionary on top of the application resources without
            // removing earlier ones. WPF searches merged dictionaries from the last added, so the
            // newest language's strings win. The culture name from Dic_Lang picks the file, e.g.
            // zh-TW loads StringResource.zh-TW.xaml.
            ResourceDictionary dict = new ResourceDictionary();
            Main.get_culture = Main.Dic_Lang[Main.LanguageList[CB_Language.SelectedIndex]];//通過訪問類的字典Dic_Lang來獲取相應的語言
            dict.Source = new Uri("pack://application:,,,/WeldNode;component/resources/strings/StringResource." + Main.get_culture + ".xaml", UriKind.Absolute);
            Application.Current.Resources.MergedDictionaries.Add(dict);

        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Initialization_Welding_Modbus();

            // Var_Data of entry 7 picks the alive-signal radio button: "0" flash, "1" normally on,
            // "2" normally off. Any other value leaves all three unchanged.
            if (Main.Variables_Modbus != null && Main.Variables_Modbus[7].Var_Data == "0") { rbAliveFlash.IsChecked = true; }
            else if (Main.Variables_Modbus != null && Main.Variables_Modbus[7].Var_Data == "1") { rbAliveNormalOn.IsChecked = true; }
            else if (Main.Variables_Modbus != null && Main.Variables_Modbus[7].Var_Data == "2") { rbAliveNormalOff.IsChecked = true; }

            // Entry 0 holds the name of the selected Modbus entry, and entries 1 to 5 are searched
            // for it. A match at entry i selects combo index i − 1 and shows that entry's data;
            // e.g. a match at entry 3 selects index 2.
            for (var i = 1; i < 6; i++ )
            {
                if (Main.Variables_Modbus != null && Main.Variables_Modbus[i].Var_Name == Main.Variables_Modbus[0].Var_Data)
                {
                    CB_Modbus.SelectedIndex = i - 1;
                    TB_Modbus.Text = Main.Variables_Modbus[i].Var_Data;
                    break;

                }
            }
            
            // Setting SelectedItem fires the selection handlers below. They write the name back to
            // FrameSetting and send it to the robot status provider.
            if (TMNodeEditor != null){
                // A saved frame name with no match in CBase or CTcp leaves that box unselected.
                CB_Base.SelectedItem = Main.CBase.Where(x => x.Base_Name == UserControl1.FrameSetting[0]).FirstOrDefault();//獲取選取框 真實 機械設置的Base
                CB_Tcp.SelectedItem = Main.CTcp.Where(x => x.Tcp_Name == UserControl1.FrameSetting[1]).FirstOrDefault();//獲取選取框 真實 Tcp
            }
            
            CB_Language.ItemsSource = Main.LanguageList;//語言讀取
            // Setting SelectedIndex also fires cbLanguage_SelectionChanged when the index changes,
            // which loads that culture's dictionary. The mapping expects LanguageList to hold
            // these cultures at these positions, with index 0 as the fallback.
            if (Main.get_culture == "zh-TW") { CB_Language.SelectedIndex = 1; }
            else if (Main.get_culture == "zh-CN") { CB_Language.SelectedIndex = 2; }
            else if (Main.get_culture == "ja-JP") { CB_Language.SelectedIndex = 3; }
            else { CB_Language.SelectedIndex = 0; }

            
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        private void CB_Base_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try {
                if (TMNodeEditor != null)
                {
                    // The combo index is used directly on CBase, so the box's items must be in the
                    // same order as CBase. The name is stored, shown on the main page and then
                    // made the robot's current base.
                    UserControl1.FrameSetting[0] = Main.CBase[CB_Base.SelectedIndex].Base_Name;
                    Main.TB_Base.Text = UserControl1.FrameSetting[0];
                    TMNodeEditor.RobotStatusProvider.SetCurrentBase(UserControl1.FrameSetting[0]);
                }
            }
            catch {
                MessageBox.Show("CB_Base_SelectionChanged Fail");
            }
        }
        private void CB_Tcp_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try {
                if (TMNodeEditor != null)
                {
                    // Same steps as the base handler, using the TCP list CTcp.
                    UserControl1.FrameSetting[1] = Main.CTcp[CB_Tcp.SelectedIndex].Tcp_Name;
                    Main.TB_TCP.Text = UserControl1.FrameSetting[1];
                    TMNodeEditor.RobotStatusProvider.SetCurrentTcp(UserControl1.FrameSetting[1]);
                }
            }
            catch {
                MessageBox.Show("CB_Tcp_SelectionChanged Fail");
            }
 
        }

        private void radbtn_PathMode(object sender, System.Windows.RoutedEventArgs e)
        {
            try {
                // Path mode re-enables frame selection and hides the tracking tab.
                CB_Base.IsEnabled = true;
                CB_Tcp.IsEnabled = true;

                Main.Tab_Path.Content = Main.page_Path; // Gets the parent tabControl item 
                Main.Tab_Tracking.Visibility = Visibility.Collapsed;

                double grid_width = Main.Grid_tabControl.ActualWidth;//未切換時，並沒有正確寬度，要叫使用者先執行編輯器,還有視窗大小也會影響
                // The tracking tab is collapsed but still counted in Items, so it is left out of
                // the divisor. For example, a 600-wide grid with 6 items gives each tab 600 / 5 −
                // 1 = 119.
                int tab_num = Main.tabControl1.Items.Count - 1;//N-1
                double tab_width = grid_width / tab_num;
                Main.Tab_Path.Width = tab_width - 1;
                Main.Tab_WD.Width = tab_width - 1;
                Main.Tab_WP.Width = tab_width - 1;
                Main.Tab_MP.Width = tab_width - 1;
                Main.Tab_Settings.Width = tab_width - 1;
            }
            catch (Exception ex) { System.Windows.MessageBox.Show(ex.ToString()); }
            
        }

        private void radbtn_LaserMode(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if (TMNodeEditor != null) 
                {
                    // Laser mode forces the base to RobotBase unless it is already RobotBase or
                    // unset. The RobotBase entry's Base_Num is used as the combo index. The change
                    // runs CB_Base_SelectionChanged, so the robot's base is switched too; base and
                    // TCP are then locked.
                    if (!String.IsNullOrEmpty(UserControl1.FrameSetting[0]) && (UserControl1.FrameSetting[0] != "RobotBase"))
                    {
                        CB_Base.SelectedIndex = Main.CBase.Where(x => x.Base_Name == "RobotBase").ToList()[0].Base_Num;//設置跳轉至RobotBase
                    }
                }

                CB_Base.IsEnabled = false;
                CB_Tcp.IsEnabled = false;//都失能掉

                Main.Tab_Path.Content = Main.page_Laser; // Gets the parent tabControl item 

                double grid_width = Main.Grid_tabControl.ActualWidth;//未切換時，並沒有正確寬度，要叫使用者先執行編輯器,還有視窗大小也會影響
                // Here all items, tracking included, share the width. The same 600-wide grid with
                // 6 items gives 600 / 6 − 1 = 99 per tab.
                int tab_num = Main.tabControl1.Items.Count;//N
                double tab_width = grid_width / tab_num;
                Main.Tab_Tracking.Visibility = Visibility.Visible;
                Main.Tab_Path.Width = tab_width - 1;
                Main.Tab_WD.Width = tab_width - 1;
                Main.Tab_WP.Width = tab_width - 1;
                Main.Tab_MP.Width = tab_width - 1;
                Main.Tab_Settings.Width = tab_width - 1;
                Main.Tab_Tracking.Width = tab_width - 1;
            }
            catch (Exception ex) { System.Windows.MessageBox.Show(ex.ToString()); }
        }

        /// <summary>
        /// Only colours the border and never sets e.Handled, so invalid characters are still typed.
        /// The candidate text replaces the selection with the typed text at the caret. For
        /// tb_LTAdjustTip the rule allows an optional minus, then one digit or 10: "-7", "10" and
        /// "-" stay black, while "11" turns red. The empty pattern used for any other box matches
        /// every string, so those borders stay black.
        /// </summary>
        private void SpConstrainNumeric(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            TextBox? tb = sender as TextBox;

            int oldSelectionStart = tb.SelectionStart;

            var sb = new System.Text.StringBuilder(tb.Text);
            Regex regex = new Regex(@"");
            if (tb.Name == "tb_LTAdjustTip") { regex = new Regex(@"^[-]?([0-9]?|10?)$"); }
            if (regex.IsMatch(sb.Remove(oldSelectionStart, tb.SelectionLength).Insert(oldSelectionStart, e.Text).ToString()) == false)
            {
                tb.BorderBrush = System.Windows.Media.Brushes.Red;//根據輸入結果判斷輸入是否合法
            }
            else
            {
                tb.BorderBrush = System.Windows.Media.Brushes.Black;
            }
        }

        /// <summary>
        /// Rechecks the finished text the same way, so pasted or keypad input also updates the
        /// border.
        /// </summary>
        private void SpConstrainNumeric_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox lastNumText = sender as TextBox;

            string getNumStr = lastNumText.Text;//抓出變更後的文字

            Regex regex = new Regex(@"");
            if (lastNumText.Name == "tb_LTAdjustTip")
            {
                // The same rule as the preview check, applied to finished text such as "-10". As
                // above, only the border colour changes.
                regex = new Regex(@"^[-]?([0-9]?|10?)$");
            }


            if (regex.IsMatch(getNumStr) == false)
            {
                lastNumText.BorderBrush = System.Windows.Media.Brushes.Red;
            }
            else
            {
                lastNumText.BorderBrush = System.Windows.Media.Brushes.Black;
            }
        }

    }
}
