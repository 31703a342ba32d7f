/*
 * Lets the user edit the weave program list in Weave_Path_DataGrid one row at a time, with the
 * shared regWP list kept as a snapshot that unconfirmed edits roll back to. Edit and Cancel copy
 * regWP back over every WeaveProgram row before setting a row's flag. Confirm pushes the grid's
 * text bindings into their sources, raises any step below the unit mode's minimum and takes a
 * fresh snapshot. Input handlers check keystrokes and text changes against patterns chosen by box
 * name and the shared unit_mode, and put rejected text back to the value kept per box in
 * previousText, which the on-screen keypad also updates. On load the page snapshots for the unit
 * mode change, labels the column headers with mm or in, and rebinds the grid.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using static WeldNode.UserControl1;
using WEPath = WeldNode.UserControl1.WP;

namespace WeldNode
{
    /// <summary>
    /// Page_WP.xaml 的互動邏輯
    /// </summary>
    public partial class Page_WP : UserControl
    {
        /// <summary>
        /// Hosting control, set once by the constructor; its WeaveProgram list is the data the grid
        /// edits, and every button and unit handler reads it.
        /// </summary>
        UserControl1 Main = null;
        // The last valid text of each box, so a rejected change puts back that box's own value.
        ConditionalWeakTable<TextBox, string> previousText = new ConditionalWeakTable<TextBox, string>();
        public Page_WP(UserControl1 main)
        {
            InitializeComponent();
            Main = main;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // UnitCheck runs first so steps are clamped and regWP is taken for the current unit
            // mode before Refresh rebinds the grid; WPF can raise Loaded again when the control
            // re-enters the visual tree, repeating both.
            UnitCheck();
            Refresh();
        }

        #region 數值檢查
        /// <summary>
        /// Used for the dwell-time boxes: digits with at most one decimal digit. "1.5" passes and
        /// "1.55" is blocked. The typed text is tested as it would replace the selection at the
        /// caret.
        /// </summary>
        private void PNumericOnly(object sender, TextCompositionEventArgs e)
        {
            // Empty text and a lone "." also match, so the box can be cleared while typing; no
            // sign or exponent is allowed.
            Regex regex = new Regex(@"^\d*(\.\d{0,1})?$");
            TextBox textBox = sender as TextBox;
            if (!regex.IsMatch(textBox.Text.Remove(textBox.SelectionStart, textBox.SelectionLength).Insert(textBox.SelectionStart, e.Text)))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Second check on the finished text of a dwell-time box, using the same pattern as
        /// PNumericOnly: matching text becomes the box's stored value, and anything else is
        /// replaced by that value.
        /// </summary>
        private void PNumericOnly_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;

            string text = textBox.Text;
            Regex regex = new Regex(@"^\d*(\.\d{0,1})?$");
            if (regex.IsMatch(text))
            {
                previousText.AddOrUpdate(textBox, text);
                return;
            }

            // A box that never held matching text has no entry, so lastText stays null and the box
            // is emptied; assigning Text raises TextChanged again for the restored value.
            previousText.TryGetValue(textBox, out string lastText);
            textBox.Text = lastText ?? string.Empty;
            // Moves the caret to the end after the reassignment so further typing appends.
            textBox.CaretIndex = textBox.Text.Length;

        }

        /// <summary>
        /// Tests the text as it would be with the typed characters replacing the selection at the
        /// caret, because the box's Text does not include e.Text yet.
        /// </summary>
        private void SpConstrainNumeric(object sender, TextCompositionEventArgs e)
        {

            TextBox textBox = sender as TextBox;
            int index = textBox.SelectionStart;
            // Append to text in box since e.Text not available yet.
            StringBuilder text = new StringBuilder(textBox.Text);

            // An empty pattern matches every string, so boxes other than the two named ones, or a
            // unit mode outside the four cases, accept any input.
            Regex regex = new Regex(@"");
            if (textBox.Name == "tbWeaveWidth")
            {
                if (unit_mode == (int)UNIT_MODE.Metric || unit_mode == (int)UNIT_MODE.Metric2)
                {
                    // No leading zero before other digits and at most one decimal: "12.5", "0.5"
                    // and ".5" pass, while "012" and "1.55" are blocked.
                    regex = new Regex(@"^((([1-9]+\d*)|(0?))(\.[0-9]?)?)?$");
                }
                else if (unit_mode == (int)UNIT_MODE.Imperial || unit_mode == (int)UNIT_MODE.Imperial2)
                {
                    regex = new Regex(@"^((([1-9]+\d*)|(0?))(\.[0-9]?)?)?$");
                }
            }
            else if (textBox.Name == "tbWeaveStep")
            {
                if (unit_mode == (int)UNIT_MODE.Metric || unit_mode == (int)UNIT_MODE.Metric2)
                {
                    regex = new Regex(@"^((([1-9]+\d*)|(0?))(\.[0-9]?)?)?$");
                }
                else if (unit_mode == (int)UNIT_MODE.Imperial || unit_mode == (int)UNIT_MODE.Imperial2)
                {
                    // The imperial step alone allows two decimals, so "0.12" passes here but would
                    // be blocked in the metric branch.
                    regex = new Regex(@"^((([1-9]+\d*)|(0?))(\.[0-9]?[0-9]?)?)?$");
                }
            }

            // Remove and Insert change the StringBuilder in place. Example: "1.2" with the "2"
            // selected (start 2, length 1) and "5" typed is tested as "1.5".
            if (!regex.IsMatch(text.Remove(index, textBox.SelectionLength).Insert(index, e.Text).ToString()))
            {
                e.Handled = true;
            }

            if (textBox.Name == "tbWeaveWidth" || textBox.Name == "tbWeaveStep")
            {
                // This runs on the box's text before the typed character lands; the TextChanged
                // handler recolors once it has.
                checkWPtext(textBox);
            }
        }

        /// <summary>
        /// Catches changes that bypass PreviewTextInput, such as paste or the keypad. Text that
        /// fails the pattern is reverted to the last text of the same box that passed.
        /// </summary>
        private void SpConstrainNumeric_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;

            string text = textBox.Text;

            Regex regex = new Regex(@"");
            // Same pattern choice as SpConstrainNumeric; the two must stay matched, or text the
            // preview accepts is reverted here.
            if (textBox.Name == "tbWeaveWidth")
            {
                if (unit_mode == (int)UNIT_MODE.Metric || unit_mode == (int)UNIT_MODE.Metric2)
                {
                    regex = new Regex(@"^((([1-9]+\d*)|(0?))(\.[0-9]?)?)?$");
                }
                else if (unit_mode == (int)UNIT_MODE.Imperial || unit_mode == (int)UNIT_MODE.Imperial2)
                {
                    regex = new Regex(@"^((([1-9]+\d*)|(0?))(\.[0-9]?)?)?$");
                }
            }
            else if (textBox.Name == "tbWeaveStep")
            {
                if (unit_mode == (int)UNIT_MODE.Metric || unit_mode == (int)UNIT_MODE.Metric2)
                {
                    regex = new Regex(@"^((([1-9]+\d*)|(0?))(\.[0-9]?)?)?$");
                }
                else if (unit_mode == (int)UNIT_MODE.Imperial || unit_mode == (int)UNIT_MODE.Imperial2)
                {
                    regex = new Regex(@"^((([1-9]+\d*)|(0?))(\.[0-9]?[0-9]?)?)?$");
                }
            }

            if (regex.IsMatch(text))
            {
                previousText.AddOrUpdate(textBox, text);
            }
            else
            {
                previousText.TryGetValue(textBox, out string lastText);
                textBox.Text = lastText ?? string.Empty;
                textBox.CaretIndex = textBox.Text.Length;
            }
            // Recolors after the text has settled, including after a revert.
            if (textBox.Name == "tbWeaveWidth" || textBox.Name == "tbWeaveStep")
            {
                checkWPtext(textBox);
            }
        }
        /// <summary>
        /// Clamps every row's step to the minimum for mode_pre (3 for the metric modes, 0.12 for
        /// the imperial ones) and rebuilds regWP from WeaveProgram. A null mode_pre does nothing,
        /// and a null mode_cur stops after the clamp, which is how Confirm_Click calls it. When
        /// mode_cur moves between metric and imperial, or between Metric and Metric2, regWP is
        /// rebuilt again from the same rows; no value is converted between units here.
        /// </summary>
        private void checkWP(int? mode_pre = null, int? mode_cur = null)
        {
            if (mode_pre == null)
            {
                return;
            }
            else
            {
                switch (mode_pre)
                {
                    case (int)UNIT_MODE.Metric:
                    case (int)UNIT_MODE.Metric2:
                        regWP.Clear();
                        for (int i = 0; i < Main.WeaveProgram.Count; i++)
                        {
                            if (Main.WeaveProgram[i].WP_Step < 3)
                            {
                                // Example: a metric step of 2.5 becomes 3 in WeaveProgram itself,
                                // before the row is copied into regWP.
                                Main.WeaveProgram[i].WP_Step = 3f;
                            }
                            // Each copy is made with WP_Edit false, so the snapshot never holds a
                            // row in edit mode.
                            regWP.Add(new WP(Main.WeaveProgram[i].WP_Num, Main.WeaveProgram[i].WP_Title, Main.WeaveProgram[i].WP_Width, Main.WeaveProgram[i].WP_Step, Main.WeaveProgram[i].WP_DMode, Main.WeaveProgram[i].WP_WTimeL, Main.WeaveProgram[i].WP_WTimeR, false));
                        }
                        break;
                    case (int)UNIT_MODE.Imperial:
                    case (int)UNIT_MODE.Imperial2:
                        regWP.Clear();
                        for (int i = 0; i < Main.WeaveProgram.Count; i++)
                        {
                            if (Main.WeaveProgram[i].WP_Step < 0.12)
                            {
                                // Example: an imperial step of 0.1 is raised to 0.12.
                                Main.WeaveProgram[i].WP_Step = 0.12f;
                            }
                            regWP.Add(new WP(Main.WeaveProgram[i].WP_Num, Main.WeaveProgram[i].WP_Title, Main.WeaveProgram[i].WP_Width, Main.WeaveProgram[i].WP_Step, Main.WeaveProgram[i].WP_DMode, Main.WeaveProgram[i].WP_WTimeL, Main.WeaveProgram[i].WP_WTimeR, false));
                        }
                        break;
                }
            }

            if (mode_cur == null)
            {
                return;
            }
            else
            {
                // Every branch below rebuilds regWP the same way from the already clamped rows;
                // same-mode pairs and moves between Imperial and Imperial2 keep the snapshot from
                // the first switch.
                switch (mode_cur)
                {
                    case (int)UNIT_MODE.Metric:
                        if (mode_pre == (int)UNIT_MODE.Metric2)
                        {
                            regWP.Clear();
                            for (int i = 0; i < Main.WeaveProgram.Count; i++)
                            {
                                regWP.Add(new WP(Main.WeaveProgram[i].WP_Num, Main.WeaveProgram[i].WP_Title, Main.WeaveProgram[i].WP_Width, Main.WeaveProgram[i].WP_Step, Main.WeaveProgram[i].WP_DMode, Main.WeaveProgram[i].WP_WTimeL, Main.WeaveProgram[i].WP_WTimeR, false));
                            }
                        }
                        else if (mode_pre == (int)UNIT_MODE.Imperial || mode_pre == (int)UNIT_MODE.Imperial2)
                        {
                            regWP.Clear();
                            for (int i = 0; i < Main.WeaveProgram.Count; i++)
                            {
                                regWP.Add(new WP(Main.WeaveProgram[i].WP_Num, Main.WeaveProgram[i].WP_Title, Main.WeaveProgram[i].WP_Width, Main.WeaveProgram[i].WP_Step, Main.WeaveProgram[i].WP_DMode, Main.WeaveProgram[i].WP_WTimeL, Main.WeaveProgram[i].WP_WTimeR, false));
                            }
                        }
                        break;
                    case (int)UNIT_MODE.Metric2:
                        if (mode_pre == (int)UNIT_MODE.Metric)
                        {
                            regWP.Clear();
                            for (int i = 0; i < Main.WeaveProgram.Count; i++)
                            {
                                regWP.Add(new WP(Main.WeaveProgram[i].WP_Num, Main.WeaveProgram[i].WP_Title, Main.WeaveProgram[i].WP_Width, Main.WeaveProgram[i].WP_Step, Main.WeaveProgram[i].WP_DMode, Main.WeaveProgram[i].WP_WTimeL, Main.WeaveProgram[i].WP_WTimeR, false));
                            }
                        }
                        else if (mode_pre == (int)UNIT_MODE.Imperial || mode_pre == (int)UNIT_MODE.Imperial2)
                        {
                            regWP.Clear();
                            for (int i = 0; i < Main.WeaveProgram.Count; i++)
                            {
                                regWP.Add(new WP(Main.WeaveProgram[i].WP_Num, Main.WeaveProgram[i].WP_Title, Main.WeaveProgram[i].WP_Width, Main.WeaveProgram[i].WP_Step, Main.WeaveProgram[i].WP_DMode, Main.WeaveProgram[i].WP_WTimeL, Main.WeaveProgram[i].WP_WTimeR, false));
                            }
                        }
                        break;
                    case (int)UNIT_MODE.Imperial:
                    case (int)UNIT_MODE.Imperial2:
                        if (mode_pre == (int)UNIT_MODE.Metric)
                        {
                            regWP.Clear();
                            for (int i = 0; i < Main.WeaveProgram.Count; i++)
                            {
                                regWP.Add(new WP(Main.WeaveProgram[i].WP_Num, Main.WeaveProgram[i].WP_Title, Main.WeaveProgram[i].WP_Width, Main.WeaveProgram[i].WP_Step, Main.WeaveProgram[i].WP_DMode, Main.WeaveProgram[i].WP_WTimeL, Main.WeaveProgram[i].WP_WTimeR, false));
                            }
                        }
                        else if (mode_pre == (int)UNIT_MODE.Metric2)
                        {
                            regWP.Clear();
                            for (int i = 0; i < Main.WeaveProgram.Count; i++)
                            {
                                regWP.Add(new WP(Main.WeaveProgram[i].WP_Num, Main.WeaveProgram[i].WP_Title, Main.WeaveProgram[i].WP_Width, Main.WeaveProgram[i].WP_Step, Main.WeaveProgram[i].WP_DMode, Main.WeaveProgram[i].WP_WTimeL, Main.WeaveProgram[i].WP_WTimeR, false));
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Only tbWeaveStep is colored: red when the parsed value is below the unit mode's minimum,
        /// the same 3 or 0.12 that checkWP clamps to, and otherwise the fixed dark brush. Text that
        /// does not parse, such as empty or ".", leaves the color as it was.
        /// </summary>
        private void checkWPtext(TextBox sender)
        {
            if (!float.TryParse(sender.Text, out var floatResult))
            {
                return;
            }
            else
            {
                Brush brush1 = new SolidColorBrush(Color.FromRgb(50, 35, 38));
                if (sender.Name == "tbWeaveStep")
                {
                    switch (unit_mode)
                    {
                        case (int)UNIT_MODE.Metric:
                        case (int)UNIT_MODE.Metric2:
                            if (floatResult < 3)
                            {
                                sender.Foreground = Brushes.Red;
                            }
                            else
                                sender.Foreground = brush1;
                            break;
                        case (int)UNIT_MODE.Imperial:
                        case (int)UNIT_MODE.Imperial2:
                            if (floatResult < 0.12f)
                            {
                                sender.Foreground = Brushes.Red;
                            }
                            else
                                sender.Foreground = brush1;
                            break;
                    }
                }
            }
        }

        #endregion

        #region 數字鍵盤
        /// <summary>
        /// Keypad callback: stores the keypad's string as the box's last accepted text, which the
        /// TextChanged handlers fall back to when a change is rejected.
        /// </summary>
        private void PreviousTextChanged(TextBox textBox, string previousString)
        {
            previousText.AddOrUpdate(textBox, previousString);
        }
        #endregion

        #region 按鈕
        /// <summary>
        /// Rolls every WeaveProgram row back to its regWP snapshot and clears WP_Edit on all of
        /// them; WP_Num is not copied back. regWP is read with the same index i, so it must hold at
        /// least as many entries as WeaveProgram.
        /// </summary>
        private void Data_Initial(int index)
        {
            for (int i = 0; i < Main.WeaveProgram.Count; i++)
            {
                Main.WeaveProgram[i].WP_Title = regWP[i].WP_Title;
                Main.WeaveProgram[i].WP_Width = regWP[i].WP_Width;
                Main.WeaveProgram[i].WP_Step = regWP[i].WP_Step;
                Main.WeaveProgram[i].WP_DMode = regWP[i].WP_DMode;
                Main.WeaveProgram[i].WP_WTimeL = regWP[i].WP_WTimeL;
                Main.WeaveProgram[i].WP_WTimeR = regWP[i].WP_WTimeR;
                Main.WeaveProgram[i].WP_Edit = false;
            }
        }

        /// <summary>
        /// The button's Tag holds the 1-based row number, so Tag "3" puts WeaveProgram[2] into edit
        /// mode. Rolling all rows back first discards unconfirmed edits in other rows, so only the
        /// clicked row is flagged afterwards.
        /// </summary>
        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            string s = (sender as Button).Tag.ToString();
            int index = Convert.ToInt32(s);

            Data_Initial(regMLList - 1);

            // Abandons any edit the DataGrid still has open before the row flags change.
            Weave_Path_DataGrid.CancelEdit();
            Main.WeaveProgram[index - 1].WP_Edit = true;

            // Rebinds so the grid rereads the changed WP_Edit flags.
            Refresh();
        }

        /// <summary>
        /// Same rollback as Edit_Click, but the clicked row ends out of edit mode; the explicit
        /// false repeats what Data_Initial has already set.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            string s = (sender as Button).Tag.ToString();
            int index = Convert.ToInt32(s);

            Data_Initial(regMLList - 1);

            Weave_Path_DataGrid.CancelEdit();
            Main.WeaveProgram[index - 1].WP_Edit = false;

            Refresh();

        }

        /// <summary>
        /// Order matters: the bindings are pushed first so the clamp and the new snapshot see what
        /// was typed. checkWP gets no mode_cur, so it only raises steps to the current mode's
        /// minimum before regWP is rebuilt.
        /// </summary>
        private void Confirm_Click(object sender, RoutedEventArgs e)
        {
            string s = (sender as Button).Tag.ToString();
            int index = Convert.ToInt32(s);

            TextChangeConfirm();
            checkWP(unit_mode);
            // The confirmed values become the new rollback point for later Edit and Cancel clicks.
            regWP.Clear();
            for (int i = 0; i < Main.WeaveProgram.Count; i++)
            {
                regWP.Add(new WP(Main.WeaveProgram[i].WP_Num, Main.WeaveProgram[i].WP_Title, Main.WeaveProgram[i].WP_Width, Main.WeaveProgram[i].WP_Step, Main.WeaveProgram[i].WP_DMode, Main.WeaveProgram[i].WP_WTimeL, Main.WeaveProgram[i].WP_WTimeR, false));
            }

            Weave_Path_DataGrid.CancelEdit();
            Main.WeaveProgram[index - 1].WP_Edit = false;
            Refresh();
        }

        #endregion

        #region Unit check
        /// <summary>
        /// Passes the previous and current unit modes to checkWP, then writes localized header text
        /// with a unit suffix: mm for the metric modes, in for the imperial ones, and s for both
        /// dwell times in every mode. A unit mode outside the four cases leaves the headers as they
        /// were.
        /// </summary>
        private void UnitCheck()
        {
            checkWP(pre_unit_mode, unit_mode);
            string width = Main.FindResourceString("tb_WP_Width");
            string step = Main.FindResourceString("tb_WP_Step");
            string left = Main.FindResourceString("tb_WP_WTLeft");
            string right = Main.FindResourceString("tb_WP_WTRight");

            switch (unit_mode)
            {
                case (int)UNIT_MODE.Metric:
                    tbkWeaveWidth.Text = string.Format("{0}\n(mm)", width);
                    tbkWeaveStep.Text = string.Format("{0}\n(mm)", step);
                    tbWeaveWTL.Text = string.Format("{0}\n(s)", left);
                    tbWeaveWTR.Text = string.Format("{0}\n(s)", right);
                    break;
                case (int)UNIT_MODE.Metric2:
                    tbkWeaveWidth.Text = string.Format("{0}\n(mm)", width);
                    tbkWeaveStep.Text = string.Format("{0}\n(mm)", step);
                    tbWeaveWTL.Text = string.Format("{0}\n(s)", left);
                    tbWeaveWTR.Text = string.Format("{0}\n(s)", right);
                    break;
                case (int)UNIT_MODE.Imperial:
                    tbkWeaveWidth.Text = string.Format("{0}\n(in)", width);
                    tbkWeaveStep.Text = string.Format("{0}\n(in)", step);
                    tbWeaveWTL.Text = string.Format("{0}\n(s)", left);
                    tbWeaveWTR.Text = string.Format("{0}\n(s)", right);
                    break;
                case (int)UNIT_MODE.Imperial2:
                    tbkWeaveWidth.Text = string.Format("{0}\n(in)", width);
                    tbkWeaveStep.Text = string.Format("{0}\n(in)", step);
                    tbWeaveWTL.Text = string.Format("{0}\n(s)", left);
                    tbWeaveWTR.Text = string.Format("{0}\n(s)", right);
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Pushes the Text of every bound TextBox inside the grid into its source item, so values
        /// still sitting in the boxes reach WeaveProgram before Confirm_Click reads them; boxes
        /// with no Text binding are skipped.
        /// </summary>
        private void TextChangeConfirm()
        {
            var textBoxes = FindVisualChildren<TextBox>(Weave_Path_DataGrid);
            foreach (TextBox textBox in textBoxes)
            {
                BindingExpression be = textBox.GetBindingExpression(TextBox.TextProperty);

                if (be != null)
                {
                    be.UpdateSource();
                }
            }

        }

        #region Press Help Button

        #region Help Window
        private void btnWP_Help_Click(object sender, RoutedEventArgs e)
        {
            gWP_Help.Visibility = Visibility.Visible;
        }

        private void btnWP_HelpCancel_Click(object sender, RoutedEventArgs e)
        {
            // Hidden keeps the help panel's layout space, unlike Collapsed.
            gWP_Help.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Opens the numeric keypad beside the clicked box, and only when Variables[33].Var_Bool is
        /// true.
        /// </summary>
        private void Textbox_Num_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (Main.Variables[33].Var_Bool == false)
                return;

            TextBox clickedTextBoxT = sender as TextBox; // No try/catch
            Window windowT = Window.GetWindow(this);
            try
            {
                // KeyPadWindow is shared through UserControl1, so any open keypad is closed before
                // a new one is made for this box.
                if (UserControl1.KeyPadWindow != null && UserControl1.KeyPadWindow.IsVisible)
                {
                    KeyPadWindow.Close();
                }
                KeyPadWindow = new NumericKeyPad();
                // The lambda captures this box, so values the keypad sends are recorded as this
                // box's last accepted text.
                KeyPadWindow.SendMessage += new NumericKeyPad.setTextValue(text => PreviousTextChanged(clickedTextBoxT, text));
                KeyPadWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;

                Point relativePointT = clickedTextBoxT.TransformToAncestor(windowT)
                                          .Transform(new Point(0, 0));
                // Example: a window at Left 100 and a box at X 200 that is 80 wide give Left 100 +
                // 200 + 88 = 388. The keypad sits to the right of the box and 1.55 box heights
                // below its top.
                KeyPadWindow.Left = windowT.Left + relativePointT.X + clickedTextBoxT.ActualWidth * 1.1;
                KeyPadWindow.Top = windowT.Top + relativePointT.Y + clickedTextBoxT.ActualHeight * 1.55;
                // The distance is measured from the box's top edge. When less than 350 remains,
                // the keypad is raised; a 30-high box gives Y + 45 - 343, about 298 above the
                // box's top.
                if (SystemParameters.FullPrimaryScreenHeight - windowT.Top - relativePointT.Y < 350) //判斷文字框下距離螢幕底是否小於350
                {
                    KeyPadWindow.Top = windowT.Top + relativePointT.Y + clickedTextBoxT.ActualHeight * 1.5 - 343;
                }

                // In the same way, when less than 300 remains to the right edge, the keypad shifts
                // 400 to the left of its usual place.
                if (SystemParameters.FullPrimaryScreenWidth - windowT.Left - relativePointT.X < 300)//判斷文字框右距離螢幕右是否小於300
                {
                    KeyPadWindow.Left = windowT.Left + relativePointT.X + clickedTextBoxT.ActualWidth * 1.1 - 400;
                }

                KeyPadWindow.ResizeMode = System.Windows.ResizeMode.NoResize;

                // WPF requires AllowsTransparency to go with WindowStyle.None, and both must be
                // set before Show, or it throws.
                KeyPadWindow.AllowsTransparency = true;
                KeyPadWindow.WindowStyle = System.Windows.WindowStyle.None;


                KeyPadWindow.SetClickedTextBox(clickedTextBoxT);
                KeyPadWindow.Show();
                // Returns keyboard focus to the clicked box after the keypad is shown.
                clickedTextBoxT.Focus();
            }
            catch (Exception ex)
            {
                // Any failure while creating or placing the keypad is reported in a message box,
                // and no keypad is left open for this click.
                MessageBox.Show("Textbox Num Error: \n" + ex.Message);
            }
        }

        #endregion
        #endregion

        /// <summary>
        /// Setting DataContext to the same object would raise no change, so it is set to null
        /// first. The round trip makes every binding in the grid reread the rows, for example to
        /// pick up changed WP_Edit flags.
        /// </summary>
        private void Refresh()
        {
            var temp = Weave_Path_DataGrid.DataContext;
            Weave_Path_DataGrid.DataContext = null;
            Weave_Path_DataGrid.DataContext = temp;
        }
    }
}
