/*
 * Runs a grid of weld device settings in which one row at a time is edited and then confirmed or
 * cancelled. Main.WeldDevice is the working list that the rows change, and the static
 * UserControl1.regWD list holds the stored copy: Edit and Cancel reload the working list from it,
 * and Confirm rewrites it from the working list. Typed input is filtered per box by regexes before
 * it lands. TextChanged handlers then put back the last valid value kept for each box when text
 * still fails. An optional on-screen keypad is placed beside a clicked box, and column headers get
 * unit labels from the current unit mode.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Text.RegularExpressions;
using System.Windows.Media;
using System.Windows.Resources;
using System.Xml.Linq;
using System.Windows.Threading;

namespace WeldNode
{
    public partial class Page_WD : UserControl
    {
        /// <summary>
        /// Set once by the constructor and used throughout for the WeldDevice rows, Variables and
        /// localized resource strings.
        /// </summary>
        private UserControl1 Main = null;
        // The last valid text of each box, so a rejected change puts back that box's own value.
        private ConditionalWeakTable<TextBox, string> previousText = new ConditionalWeakTable<TextBox, string>();

        public Page_WD(UserControl1 main)
        {
            InitializeComponent();

            Main = main;
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Headers are labelled first, then the grid is rebound so it redraws from the current
            // WeldDevice data.
            UnitCheck(UserControl1.unit_mode);
            Refresh();
        }
        #region Textbox input
        /// <summary>
        /// Runs before typed text enters a box and picks the pattern by the box's name: time boxes
        /// allow 0 to 10, voltage boxes -10 to 45, each with one decimal, and the linear speed box
        /// allows digits with up to two decimals.
        /// </summary>
        private void SpConstrainNumeric(object sender, TextCompositionEventArgs e)
        {
            var textbox = sender as TextBox;

            // Caret position where the typed text goes; any selection starting here is replaced.
            int index = textbox.SelectionStart;

            StringBuilder sb = new StringBuilder(textbox.Text);
            Regex reg = new Regex("");

            if (textbox.Name == "tb_WD_ETime" || textbox.Name == "tb_WD_STime" || textbox.Name == "tb_WD_EPFTime" || textbox.Name == "tb_WD_SPFTime")
            {
                // "10" and "10.0" match only the second branch, and "10.5" and "11" fail. Partial
                // text such as "." or an empty box still passes, so a value can be built up one
                // key at a time.
                reg = new Regex("^([0-9]?(\\.[0-9]?)?|10(\\.0?)?)$");
            }
            else if (textbox.Name == "tb_WD_EVoltage" || textbox.Name == "tb_WD_SVoltage")
            {
                // Negative values stop at -10 and positive ones at 45, one decimal each. For
                // example, "44.9" matches the 40 to 44 branch, while "45.5" and "-10.5" fail.
                reg = new Regex("^(-[0-9]?(\\.[0-9]?)?|-10(\\.0?)?|[1-3]?[0-9]?(\\.[0-9]?)?|[4]?[0-4]?(\\.[0-9]?)?|45(\\.0?)?)$");
            }
            else if (textbox.Name == "tb_WD_ECurrent" || textbox.Name == "tb_WD_SCurrent")
            {
                // Current runs from 0 to 500 with one decimal. Three digits start with 1 to 4, and
                // only "500" or "500.0" is allowed at the top, so "500.5" and "501" fail.
                reg = new Regex("^([1-4]?[0-9]?[0-9]?(\\.[0-9]?)?|500(\\.0?)?)$");
            }
            else if (textbox.Name == "tb_WD_RecipeSpeedLW")
            {
                // There is no upper bound here, so "12.34" passes while "12.345" and "1,2" fail.
                reg = new Regex(@"^\d*(\.\d{0,2})?$");
            }

            // The typed text replaces the selection at the caret so the whole future value is
            // checked, not just the new character. For example, typing "4" before "5" in "5"
            // tests "45". If it fails, marking the event handled stops the character from reaching
            // the box.
            if (!(reg.IsMatch(sb.Remove(index, textbox.SelectionLength).Insert(index, e.Text).ToString())))
            {
                e.Handled = true;
            }
        }
        /// <summary>
        /// Allows digits with at most one decimal place, tested on the text as it would be after
        /// the insertion. For example, "12.5" passes and "12.55" fails.
        /// </summary>
        private void PNumericOnly(object sender, TextCompositionEventArgs e)
        {
            Regex reg = new Regex(@"^\d*(\.\d{0,1})?$");
            TextBox textbox = sender as TextBox;

            if (!(reg.IsMatch(textbox.Text.Remove(textbox.SelectionStart, textbox.SelectionLength).Insert(textbox.SelectionStart, e.Text))))
            {
                e.Handled = true;
            }
        }
        /// <summary>
        /// Allows only whole numbers that start with 1 to 9, so "0", "05" and "-1" are refused.
        /// </summary>
        private void PINumericOnly(object sender, TextCompositionEventArgs e)
        {
            Regex reg = new Regex(@"^[1-9]\d*$");
            TextBox textbox = sender as TextBox;
            if (!(reg.IsMatch(textbox.Text.Remove(textbox.SelectionStart, textbox.SelectionLength).Insert(textbox.SelectionStart, e.Text))))
            {
                e.Handled = true;
            }
        }
        /// <summary>
        /// Catches changes that never raise PreviewTextInput, such as pasting or setting Text from
        /// code, using the same per-name patterns. Text that passes becomes the box's stored
        /// fallback.
        /// </summary>
        private void SpConstrainNumeric_TextChanged(object sender, TextChangedEventArgs e)
        {
            var textbox = sender as TextBox;

            string text = textbox.Text;
            Regex reg = new Regex("");

            if (textbox.Name == "tb_WD_ETime" || textbox.Name == "tb_WD_STime" || textbox.Name == "tb_WD_SPFTime" || textbox.Name == "tb_WD_EPFTime")
            {
                reg = new Regex("^([0-9]?(\\.[0-9]?)?|10(\\.0?)?)$");
            }
            else if (textbox.Name == "tb_WD_EVoltage" || textbox.Name == "tb_WD_SVoltage")
            {
                reg = new Regex("^(-[0-9]?(\\.[0-9]?)?|-10(\\.0?)?|[1-3]?[0-9]?(\\.[0-9]?)?|[4]?[0-4]?(\\.[0-9]?)?|45(\\.0?)?)$");
            }
            else if (textbox.Name == "tb_WD_ECurrent" || textbox.Name == "tb_WD_SCurrent")
            {
                reg = new Regex("^([1-4]?[0-9]?[0-9]?(\\.[0-9]?)?|500(\\.0?)?)$");
            }
            else if (textbox.Name == "tb_WD_RecipeSpeedLW")
            {
                reg = new Regex(@"^\d*(\.\d{0,2})?$");
            }

            if (reg.IsMatch(text))
            {
                // previousText holds the last valid text of each box on its own.
                previousText.AddOrUpdate(textbox, text);
            }
            else
            {
                // With no stored value, TryGetValue leaves lastText null and the box is emptied.
                // Setting Text raises TextChanged again with the restored text.
                previousText.TryGetValue(textbox, out string lastText);
                textbox.Text = lastText ?? string.Empty;
                // Moves the caret to the end so typing continues after the restored value.
                textbox.CaretIndex = textbox.Text.Length;
            }
        }
        /// <summary>
        /// Same revert logic as above, with the one-decimal pattern used for every box wired to
        /// this handler.
        /// </summary>
        private void PNumericOnly_TextChanged(object sender, TextChangedEventArgs e)
        {
            var textbox = sender as TextBox;

            string text = textbox.Text;
            Regex reg = new Regex(@"^\d*(\.\d{0,1})?$");

            if (reg.IsMatch(text))
            {
                previousText.AddOrUpdate(textbox, text);
            }
            else
            {
                previousText.TryGetValue(textbox, out string lastText);
                textbox.Text = lastText ?? string.Empty;
                textbox.CaretIndex = textbox.Text.Length;
            }
        }
        /// <summary>
        /// Same revert logic, for boxes that take positive whole numbers.
        /// </summary>
        private void PINumericOnly_TextChanged(object sender, TextChangedEventArgs e)
        {
            var textbox = sender as TextBox;

            string text = textbox.Text;
            // An empty box also passes here, so the last digit can be deleted before a new value
            // is typed.
            Regex reg = new Regex(@"^([1-9]\d*)?$");

            if (reg.IsMatch(text))
            {
                previousText.AddOrUpdate(textbox, text);
            }
            else
            {
                previousText.TryGetValue(textbox, out string lastText);
                textbox.Text = lastText ?? string.Empty;
                textbox.CaretIndex = textbox.Text.Length;
            }
        }

        /// <summary>
        /// Stores text sent by the keypad as the box's fallback without testing it against that
        /// box's pattern.
        /// </summary>
        private void PreviousTextChanged(TextBox textBox, string previousString)
        {
            previousText.AddOrUpdate(textBox, previousString);
        }
        /// <summary>
        /// Copies each stored regWD entry's values onto the WeldDevice row at the same position and
        /// clears every row's edit flag, which discards unsaved changes in all rows. regWD needs at
        /// least as many entries as WeldDevice.
        /// </summary>
        private void Data_Initial(int index)
        {
            for (int i = 0; i < Main.WeldDevice.Count; i++)
            {
                Main.WeldDevice[i].WD_Title = UserControl1.regWD[i].WD_Title;
                Main.WeldDevice[i].WD_SVoltage = UserControl1.regWD[i].WD_SVoltage;
                Main.WeldDevice[i].WD_SCurrent = UserControl1.regWD[i].WD_SCurrent;
                Main.WeldDevice[i].WD_STime = UserControl1.regWD[i].WD_STime;
                Main.WeldDevice[i].WD_SJob = UserControl1.regWD[i].WD_SJob;
                Main.WeldDevice[i].WD_EVoltage = UserControl1.regWD[i].WD_EVoltage; ;
                Main.WeldDevice[i].WD_ECurrent = UserControl1.regWD[i].WD_ECurrent;
                Main.WeldDevice[i].WD_ETime = UserControl1.regWD[i].WD_ETime;
                Main.WeldDevice[i].WD_EJob = UserControl1.regWD[i].WD_EJob;
                Main.WeldDevice[i].WD_LWSpeed = UserControl1.regWD[i].WD_LWSpeed;
                Main.WeldDevice[i].WD_RWSpeed = UserControl1.regWD[i].WD_RWSpeed;
                Main.WeldDevice[i].WD_MSpeed = UserControl1.regWD[i].WD_MSpeed;
                Main.WeldDevice[i].WD_Blending = UserControl1.regWD[i].WD_Blending;

                Main.WeldDevice[i].WD_Edit = false;
            }

        }
        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            var edit_Btn = sender as Button;

            // The button's Tag holds a 1-based row number, so Tag "3" selects WeldDevice[2].
            string tag = edit_Btn.Tag.ToString();

            int index = Convert.ToInt32(tag);

            // Reloading first clears every edit flag and unsaved value, so only this row ends up
            // in edit mode.
            Data_Initial(UserControl1.regMLList - 1);


            // Drops any pending grid edit before the row's flag changes.
            this.Welding_Device_DataGrid.CancelEdit();
            Main.WeldDevice[index - 1].WD_Edit = true;
            // Setting DataContext to null and back makes the grid rebind, so it shows the new
            // WD_Edit state.
            var temp_data = this.Welding_Device_DataGrid.DataContext;
            this.Welding_Device_DataGrid.DataContext = null;
            this.Welding_Device_DataGrid.DataContext = temp_data;

        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            var cancel_Btn = sender as Button;

            string tag = cancel_Btn.Tag.ToString();

            int index = Convert.ToInt32(tag);

            // Restores all rows from regWD, throwing away what was typed in this row.
            Data_Initial(UserControl1.regMLList - 1);

            this.Welding_Device_DataGrid.CancelEdit();

            Main.WeldDevice[index - 1].WD_Edit = false;

            Refresh();

        }

        private void Confirm_Click(object sender, RoutedEventArgs e)
        {
            var confirm_Btn = sender as Button;

            string tag = confirm_Btn.Tag.ToString();

            int index = Convert.ToInt32(tag);

            // Pushes text still held in the grid's boxes into their bound properties first, so the
            // copy below includes it.
            TextChangeConfirm();
            // regWD is rebuilt in full from the working list, so every row is saved with its
            // current values, not just the confirmed one.
            UserControl1.regWD.Clear();
            for (int i = 0; i < Main.WeldDevice.Count; i++)
            {
                // WD_Num is carried over here, while the last three arguments are always false, 0f
                // and 0f.
                UserControl1.regWD.Add(new UserControl1.WD
                                               (Main.WeldDevice[i].WD_Num,
                                                Main.WeldDevice[i].WD_Title,
                                                Main.WeldDevice[i].WD_SVoltage,
                                                Main.WeldDevice[i].WD_SCurrent,
                                                Main.WeldDevice[i].WD_STime,
                                                Main.WeldDevice[i].WD_SJob,
                                                Main.WeldDevice[i].WD_EVoltage,
                                                Main.WeldDevice[i].WD_ECurrent,
                                                Main.WeldDevice[i].WD_ETime,
                                                Main.WeldDevice[i].WD_EJob,
                                                Main.WeldDevice[i].WD_LWSpeed,
                                                Main.WeldDevice[i].WD_RWSpeed,
                                                Main.WeldDevice[i].WD_MSpeed,
                                                Main.WeldDevice[i].WD_Blending,
                                                false,
                                                0f,
                                                0f)
                                               );
            }

            this.Welding_Device_DataGrid.CancelEdit();
            // Leaves edit mode for the confirmed row, and Refresh rebinds the grid to show it.
            Main.WeldDevice[index - 1].WD_Edit = false;

            Refresh();
        }
        private void TextChangeConfirm()
        {
            // Walks each TextBox inside the grid and forces its Text binding to write to the
            // source. Boxes without a Text binding are skipped.
            foreach (TextBox obj in UserControl1.FindVisualChildren<TextBox>(Welding_Device_DataGrid))
            {
                var expression = obj.GetBindingExpression(TextBox.TextProperty);
                if (expression != null)
                {
                    expression.UpdateSource();
                }
            }
        }

        private void Textbox_Num_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {

            // The keypad opens only when this flag in Main.Variables is true. Otherwise the click
            // does nothing here.
            if (Main.Variables[33].Var_Bool)
            {
                TextBox textBox = sender as TextBox;

                try
                {
                    // The shared static field refers to one keypad at a time, so an open one is
                    // closed before a new one is made.
                    if (UserControl1.KeyPadWindow != null && UserControl1.KeyPadWindow.IsVisible)
                    {
                        UserControl1.KeyPadWindow.Close();
                    }

                    Window mainWindow = Window.GetWindow(this);

                    UserControl1.KeyPadWindow = new NumericKeyPad();
                    // The lambda captures this box, so text the keypad sends becomes this box's
                    // fallback in previousText.
                    UserControl1.KeyPadWindow.SendMessage += text => PreviousTextChanged(textBox, text);

                    UserControl1.KeyPadWindow.WindowStartupLocation = WindowStartupLocation.Manual;
                    // The box's top-left corner relative to the window is added to the window's
                    // screen position. This places the keypad just right of and below the box.
                    Point relativePoint = textBox.TransformToAncestor(mainWindow).Transform(new Point(0, 0));
                    UserControl1.KeyPadWindow.Left = mainWindow.Left + relativePoint.X + textBox.ActualWidth * 1.1;
                    UserControl1.KeyPadWindow.Top = mainWindow.Top + relativePoint.Y + textBox.ActualHeight * 1.55;

                    // If less than 350 units remain below the box on the primary screen, the
                    // keypad moves up by 343 and opens above instead. For example, with window Top
                    // 0 and box Y 800 on a 1040-high screen, 240 remain and the shift applies.
                    if (SystemParameters.FullPrimaryScreenHeight - mainWindow.Top - relativePoint.Y < 350)
                    {
                        UserControl1.KeyPadWindow.Top = mainWindow.Top + relativePoint.Y + textBox.ActualHeight * 1.5 - 343;
                    }
                    // In the same way, with under 300 units to the right of the box, the keypad
                    // shifts 400 to the left.
                    if (SystemParameters.FullPrimaryScreenWidth - mainWindow.Left - relativePoint.X < 300)
                    {
                        UserControl1.KeyPadWindow.Left = mainWindow.Left + relativePoint.X + textBox.ActualWidth * 1.1 - 400;
                    }

                    UserControl1.KeyPadWindow.ResizeMode = ResizeMode.NoResize;
                    UserControl1.KeyPadWindow.AllowsTransparency = true;
                    UserControl1.KeyPadWindow.WindowStyle = WindowStyle.None;
                    UserControl1.KeyPadWindow.SetClickedTextBox(textBox);
                    UserControl1.KeyPadWindow.Show();
                    textBox.Focus();
                }
                catch (Exception ex)
                {
                    // Any failure while placing or opening the keypad is shown in a message box
                    // instead of propagating.
                    MessageBox.Show("Textbox Num Error: \n" + ex.Message);
                }
            }


        }
        #endregion

        #region Set Unit
        private void UnitCheck(int? _unitMode)
        {
            #region find resource string
            string _cur = Main.FindResourceString("tb_Page_Current");
            string _vol = Main.FindResourceString("tb_Page_Voltage");
            string _time = Main.FindResourceString("tb_Page_Time");
            string _m = Main.FindResourceString("tb_Page_Move");
            string _lw = Main.FindResourceString("tb_Page_LinWeld");
            string _rw = Main.FindResourceString("tb_Page_RotWeld");
            string _pref = Main.FindResourceString("tb_PageRecipe_PreFlow");
            string _pof = Main.FindResourceString("tb_PageRecipe_PostFlow");
            #endregion

            // Each header is the localized resource text with its unit on a second line.
            tbkWDSCurrent.Text = $"{_cur}\n(A)";
            tbkWDECurrent.Text = $"{_cur}\n(A)";
            tbkWDSVoltage.Text = $"{_vol}\n(V)";
            tbkWDEVoltage.Text = $"{_vol}\n(V)";
            tbkWDSTime.Text = $"{_time}\n(s)";
            tbkWDETime.Text = $"{_time}\n(s)";
            tbkWDSPFTime.Text = $"{_pref}\n(s)";
            tbkWDEPFTime.Text = $"{_pof}\n(s)";
            tbkWDMove.Text = $"{_m}\n(%)";
            // Only the linear speed unit depends on the mode. A null or unmatched mode leaves both
            // speed headers as they were.
            switch (_unitMode)
            {
                case (int)UserControl1.UNIT_MODE.Metric: //metric                    
                    this.tbkRecipeSpeedLW.Text = $"{_lw}\n(mm/sec)";
                    this.tbkRecipeSpeedRW.Text = $"{_rw}\n(°/s)";
                    break;
                case (int)UserControl1.UNIT_MODE.Metric2:
                    this.tbkRecipeSpeedLW.Text = $"{_lw}\n(cm/min)";
                    this.tbkRecipeSpeedRW.Text = $"{_rw}\n(°/s)";
                    break;
                case (int)UserControl1.UNIT_MODE.Imperial: //imperial
                    this.tbkRecipeSpeedLW.Text = $"{_lw}\n(in/sec)";
                    this.tbkRecipeSpeedRW.Text = $"{_rw}\n(°/s)";
                    break;
                case (int)UserControl1.UNIT_MODE.Imperial2: //imperial
                    this.tbkRecipeSpeedLW.Text = $"{_lw}\n(in/min)";
                    this.tbkRecipeSpeedRW.Text = $"{_rw}\n(°/s)";
                    break;
            }
        }
        #endregion
        /// <summary>
        /// Clears and restores the grid's DataContext so the grid rebuilds its rows from the same
        /// data, for example after edit flags change.
        /// </summary>
        private void Refresh()
        {
            var temp_data = this.Welding_Device_DataGrid.DataContext;
            this.Welding_Device_DataGrid.DataContext = null;
            this.Welding_Device_DataGrid.DataContext = temp_data;
        }
    }
}
