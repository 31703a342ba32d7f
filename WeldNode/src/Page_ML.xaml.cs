/*
 * Runs the multilayer page: a group grid lists the programs in Main.MLProgram, and a content grid
 * shows the rows of the chosen group through Main.MLDisplay, which is filled with that group's own
 * row objects. Selecting a group, editing a row, choosing a weld device or weave program, and
 * inserting or deleting rows all act on MLDisplay. The changed rows are then copied back into the
 * group's Program, and UserControl1.regML is taken again as a copy of every displayed row; Edit
 * and Cancel write that copy back to discard unconfirmed changes. After a row changes,
 * CheckedActive works out again whether the group is active. Number boxes are held to ranges by
 * regex on each key and on each text change, and can open a numeric keypad beside the box.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace WeldNode
{
    public partial class Page_ML :UserControl
    {
        /// <summary>
        /// Owner control that holds the shared program, display and variable collections; every
        /// handler reads or writes through it, so it must be set before the page loads.
        /// </summary>
        private UserControl1 Main = null;

        // The last valid text of each box, so a rejected change puts back that box's own value.
        private ConditionalWeakTable<TextBox, string> previousText = new ConditionalWeakTable<TextBox, string>();

        /// <summary>
        /// Choice lists for the weld device and weave program combo boxes, with "None" at index 0.
        /// Every row gets a reference to these same list objects, so refilling them on load also
        /// updates the choices of rows that already exist.
        /// </summary>
        private List<string> WDStringList = new List<string>();
        private List<string> WPStringList = new List<string>();

        /// <summary>
        /// The owner is stored after InitializeComponent; no handler can run before the constructor
        /// returns, so Main is set by the time Loaded fires.
        /// </summary>
        public Page_ML(UserControl1 main)
        {
            InitializeComponent();

            Main = main;
        }

        #region Group UC ListView Init
        /// <summary>
        /// Builds the combo lists, selects the first group, sets the unit labels, gives every
        /// displayed row the shared lists, and takes the first regML copy. The rows come from
        /// whatever Main.MLDisplay already holds; this method does not reload them from a group.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The counters start at 1 so that an entry's combo index equals its bracketed number.
            // Example: WeldDevice[0] becomes "[1] title" at index 1, so a row whose ML_WDNum is 1
            // refers to the first device and 0 means "None".
            int index = 1;
            int index_ = 1;

            WDStringList.Clear();
            WPStringList.Clear();

            WDStringList.Add("None");
            WPStringList.Add("None");

            foreach (var wd in Main.WeldDevice)
            {
                WDStringList.Add($"[{index}] {wd.WD_Title}");
                index += 1;
            }

            foreach (var wp in Main.WeaveProgram)
            {
                WPStringList.Add($"[{index_}] {wp.WP_Title}");
                index_ += 1;
            }

            // The group grid is positioned from the number of the first program, minus one for its
            // zero-based index. regMLList keeps the selected group's 1-based number for Edit and
            // Cancel.
            ML_Group_DataGrid.SelectedIndex = Main.MLProgram[0].ML_Num - 1;
            UserControl1.regMLList = Main.MLProgram[0].ML_Num;
            UnitCheck(UserControl1.unit_mode);

            foreach (var MD in Main.MLDisplay)
            {
                MD.ML_ListWD = WDStringList;
                MD.ML_ListWP = WPStringList;
            }

            // The copy has ML_Edit set to false on every row. Data_Initial restores from it later,
            // so it has to reflect the rows as last confirmed.
            UserControl1.regML.Clear();
            for (int i = 0; i < Main.MLDisplay.Count; i++)
            {
                UserControl1.regML.Add(new UserControl1.ML(
                    Main.MLDisplay[i].ML_Num,
                    Main.MLDisplay[i].ML_OnOff,
                    Main.MLDisplay[i].ML_X,
                    Main.MLDisplay[i].ML_Z,
                    Main.MLDisplay[i].ML_Ry,
                    Main.MLDisplay[i].ML_Rz,
                    Main.MLDisplay[i].ML_PRy,
                    false,
                    Main.MLDisplay[i].ML_WDNum,
                    Main.MLDisplay[i].ML_WPNum,
                    Main.MLDisplay[i].ML_ListWD,
                    Main.MLDisplay[i].ML_ListWP));
            }

            // Resetting the DataContext makes the content grid bind again to the rows and their
            // new combo lists.
            Refresh();

            // Selecting a row here does not set UserControl1.current_ML, so Insert and Delete do
            // nothing until a row is clicked.
            ML_Content_DataGrid.SelectedIndex = 0;
        }

        #endregion

        #region Multilayer Content Window 숫자 터치
        /// <summary>
        /// Opens a numeric keypad next to the touched box, but only while
        /// Main.Variables[33].Var_Bool is true. Any keypad that is already showing is closed first,
        /// so only one is open at a time through UserControl1.KeyPadWindow.
        /// </summary>
        private void Textbox_Num_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (Main.Variables[33].Var_Bool)
            {
                TextBox textBox = sender as TextBox;

                try
                {
                    if (UserControl1.KeyPadWindow != null)
                    {
                        if (UserControl1.KeyPadWindow.IsVisible)
                        {
                            UserControl1.KeyPadWindow.Close();
                        }
                    }

                    Window mainWindow = Window.GetWindow(this);
                    UserControl1.KeyPadWindow = new NumericKeyPad();
                    // Text the keypad sends is stored as the box's last valid value, so a later
                    // revert in SpConstrainNumeric_TextChanged has a value to return to.
                    UserControl1.KeyPadWindow.SendMessage += text => PreviousTextChanged(textBox, text);
                    UserControl1.KeyPadWindow.WindowStartupLocation = WindowStartupLocation.Manual;

                    // The box's top-left point, taken relative to the window and then offset by
                    // the window position, gives its screen position. The keypad is placed right
                    // of and below the box.
                    Point relativeLocation = textBox.TransformToAncestor(mainWindow).Transform(new Point(0, 0));
                    UserControl1.KeyPadWindow.Left = mainWindow.Left + relativeLocation.X + textBox.ActualWidth * 1.1;
                    UserControl1.KeyPadWindow.Top = mainWindow.Top + relativeLocation.Y + textBox.ActualHeight * 1.55;

                    // If less than 350 px remains between the box and the bottom of the screen,
                    // the keypad moves above instead. Example: a box 20 px high gets Top = window
                    // top + y + 30 - 343, which puts the keypad about 313 px above the box's top
                    // edge.
                    if (SystemParameters.FullPrimaryScreenHeight - mainWindow.Top - relativeLocation.Y < 350)
                    {
                        UserControl1.KeyPadWindow.Top = mainWindow.Top + relativeLocation.Y + textBox.ActualHeight * 1.5 - 343;
                    }

                    // Near the right edge the keypad moves 400 px to the left. Example: on a 1920
                    // px screen, a box at screen x 1700 leaves 220 px, which is under 300, so Left
                    // = 1700 + 1.1 × width - 400.
                    if (SystemParameters.FullPrimaryScreenWidth - mainWindow.Left - relativeLocation.X < 300)
                    {
                        UserControl1.KeyPadWindow.Left = mainWindow.Left + relativeLocation.X + textBox.ActualWidth * 1.1 - 400;
                    }

                    UserControl1.KeyPadWindow.ResizeMode = ResizeMode.NoResize;
                    UserControl1.KeyPadWindow.AllowsTransparency = true;
                    UserControl1.KeyPadWindow.WindowStyle = WindowStyle.None;

                    UserControl1.KeyPadWindow.SetClickedTextBox(textBox);

                    UserControl1.KeyPadWindow.Show();

                    // Focus goes back to the box after Show, so it stays the target for the keypad
                    // and for the text-change checks.
                    textBox.Focus();

                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Textbox Num Error: \n{ex.Message}");
                }
            }
        }
        /// <summary>
        /// Records a box's last valid text. AddOrUpdate replaces any earlier value for that box.
        /// </summary>
        private void PreviousTextChanged(TextBox textBox, string previousString)
        {
            previousText.AddOrUpdate(textBox, previousString);
        }
        #endregion

        #region Group Multilayer Insert, Delete Method
        /// <summary>
        /// index is the group's 1-based number, and the rows are read from MLProgram[index - 1], so
        /// program order must match ML_Num. The row objects themselves go into MLDisplay, so
        /// editing a displayed row edits the group directly.
        /// </summary>
        private void Display_MLProgram(int index)
        {
            UserControl1.MLLists selectList = Main.MLProgram.Where(x => x.ML_Num == index).FirstOrDefault();

            Main.MLDisplay.Clear();

            foreach (var item in Main.MLProgram[index - 1].Program)
            {
                item.ML_ListWD = WDStringList;
                item.ML_ListWP = WPStringList;

                Main.MLDisplay.Add(item);
            }
        }

        /// <summary>
        /// Switches the content grid to the clicked group, copies its rows into regML, records the
        /// group number, and makes the first row current. A click on anything whose DataContext is
        /// not an MLLists does nothing.
        /// </summary>
        private void ListViewItem_PreviewMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            var selectedItem = ((FrameworkElement)sender).DataContext as UserControl1.MLLists;

            if (selectedItem != null)
            {
                Display_MLProgram(selectedItem.ML_Num);

                UserControl1.regML.Clear();
                for (int i = 0; i < Main.MLDisplay.Count; i++)
                {
                    UserControl1.regML.Add(new UserControl1.ML(
                        Main.MLDisplay[i].ML_Num,
                        Main.MLDisplay[i].ML_OnOff,
                        Main.MLDisplay[i].ML_X,
                        Main.MLDisplay[i].ML_Z,
                        Main.MLDisplay[i].ML_Ry,
                        Main.MLDisplay[i].ML_Rz,
                        Main.MLDisplay[i].ML_PRy,
                        false,
                        Main.MLDisplay[i].ML_WDNum,
                        Main.MLDisplay[i].ML_WPNum,
                        Main.MLDisplay[i].ML_ListWD,
                        Main.MLDisplay[i].ML_ListWP));
                }

                UserControl1.regMLList = selectedItem.ML_Num;

                ML_Content_DataGrid.SelectedIndex = 0;
                // current_ML follows the grid's selection, so Insert, Delete and the combo
                // handlers act on row 1 of the new group until another row is clicked.
                UserControl1.current_ML = ML_Content_DataGrid.SelectedItem as UserControl1.ML;

                ML_Content_DataGrid.Items.Refresh();
            }
        }
        /// <summary>
        /// Tracks the last clicked content row as current_ML. Insert, Delete and the combo and
        /// checkbox handlers all use its ML_Num to locate the row.
        /// </summary>
        private void ListViewItem_PreviewMouseLeftButtonDown_Content(object sender, RoutedEventArgs e)
        {
            var selectedItem = ((FrameworkElement)sender).DataContext as UserControl1.ML;

            if (selectedItem != null)
            {
                UserControl1.current_ML = selectedItem;
            }
        }
        #endregion

        #region Group Multilayer Button Method
        private void btnML_Help_Click(object sender, RoutedEventArgs e)
        {
            gML_Help.Visibility = Visibility.Visible;
        }
        private void btnML_HelpCancel_Click(object sender, RoutedEventArgs e)
        {
            gML_Help.Visibility = Visibility.Hidden;
        }
        #endregion

        #region Group Multilayer Insert, Delete Method
        /// <summary>
        /// Blocks a key press when the text it would produce breaks the range pattern for that
        /// box's name. Boxes with any other name keep the empty pattern, which matches every
        /// string, so they accept any input.
        /// </summary>
        private void SpConstrainNumeric(object sender, TextCompositionEventArgs e)
        {
            TextBox spConstrain = sender as TextBox;

            int selectionStart = spConstrain.SelectionStart;
            StringBuilder newText = new StringBuilder(spConstrain.Text);
            Regex text = new Regex("");

            if (spConstrain.Name == "tbML_insX" || spConstrain.Name == "tbML_insZ" || spConstrain.Name == "TB_ML_X" || spConstrain.Name == "TB_ML_Z")
            {
                // X and Z allow an optional minus sign and either 0 to 199 with at most one
                // decimal digit, or 200, "200." or "200.0". An empty box or a lone "-" also
                // matches, so a value can be typed one character at a time. Example: "199.5"
                // passes, while "200.5" and "12.34" fail.
                text = new Regex(@"^(-?((200(\.0?)?)|((1[0-9][0-9]|[1-9]?[0-9])((\.[0-9]?)?)))?)$");
            }
            else if (spConstrain.Name == "tbML_insRY" || spConstrain.Name == "tbML_insRZ" || spConstrain.Name == "tbML_insPathRY" || spConstrain.Name == "TB_ML_Ry" || spConstrain.Name == "TB_ML_Rz" || spConstrain.Name == "TB_ML_PRy")
            {
                // Rotations allow whole numbers from -180 to 180 with no decimals. Example: "179"
                // and "-180" pass, while "181" and "18.5" fail.
                text = new Regex(@"^(-?((180)|((1[0-7][0-9]|[1-9]?[0-9])))?)$");
            }

            // The check is made against the text as it would be after the key replaces the
            // selected text at the caret.
            if (!text.IsMatch(newText.Remove(selectionStart, spConstrain.SelectionLength).Insert(selectionStart, e.Text).ToString()))
            {
                e.Handled = true;
            }
        }
        /// <summary>
        /// Runs after every change, including paste and keypad input, which the key check does not
        /// see. Text that matches becomes the box's new fallback value. The patterns match the key
        /// check, so the two checks agree.
        /// </summary>
        private void SpConstrainNumeric_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox spConstrain = sender as TextBox;
            string currentText = spConstrain.Text;

            Regex regex = new Regex("");

            if (spConstrain.Name == "tbML_insX" || spConstrain.Name == "tbML_insZ" || spConstrain.Name == "TB_ML_X" || spConstrain.Name == "TB_ML_Z")
            {
                regex = new Regex(@"^(-?((200(\.0?)?)|((1[0-9][0-9]|[1-9]?[0-9])((\.[0-9]?)?)))?)$");
            }
            else if (spConstrain.Name == "tbML_insRY" || spConstrain.Name == "tbML_insRZ" || spConstrain.Name == "tbML_insPathRY" || spConstrain.Name == "TB_ML_Ry" || spConstrain.Name == "TB_ML_Rz" || spConstrain.Name == "TB_ML_PRy")
            {
                regex = new Regex(@"^(-?((180?)|((1[0-7][0-9]|[1-9]?[0-9])))?)$");
            }

            if (regex.IsMatch(currentText))
            {
                previousText.AddOrUpdate(spConstrain, currentText);
            }
            else
            {
                // Text that fails the pattern, e.g. from paste or the keypad, is reverted to the
                // last value that passed in this same field.
                previousText.TryGetValue(spConstrain, out string lastText);
                // A box with no recorded value falls back to empty text. Setting Text raises this
                // handler again, and the empty text then matches and is stored.
                spConstrain.Text = lastText ?? string.Empty;
                // The caret goes to the end, so the next key is checked against the text with the
                // key appended.
                spConstrain.CaretIndex = spConstrain.Text.Length;
            }
        }
        #endregion

        #region Group Multilayer Insert, Delete Method
        /// <summary>
        /// Opens the insert panel only when a row is current. Both grids are disabled so the
        /// selected group and row cannot change while the panel is open, and the five fields are
        /// reset to "0", which passes both patterns.
        /// </summary>
        private void btnML_Insert_Click(object sender, RoutedEventArgs e)
        {
            if (UserControl1.current_ML != null)
            {
                gML_Insert.Visibility = Visibility.Visible;

                ML_Group_DataGrid.IsEnabled = false;
                ML_Content_DataGrid.IsEnabled = false;

                tbML_insX.Text = "0";
                tbML_insZ.Text = "0";
                tbML_insRY.Text = "0";
                tbML_insRZ.Text = "0";
                tbML_insPathRY.Text = "0";
            }
        }
        /// <summary>
        /// Removes the current row from the selected group and keeps the list at a fixed length.
        /// With no group selected, selectList is null and the exception is caught and shown, with
        /// nothing changed.
        /// </summary>
        private void btnML_Delete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (UserControl1.current_ML != null)
                {
                    UserControl1.MLLists selectList = ML_Group_DataGrid.SelectedItem as UserControl1.MLLists;

                    int groupNum = selectList.ML_Num;
                    int deleteNum = UserControl1.current_ML.ML_Num;

                    // The row is removed first, so a number that fits no row throws before any row
                    // changes. Every row after it is then renumbered down by one, so ML_Num keeps
                    // matching list index + 1, which all later lookups rely on through ML_Num - 1.
                    Main.MLDisplay.RemoveAt(deleteNum - 1);
                    foreach (var item in Main.MLDisplay)
                    {
                        if (item.ML_Num >= deleteNum)
                            item.ML_Num -= 1;
                    }
                    // A blank row numbered 200, off and with "None" for device and program, is
                    // added at index 199. Example: deleting row 5 of 200 turns the old rows 6 to
                    // 200 into 5 to 199, and the new blank row makes the count 200 again.
                    Main.MLDisplay.Insert(199, new UserControl1.ML(
                        200, false, 0, 0, 0, 0, 0, false, 0, 0, WDStringList, WPStringList));
                    ML_Content_DataGrid.Items.Refresh();
                    ML_Content_DataGrid.SelectedIndex = deleteNum - 1;
                    // The highlighted row is the current row, so a second Delete removes it.
                    UserControl1.current_ML = ML_Content_DataGrid.SelectedItem as UserControl1.ML;

                    // The group's Program is overwritten slot by slot from MLDisplay, so the group
                    // ends up with the display's order, and regML is taken again so Cancel cannot
                    // bring back the deleted row.
                    UserControl1.regML.Clear();
                    for (int i = 0; i < Main.MLDisplay.Count; i++)
                    {
                        Main.MLProgram[groupNum - 1].Program[i] = Main.MLDisplay[i];
                        UserControl1.regML.Add(new UserControl1.ML(
                            Main.MLDisplay[i].ML_Num,
                            Main.MLDisplay[i].ML_OnOff,
                            Main.MLDisplay[i].ML_X,
                            Main.MLDisplay[i].ML_Z,
                            Main.MLDisplay[i].ML_Ry,
                            Main.MLDisplay[i].ML_Rz,
                            Main.MLDisplay[i].ML_PRy,
                            false,
                            Main.MLDisplay[i].ML_WDNum,
                            Main.MLDisplay[i].ML_WPNum,
                            Main.MLDisplay[i].ML_ListWD,
                            Main.MLDisplay[i].ML_ListWP));
                    }

                    ML_Group_DataGrid.IsEnabled = true;

                    // The group's active flag is worked out again, because the deleted row may
                    // have been the only row that was on with both a device and a program.
                    CheckedActive(selectList, UserControl1.current_ML);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Delete Error: \n{ex.Message}");
            }
        }
        /// <summary>
        /// Inserts a row from the panel fields at the current row's position, so the current row
        /// and every row after it move down by one. The fields are parsed with the invariant
        /// culture for X and Z and as integers for the rotations.
        /// </summary>
        private void bt_insBefore_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (UserControl1.current_ML != null)
                {
                    UserControl1.MLLists selectList = ML_Group_DataGrid.SelectedItem as UserControl1.MLLists;

                    int groupNum = selectList.ML_Num;
                    int insertNum = UserControl1.current_ML.ML_Num;

                    // The fields are parsed before any row changes, so a field that does not parse
                    // leaves the numbering as it was.
                    UserControl1.ML insertML = new UserControl1.ML(
                        insertNum, false, float.Parse(tbML_insX.Text, CultureInfo.InvariantCulture), float.Parse(tbML_insZ.Text, CultureInfo.InvariantCulture), int.Parse(tbML_insRY.Text), int.Parse(tbML_insRZ.Text), int.Parse(tbML_insPathRY.Text), false, 0, 0, WDStringList, WPStringList);
                    // Every row numbered at or after the insert point goes up by one before the
                    // new row goes in, so the numbers still match the indexes afterwards.
                    foreach (var item in Main.MLDisplay)
                    {
                        if (item.ML_Num >= insertNum)
                            item.ML_Num += 1;
                    }
                    Main.MLDisplay.Insert(insertNum - 1, insertML);
                    // The row now at index 200 is dropped. Example: inserting before row 5 of 200
                    // makes the old rows 5 to 200 into 6 to 201, and removing index 200 removes
                    // the row numbered 201, leaving 200 rows.
                    Main.MLDisplay.RemoveAt(200);
                    ML_Content_DataGrid.Items.Refresh();
                    ML_Content_DataGrid.SelectedIndex = insertNum - 1;
                    // The new row becomes current, so a second insert is placed relative to it.
                    UserControl1.current_ML = ML_Content_DataGrid.SelectedItem as UserControl1.ML;

                    UserControl1.regML.Clear();
                    for (int i = 0; i < Main.MLDisplay.Count; i++)
                    {
                        Main.MLProgram[groupNum - 1].Program[i] = Main.MLDisplay[i];
                        UserControl1.regML.Add(new UserControl1.ML(
                            Main.MLDisplay[i].ML_Num,
                            Main.MLDisplay[i].ML_OnOff,
                            Main.MLDisplay[i].ML_X,
                            Main.MLDisplay[i].ML_Z,
                            Main.MLDisplay[i].ML_Ry,
                            Main.MLDisplay[i].ML_Rz,
                            Main.MLDisplay[i].ML_PRy,
                            false,
                            Main.MLDisplay[i].ML_WDNum,
                            Main.MLDisplay[i].ML_WPNum,
                            Main.MLDisplay[i].ML_ListWD,
                            Main.MLDisplay[i].ML_ListWP));
                    }

                    gML_Insert.Visibility = Visibility.Hidden;

                    ML_Group_DataGrid.IsEnabled = true;
                    ML_Content_DataGrid.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                // The panel stays open, so the field can be mended or the insert cancelled.
                MessageBox.Show($"Insert Error: \n{ex.Message}");
            }
        }
        /// <summary>
        /// Inserts a row from the panel fields just after the current row, with the same 200-row
        /// limit as inserting before.
        /// </summary>
        private void bt_insAfter_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (UserControl1.current_ML != null)
                {
                    UserControl1.MLLists selectList = ML_Group_DataGrid.SelectedItem as UserControl1.MLLists;

                    int groupNum = selectList.ML_Num;
                    int insertNum = UserControl1.current_ML.ML_Num;

                    // When the current row is the last one, the new row takes its index and number
                    // instead. Example: with 200 rows and row 200 current, the new row goes in at
                    // index 199 as number 200, and RemoveAt(200) then drops the row that was last,
                    // so the new row replaces it.
                    if (insertNum == Main.MLDisplay.Count)
                    {
                        Main.MLDisplay.Insert(insertNum - 1, new UserControl1.ML(
                            insertNum, false, float.Parse(tbML_insX.Text, CultureInfo.InvariantCulture), float.Parse(tbML_insZ.Text, CultureInfo.InvariantCulture), int.Parse(tbML_insRY.Text), int.Parse(tbML_insRZ.Text), int.Parse(tbML_insPathRY.Text), false, 0, 0, WDStringList, WPStringList));
                        Main.MLDisplay.RemoveAt(200);
                        ML_Content_DataGrid.Items.Refresh();
                        ML_Content_DataGrid.SelectedIndex = insertNum - 1;
                    }
                    else
                    {
                        // Only rows after the selected one shift; the new row goes at index
                        // insertNum and gets number insertNum + 1. Example: selecting layer 5 puts
                        // the new row at index 5 as layer 6, and the old 6..199 become 7..200. The
                        // fields are parsed before the shift.
                        UserControl1.ML insertML = new UserControl1.ML(
                            insertNum + 1, false, float.Parse(tbML_insX.Text, CultureInfo.InvariantCulture), float.Parse(tbML_insZ.Text, CultureInfo.InvariantCulture), int.Parse(tbML_insRY.Text), int.Parse(tbML_insRZ.Text), int.Parse(tbML_insPathRY.Text), false, 0, 0, WDStringList, WPStringList);
                        foreach (var item in Main.MLDisplay)
                        {
                            if (item.ML_Num >= insertNum + 1)
                                item.ML_Num += 1;
                        }
                        // This follows the renumbering loop, so the new row at index insertNum
                        // lines up with the shifted rows after it.
                        Main.MLDisplay.Insert(insertNum, insertML);
                        Main.MLDisplay.RemoveAt(200);
                        ML_Content_DataGrid.Items.Refresh();
                        ML_Content_DataGrid.SelectedIndex = insertNum;
                    }
                    UserControl1.current_ML = ML_Content_DataGrid.SelectedItem as UserControl1.ML;

                    UserControl1.regML.Clear();
                    for (int i = 0; i < Main.MLDisplay.Count; i++)
                    {
                        Main.MLProgram[groupNum - 1].Program[i] = Main.MLDisplay[i];
                        UserControl1.regML.Add(new UserControl1.ML(
                            Main.MLDisplay[i].ML_Num,
                            Main.MLDisplay[i].ML_OnOff,
                            Main.MLDisplay[i].ML_X,
                            Main.MLDisplay[i].ML_Z,
                            Main.MLDisplay[i].ML_Ry,
                            Main.MLDisplay[i].ML_Rz,
                            Main.MLDisplay[i].ML_PRy,
                            false,
                            Main.MLDisplay[i].ML_WDNum,
                            Main.MLDisplay[i].ML_WPNum,
                            Main.MLDisplay[i].ML_ListWD,
                            Main.MLDisplay[i].ML_ListWP));
                    }

                    gML_Insert.Visibility = Visibility.Hidden;

                    ML_Group_DataGrid.IsEnabled = true;
                    ML_Content_DataGrid.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                // The panel stays open, so the field can be mended or the insert cancelled.
                MessageBox.Show($"Insert Error: \n{ex.Message}");
            }
        }
        /// <summary>
        /// Closes the panel without changing any row and enables both grids again.
        /// </summary>
        private void btnML_InsertCancel_Click(object sender, RoutedEventArgs e)
        {
            gML_Insert.Visibility = Visibility.Hidden;

            ML_Group_DataGrid.IsEnabled = true;
            ML_Content_DataGrid.IsEnabled = true;
        }
        #endregion

        #region 멀티레이어 수정, 확인, 취소 메소드
        /// <summary>
        /// Writes the regML copy back into the rows of the group at zero-based index, which resets
        /// ML_Edit to false on every row. It restores position, rotation, device, program and their
        /// lists, but not ML_OnOff. A negative index leaves every row as it is. The loop bound is
        /// the displayed row count, so regML must hold at least that many rows.
        /// </summary>
        private void Data_Initial(int index)
        {
            for (int i = 0; i < Main.MLDisplay.Count; i++)
            {
                if (index >= 0)
                {
                    Main.MLProgram[index].Program[i].ML_X = UserControl1.regML[i].ML_X;
                    Main.MLProgram[index].Program[i].ML_Z = UserControl1.regML[i].ML_Z;
                    Main.MLProgram[index].Program[i].ML_Ry = UserControl1.regML[i].ML_Ry;
                    Main.MLProgram[index].Program[i].ML_Rz = UserControl1.regML[i].ML_Rz;
                    Main.MLProgram[index].Program[i].ML_PRy = UserControl1.regML[i].ML_PRy;
                    Main.MLProgram[index].Program[i].ML_Edit = false;
                    Main.MLProgram[index].Program[i].ML_WDNum = UserControl1.regML[i].ML_WDNum;
                    Main.MLProgram[index].Program[i].ML_WPNum = UserControl1.regML[i].ML_WPNum;
                    Main.MLProgram[index].Program[i].ML_ListWD = UserControl1.regML[i].ML_ListWD;
                    Main.MLProgram[index].Program[i].ML_ListWP = UserControl1.regML[i].ML_ListWP;
                }
            }
        }
        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            // Retrieve the tag of the clicked button
            string tagValue = (sender as System.Windows.Controls.Button).Tag.ToString();

            // Convert the tag value to the appropriate type if necessary
            int ind = Convert.ToInt32(tagValue); // Assuming tag value is an integer

            // Unconfirmed edits on any row of the shown group are undone first. Because the
            // displayed rows are the group's own objects, only row ind ends up in edit mode.
            // Example: clicking Edit on row 3 while row 7 is being edited restores row 7 and opens
            // row 3.
            Data_Initial(UserControl1.regMLList - 1);

            ML_Content_DataGrid.CancelEdit();
            Main.MLDisplay[ind - 1].ML_Edit = true;

            ML_Content_DataGrid.Items.Refresh();
        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Retrieve the tag of the clicked button
            string tagValue = (sender as System.Windows.Controls.Button).Tag.ToString();

            // Convert the tag value to the appropriate type if necessary
            int ind = Convert.ToInt32(tagValue); // Assuming tag value is an integer

            // Cancel restores every row of the shown group from the last confirmed copy, not only
            // the row whose button was pressed.
            Data_Initial(UserControl1.regMLList - 1);

            ML_Content_DataGrid.CancelEdit();
            Main.MLDisplay[ind - 1].ML_Edit = false;

            ML_Content_DataGrid.Items.Refresh();
        }
        private void Confirm_Click(object sender, RoutedEventArgs e)
        {
            // Retrieve the tag of the clicked button
            string tagValue = (sender as System.Windows.Controls.Button).Tag.ToString();

            // Convert the tag value to the appropriate type if necessary
            int ind = Convert.ToInt32(tagValue); // Assuming tag value is an integer

            // Values still held in the grid's controls are pushed into the row objects before the
            // new copy is taken, so the copy includes the confirmed edit.
            TextChangeConfirm("MP");

            UserControl1.regML.Clear();
            for (int i = 0; i < Main.MLDisplay.Count; i++)
            {
                UserControl1.regML.Add(new UserControl1.ML(
                    Main.MLDisplay[i].ML_Num,
                    Main.MLDisplay[i].ML_OnOff,
                    Main.MLDisplay[i].ML_X,
                    Main.MLDisplay[i].ML_Z,
                    Main.MLDisplay[i].ML_Ry,
                    Main.MLDisplay[i].ML_Rz,
                    Main.MLDisplay[i].ML_PRy,
                    false,
                    Main.MLDisplay[i].ML_WDNum,
                    Main.MLDisplay[i].ML_WPNum,
                    Main.MLDisplay[i].ML_ListWD,
                    Main.MLDisplay[i].ML_ListWP));
            }

            ML_Content_DataGrid.CancelEdit();
            Main.MLDisplay[ind - 1].ML_Edit = false;

            ML_Content_DataGrid.Items.Refresh();
        }
        /// <summary>
        /// Walks every TextBox and CheckBox in the content grid's visual tree and updates the
        /// source of each bound value. Controls without a binding on that property are skipped. The
        /// mode argument does not affect what is done.
        /// </summary>
        private void TextChangeConfirm(string mode)
        {
            foreach (var x in UserControl1.FindVisualChildren<TextBox>(ML_Content_DataGrid))
            {
                BindingExpression be = x.GetBindingExpression(TextBox.TextProperty);
                if (be != null)
                {
                    be.UpdateSource();
                }
            }

            foreach (var x in UserControl1.FindVisualChildren<CheckBox>(ML_Content_DataGrid))
            {
                BindingExpression be = x.GetBindingExpression(CheckBox.IsCheckedProperty);
                if (be != null)
                {
                    be.UpdateSource();
                }
            }
        }
        #endregion

        #region Group Multilayer Unit 변환
        /// <summary>
        /// Sets the X and Z headers of the grid and of the insert panel to mm or inches. A null
        /// unit mode, or one outside the four listed cases, leaves the labels unchanged.
        /// </summary>
        private void UnitCheck(int? _unitMode)
        {
            switch (_unitMode)
            {
                case (int)UserControl1.UNIT_MODE.Metric:
                case (int)UserControl1.UNIT_MODE.Metric2:
                    tbkMultilayerX.Text = "X\n(mm)";
                    tbkMultilayerZ.Text = "Z\n(mm)";
                    tbkMLIX.Text = "X\n(mm)";
                    tbkMLIZ.Text = "Z\n(mm)";
                    break;
                case (int)UserControl1.UNIT_MODE.Imperial:
                case (int)UserControl1.UNIT_MODE.Imperial2:
                    tbkMultilayerX.Text = "X\n(in)";
                    tbkMultilayerZ.Text = "Z\n(in)";
                    tbkMLIX.Text = "X\n(in)";
                    tbkMLIZ.Text = "Z\n(in)";
                    break;
            }
        }
        #endregion



        #region Basic Method
        /// <summary>
        /// Stores the chosen combo index as the current row's device number. Index 0 is "None", and
        /// index n is the n-th device. The method then takes regML again, so Cancel keeps the new
        /// choice, and works out the group's active flag again.
        /// </summary>
        private void WDComboBox_DropDownClosed(object sender, EventArgs e)
        {
            UserControl1.MLLists selectList = ML_Group_DataGrid.SelectedItem as UserControl1.MLLists;

            if (UserControl1.current_ML != null && selectList != null)
            {
                ComboBox wd = sender as ComboBox;
                int index = UserControl1.current_ML.ML_Num;
                // The row is found by ML_Num - 1, which relies on row numbers matching list
                // positions.
                Main.MLDisplay[index - 1].ML_WDNum = wd.SelectedIndex;

                UserControl1.regML.Clear();
                for (int i = 0; i < Main.MLDisplay.Count; i++)
                {
                    UserControl1.regML.Add(new UserControl1.ML(
                        Main.MLDisplay[i].ML_Num,
                        Main.MLDisplay[i].ML_OnOff,
                        Main.MLDisplay[i].ML_X,
                        Main.MLDisplay[i].ML_Z,
                        Main.MLDisplay[i].ML_Ry,
                        Main.MLDisplay[i].ML_Rz,
                        Main.MLDisplay[i].ML_PRy,
                        false,
                        Main.MLDisplay[i].ML_WDNum,
                        Main.MLDisplay[i].ML_WPNum,
                        Main.MLDisplay[i].ML_ListWD,
                        Main.MLDisplay[i].ML_ListWP));
                }

                CheckedActive(selectList, UserControl1.current_ML);
            }
        }
        /// <summary>
        /// The same as the device handler, but for the weave program number of the current row.
        /// </summary>
        private void WPComboBox_DropDownClosed(object sender, EventArgs e)
        {
            UserControl1.MLLists selectList = ML_Group_DataGrid.SelectedItem as UserControl1.MLLists;

            if (UserControl1.current_ML != null && selectList != null)
            {
                ComboBox wp = sender as ComboBox;
                int index = UserControl1.current_ML.ML_Num;

                Main.MLDisplay[index - 1].ML_WPNum = wp.SelectedIndex;

                UserControl1.regML.Clear();
                for (int i = 0; i < Main.MLDisplay.Count; i++)
                {
                    UserControl1.regML.Add(new UserControl1.ML(
                        Main.MLDisplay[i].ML_Num,
                        Main.MLDisplay[i].ML_OnOff,
                        Main.MLDisplay[i].ML_X,
                        Main.MLDisplay[i].ML_Z,
                        Main.MLDisplay[i].ML_Ry,
                        Main.MLDisplay[i].ML_Rz,
                        Main.MLDisplay[i].ML_PRy,
                        false,
                        Main.MLDisplay[i].ML_WDNum,
                        Main.MLDisplay[i].ML_WPNum,
                        Main.MLDisplay[i].ML_ListWD,
                        Main.MLDisplay[i].ML_ListWP));
                }

                CheckedActive(selectList, UserControl1.current_ML);
            }
        }
        /// <summary>
        /// Toggling a row's checkbox only works out the group's active flag again; the checkbox
        /// itself changes ML_OnOff through its binding.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            UserControl1.MLLists selectList = ML_Group_DataGrid.SelectedItem as UserControl1.MLLists;
            
            if (UserControl1.current_ML != null && selectList != null)
            {
                CheckedActive(selectList, UserControl1.current_ML);
            }
        }
        /// <summary>
        /// A group is active only when at least one row that is on has both a device and a program
        /// other than "None". Example: a row that is on with device 2 and program 0 does not count,
        /// while a row that is on with device 2 and program 1 does. The flag is cleared first, so a
        /// group with no qualifying rows ends up inactive.
        /// </summary>
        private void CheckedActive(UserControl1.MLLists mLLists, UserControl1.ML mL)
        {
            int groupIndex = mLLists.ML_Num;
            int contentIndex = mL.ML_Num;

            Main.MLProgram[groupIndex - 1].ML_isActive = false;

            // The group's Program is read here rather than MLDisplay. The insert and delete
            // handlers copy MLDisplay into Program first, so both hold the same rows.
            var onOn = Main.MLProgram[groupIndex - 1].Program.Where(x => x.ML_OnOff == true);

            if (onOn.Any())
            {
                foreach (var x in onOn)
                {
                    if (x.ML_WDNum != 0 && x.ML_WPNum != 0)
                    {
                        Main.MLProgram[groupIndex - 1].ML_isActive = true;
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Setting DataContext to null and then restoring it makes every binding in the content
        /// grid evaluate again against the same object.
        /// </summary>
        private void Refresh()
        {
            var dataContext = ML_Content_DataGrid.DataContext;
            ML_Content_DataGrid.DataContext = null; ;
            ML_Content_DataGrid.DataContext = dataContext;
        }
        #endregion
    }
}
