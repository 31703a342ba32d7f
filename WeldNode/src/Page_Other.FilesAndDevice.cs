/*
 * Saves the page's welding settings to one text file and loads them back, and handles a few
 * settings controls on the same page. Upload serializes each shared collection on Main in a fixed
 * order and writes the JSON pieces back to back. Load reads the chosen file, splits it into
 * top-level arrays and deserializes them by position into the same Main collections. It then
 * rebuilds the UserControl1 reg copies and raises change notifications. The Modbus device combo
 * and text box share Variables_Modbus: entry 0 holds the chosen device name and entries 1 to 5
 * hold the devices' names and values.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Newtonsoft.Json;

using TMcraft;

namespace WeldNode
{
    public partial class Page_Other : UserControl
    {
        /// <summary>
        /// Restores every setting from the selected file by chunk position, so the order must match
        /// what btnFileUpload_Click writes: 0 weld devices, 1 weave programs, 2 ML programs, 3
        /// Modbus settings, 4 variables, 5 to 10 the variable groups, 11 the IO list, and then the
        /// optional 12 path and 13 to 15 laser tracking and arc gas.
        /// </summary>
        private void btnFileLoad_Click(object sender, RoutedEventArgs e)
        {
            // If reading or deserializing throws, the catch below handles it, but any collections
            // assigned before the failing step keep their new values.
            try
            {
                // With no file selected the click does nothing.
                if (listTextFiles.SelectedIndex != -1)
                {
                    string text;

                    // The file is read from the folder the list was filled from.
                    if (Directory.Exists("../../../TextFiles"))
                        text = File.ReadAllText("../../../TextFiles/" + listTextFiles.SelectedItem?.ToString());
                    else
                        text = File.ReadAllText("../" + listTextFiles.SelectedItem?.ToString());

                    // textList collects the chunks, startIndex marks where the current chunk
                    // began, depth counts open brackets and inString tells whether the scan is
                    // inside a quoted value.
                    List<string> textList = new List<string>();
                    int startIndex = 0;
                    int depth = 0;
                    bool inString = false;
                    // Splits the file into its top-level JSON arrays by bracket depth. Each chunk
                    // ends where depth returns to zero, so "[a][b]" gives "[a]" and "[b]".
                    // Brackets inside string values are not counted: a string runs to the next
                    // quote that no backslash escapes. Any text outside brackets also hits depth
                    // zero and becomes its own chunk.
                    for (int i = 0; i < text.Length; i++)
                    {
                        if (inString)
                        {
                            // This i++ together with the loop's own i++ skips the character after
                            // a backslash, so an escaped quote inside a value does not end the
                            // string.
                            if (text[i] == '\\')
                                i++;
                            else if (text[i] == '"')
                                inString = false;
                            continue;
                        }
                        if (text[i] == '"')
                            inString = true;
                        else if (text[i] == '[')
                            depth++;
                        else if (text[i] == ']')
                            depth--;

                        // For "[1,[2]]" depth runs 1,1,1,2,2,1,0, so a chunk is cut only at the
                        // final bracket, and a ']' inside a quoted value such as "a]" never lowers
                        // depth.
                        if (depth == 0)
                        {
                            // The length i - startIndex + 1 includes the closing bracket; with
                            // startIndex 0 and i 6 this takes all 7 characters of "[1,[2]]", and
                            // the next chunk starts at 7.
                            textList.Add(text.Substring(startIndex, i - startIndex + 1));
                            startIndex = i + 1;
                        }
                    }

                    // Twelve is the number of sections a file needs. The path, laser tracking and
                    // arc gas sections after them are optional, so a file with only the first
                    // twelve still loads.
                    if (textList.Count >= 12)
                    {
                        // Each chunk is taken by position only, so text between the arrays that
                        // becomes its own chunk would shift every later section.
                        string jsonWeldDevice = textList[0]; string jsonWeaveProgram = textList[1]; string jsonMLProgram = textList[2]; string jsonModbusSetting = textList[3]; string jsonVariables = textList[4]; 
                        string jsonVariables_Modbus = textList[5]; string jsonVariables_ArcTrigger = textList[6]; string jsonVariables_ArcCheck = textList[7]; string jsonVariables_WireFoward = textList[8]; string jsonVariables_WireBackward = textList[9]; string jsonVariables_Gas = textList[10]; string jsonIO_List = textList[11];

                        // Newtonsoft returns null for the JSON literal null, and in that case
                        // regWD is left as it was.
                        Main.WeldDevice = JsonConvert.DeserializeObject<ObservableCollection<UserControl1.WD>>(jsonWeldDevice);
                        if (Main.WeldDevice != null)
                        {
                            // regWD is cleared and refilled with new WD objects built from the
                            // loaded values, passing false and two zeros for the last three
                            // arguments rather than the loaded ones.
                            UserControl1.regWD.Clear();
                            for (int i = 0; i < Main.WeldDevice.Count; i++)
                            {
                                UserControl1.regWD.Add(new UserControl1.WD(Main.WeldDevice[i].WD_Num, Main.WeldDevice[i].WD_Title,
                                                                            Main.WeldDevice[i].WD_SVoltage, Main.WeldDevice[i].WD_SCurrent, Main.WeldDevice[i].WD_STime, Main.WeldDevice[i].WD_SJob,
                                                                            Main.WeldDevice[i].WD_EVoltage, Main.WeldDevice[i].WD_ECurrent, Main.WeldDevice[i].WD_ETime, Main.WeldDevice[i].WD_EJob,
                                                                            Main.WeldDevice[i].WD_LWSpeed, Main.WeldDevice[i].WD_RWSpeed, Main.WeldDevice[i].WD_MSpeed, Main.WeldDevice[i].WD_Blending, false,
                                                                            0, 0));
                            }
                        }

                        Main.WeaveProgram = JsonConvert.DeserializeObject<ObservableCollection<UserControl1.WP>>(jsonWeaveProgram);
                        if (Main.WeaveProgram != null)
                        {
                            UserControl1.regWP.Clear();
                            for (int i = 0; i < Main.WeaveProgram.Count; i++)
                            {
                                // The same rebuild is done for weave programs: new WP objects with
                                // false as the last argument.
                                UserControl1.regWP.Add(new UserControl1.WP(Main.WeaveProgram[i].WP_Num, Main.WeaveProgram[i].WP_Title,
                                                                            Main.WeaveProgram[i].WP_Width, Main.WeaveProgram[i].WP_Step, Main.WeaveProgram[i].WP_DMode, Main.WeaveProgram[i].WP_WTimeL, Main.WeaveProgram[i].WP_WTimeR, false));
                            }
                        }

                        Main.MLProgram = JsonConvert.DeserializeObject<ObservableCollection<UserControl1.MLLists>>(jsonMLProgram);
                        if (Main.MLProgram != null)
                        {
                            // Pads each of the first ten ML lists to 200 rows with blank rows
                            // numbered i + 1. A list saved with 150 rows gets rows 151 to 200. The
                            // loop indexes lists 0 to 9 directly, so the loaded data must hold at
                            // least ten lists.
                            for (int l = 0; l < 10; l++)
                            {
                                if (Main.MLProgram[l].Program.Count < 200)
                                {
                                    for (int i = Main.MLProgram[l].Program.Count; i < 200; i++)
                                    {
                                        Main.MLProgram[l].Program.Add(new UserControl1.ML(i + 1, false, 0, 0, 0, 0, 0, false, 0, 0, null, null));
                                    }
                                }
                            }

                            // ML_isActive is recomputed rather than taken from the file. It
                            // becomes true when at least one row is switched on and has both a
                            // nonzero WD number and a nonzero WP number; a row that is on with WD
                            // 2 and WP 0 does not count.
                            for (int l = 0; l < 10; l++)
                            {
                                Main.MLProgram[l].ML_isActive = false;

                                var wdWPPairs = Main.MLProgram[l].Program.Where(x => x.ML_OnOff == true);

                                if (wdWPPairs.Any())
                                {
                                    foreach (var item in wdWPPairs)
                                    {
                                        if (item.ML_WDNum != 0 && item.ML_WPNum != 0)
                                        {
                                            Main.MLProgram[l].ML_isActive = true;
                                            break;
                                        }
                                    }
                                }
                            }

                            // After a load the display shows list 0, and regML is rebuilt from
                            // those 200 rows.
                            Main.MLDisplay.Clear();
                            UserControl1.regML.Clear();
                            for (int i = 0; i < 200; i++)
                            {
                                Main.MLDisplay.Add(Main.MLProgram[0].Program[i]);
                            }
                            for (int i = 0; i < Main.MLDisplay.Count; i++)
                            {
                                // Each regML row copies the loaded numbers but is given false for
                                // the eighth argument and null for the last two.
                                UserControl1.regML.Add(new UserControl1.ML(Main.MLDisplay[i].ML_Num, Main.MLDisplay[i].ML_OnOff, Main.MLDisplay[i].ML_X, Main.MLDisplay[i].ML_Z, Main.MLDisplay[i].ML_Ry,
                                                                            Main.MLDisplay[i].ML_Rz, Main.MLDisplay[i].ML_PRy, false, Main.MLDisplay[i].ML_WDNum, Main.MLDisplay[i].ML_WPNum, null, null));
                            }
                        }

                        // Modbus settings are rebuilt the same way, with false as the last
                        // constructor argument.
                        Main.ModbusSetting = JsonConvert.DeserializeObject<ObservableCollection<UserControl1.Modbus>>(jsonModbusSetting);
                        if (Main.ModbusSetting != null)
                        {
                            UserControl1.regModbus.Clear();
                            for (int i = 0; i < Main.ModbusSetting.Count; i++)
                            {
                                UserControl1.regModbus.Add(new UserControl1.Modbus(Main.ModbusSetting[i].Modbus_Num, Main.ModbusSetting[i].Modbus_Title, Main.ModbusSetting[i].Modbus_Address, Main.ModbusSetting[i].Modbus_Type, Main.ModbusSetting[i].Modbus_ScaleMul, Main.ModbusSetting[i].Modbus_ScaleAdd, false));
                            }
                        }

                        // Main.Variables is not replaced. Each loaded item is written into the
                        // existing collection by index, so the same collection object stays in
                        // place and entries beyond the loaded count keep their old values.
                        ObservableCollection<UserControl1.Var> loadVariables = JsonConvert.DeserializeObject<ObservableCollection<UserControl1.Var>>(jsonVariables);
                        for (int i = 0; i < loadVariables.Count; i++)
                            Main.Variables[i] = loadVariables[i];

                        // These variable groups, unlike Main.Variables, are replaced outright by
                        // the deserialized collections.
                        Main.Variables_Modbus = JsonConvert.DeserializeObject<ObservableCollection<UserControl1.Var>>(jsonVariables_Modbus);
                        Main.Variables_ArcTrigger = JsonConvert.DeserializeObject<ObservableCollection<UserControl1.Var>>(jsonVariables_ArcTrigger);
                        Main.Variables_ArcCheck = JsonConvert.DeserializeObject<ObservableCollection<UserControl1.Var>>(jsonVariables_ArcCheck);
                        Main.Variables_WireForward = JsonConvert.DeserializeObject<ObservableCollection<UserControl1.Var>>(jsonVariables_WireFoward);
                        Main.Variables_WireBackward = JsonConvert.DeserializeObject<ObservableCollection<UserControl1.Var>>(jsonVariables_WireBackward);
                        Main.Variables_Gas = JsonConvert.DeserializeObject<ObservableCollection<UserControl1.Var>>(jsonVariables_Gas);
                        Main.IO_List = JsonConvert.DeserializeObject<ObservableCollection<ObservableCollection<UserControl1.IO>>>(jsonIO_List);
                        // The IO groups are applied only when there are at least 11 groups and the
                        // first one has exactly 17 entries. Otherwise every IO field keeps its
                        // previous value even though IO_List itself was replaced.
                        if (Main.IO_List.Count >= 11)
                        {
                            if (Main.IO_List[0].Count == 17)
                            {
                                Main.IO_WireForward = Main.IO_List[0];
                                Main.IO_WireBackward = Main.IO_List[1];
                                Main.IO_Gas = Main.IO_List[2];
                                Main.IO_ArcTrigger_On = Main.IO_List[3];
                                Main.IO_ArcTrigger_End = Main.IO_List[4];
                                Main.IO_ArcTrigger_Off = Main.IO_List[5];
                                Main.IO_ArcCheck_On = Main.IO_List[6];
                                Main.IO_ArcCheck_Off = Main.IO_List[7];
                                Main.IO_WireForward_D = Main.IO_List[8];
                                Main.IO_WireBackward_D = Main.IO_List[9];
                                Main.IO_Gas_D = Main.IO_List[10];
                                // Groups 11 and 12 are read only when exactly 13 groups are
                                // present. A file with 11 groups leaves IO_GasArcOn and
                                // IO_GasArcOff unchanged.
                                if (Main.IO_List.Count == 13)
                                {
                                    Main.IO_GasArcOn = Main.IO_List[11];
                                    Main.IO_GasArcOff = Main.IO_List[12];
                                }
                            }
                        }

                        // Names of Modbus entries 3 to 5 are set to fixed values after every load,
                        // whatever the file held, while entries 1 and 2 keep their loaded names.
                        Main.Variables_Modbus[3].Var_Name = "mtcp_Device1";
                        Main.Variables_Modbus[4].Var_Name = "mtcp_Device2";
                        Main.Variables_Modbus[5].Var_Name = "mtcp_Device3";

                        // Raises a change notification for each reassigned collection so bindings
                        // pick up the new objects.
                        OnPropertyChanged("WeldDevice"); OnPropertyChanged("WeaveProgram"); OnPropertyChanged("MLProgram"); OnPropertyChanged("ModbusSetting"); OnPropertyChanged("Variables");
                        OnPropertyChanged("Variables_Modbus"); OnPropertyChanged("Variables_ArcTrigger");
                        OnPropertyChanged("Variables_ArcCheck"); OnPropertyChanged("Variables_WireForward"); OnPropertyChanged("Variables_WireBackward"); OnPropertyChanged("Variables_Gas"); OnPropertyChanged("IO_List");
                        OnPropertyChanged("IO_WireForward"); OnPropertyChanged("IO_WireBackward"); OnPropertyChanged("IO_Gas");
                        OnPropertyChanged("IO_ArcTrigger_On"); OnPropertyChanged("IO_ArcTrigger_End"); OnPropertyChanged("IO_ArcTrigger_Off");
                        OnPropertyChanged("IO_ArcCheck_On"); OnPropertyChanged("IO_ArcCheck_Off");
                        OnPropertyChanged("IO_WireForward_D"); OnPropertyChanged("IO_WireBackward_D"); OnPropertyChanged("IO_Gas_D");
                        OnPropertyChanged("IO_GasArcOn"); OnPropertyChanged("IO_GasArcOff");
                        // Runs only after every collection has been replaced and announced.
                        Initialization_Welding_Modbus();

                        // Finds the device entry, 1 to 5, whose name equals the selection stored
                        // in entry 0's data. If entry 0 holds "mtcp_Device3", it matches entry 5,
                        // which selects combo index 4 and shows entry 5's data. With no match the
                        // combo and text box are left unchanged.
                        for (int i = 1; i < 6; i++)
                        {
                            if (Main.Variables_Modbus != null && Main.Variables_Modbus[i].Var_Name == Main.Variables_Modbus[0].Var_Data)
                            {
                                CB_Modbus.SelectedIndex = i - 1;
                                TB_Modbus.Text = Main.Variables_Modbus[i].Var_Data;
                                break;
                            }
                        }

                        // The success message appears before the optional path section, so a path
                        // failure message can follow it.
                        MessageBox.Show("Loading successful.");

                        // Path data is loaded only when the checkbox is set. The grid's
                        // ItemsSource is reassigned because the collection object is new.
                        if (cbIncludePath.IsChecked == true)
                        {
                            if (textList.Count >= 13)
                            {
                                string jsonPath = textList[12];
                                Main.weldpointCollection = JsonConvert.DeserializeObject<ObservableCollection<UserControl1.WeldPoints>>(jsonPath);
                                OnPropertyChanged("weldpointCollection");
                                Main.page_Path.dgPathList.ItemsSource = Main.weldpointCollection;

                                // Laser tracking lists and arc gas variables are read only when
                                // the file has exactly 16 chunks, the full set that upload writes.
                                if (textList.Count == 16)
                                {
                                    string jsonLTWeldList = textList[13];
                                    string jsonLTParameter = textList[14];
                                    string jsonVariables_ArcGas = textList[15];
                                    Main.LTWelds = JsonConvert.DeserializeObject<ObservableCollection<UserControl1.LTrackingWeld>>(jsonLTWeldList);
                                    Main.LTParameter = JsonConvert.DeserializeObject<ObservableCollection<UserControl1.LT>>(jsonLTParameter);
                                    Main.Variables_ArcGas = JsonConvert.DeserializeObject<ObservableCollection<UserControl1.Var>>(jsonVariables_ArcGas);
                                    OnPropertyChanged("LTWelds"); OnPropertyChanged("LTParameter"); OnPropertyChanged("Variables_ArcGas");
                                    Main.page_Laser.dgLTWeldList.ItemsSource = Main.LTWelds;
                                }
                            }
                            else
                            {
                                // Shown when path loading was requested but the file holds only
                                // the twelve base sections.
                                System.Windows.MessageBox.Show(Main.FindResourceString("tb_PageOther_IncludePathFail"));
                            }
                        }
                    }
                    else
                    {
                        MessageBox.Show("Load Error: The file content format is incorrect.");
                    }
                }
            }
            catch (Exception ex)
            {
                // Every exception type ends up here, including parse failures, not only a missing
                // folder.
                MessageBox.Show("Load Error: \n" + ex.Message + "\n\nCause: TextFiles folder not exist.");
            }
        }

        /// <summary>
        /// Writes sixteen JSON pieces back to back in the order btnFileLoad_Click reads them. The
        /// twelve base sections come first, followed by path, laser tracking welds, laser tracking
        /// parameters and arc gas variables.
        /// </summary>
        private void btnFileUpload_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string jsonWeldDevice = JsonConvert.SerializeObject(Main.WeldDevice);
                string jsonWeaveProgram = JsonConvert.SerializeObject(Main.WeaveProgram);
                string jsonMLProgram = JsonConvert.SerializeObject(Main.MLProgram);
                string jsonModbusSetting = JsonConvert.SerializeObject(Main.ModbusSetting);
                string jsonVariables = JsonConvert.SerializeObject(Main.Variables);
                string jsonVariables_Modbus = JsonConvert.SerializeObject(Main.Variables_Modbus);
                string jsonVariables_ArcTrigger = JsonConvert.SerializeObject(Main.Variables_ArcTrigger);
                string jsonVariables_ArcCheck = JsonConvert.SerializeObject(Main.Variables_ArcCheck);
                string jsonVariables_WireForward = JsonConvert.SerializeObject(Main.Variables_WireForward);
                string jsonVariables_WireBackward = JsonConvert.SerializeObject(Main.Variables_WireBackward);
                string jsonVariables_Gas = JsonConvert.SerializeObject(Main.Variables_Gas);
                string jsonPath = JsonConvert.SerializeObject(Main.weldpointCollection);
                string jsonLTWeldList = JsonConvert.SerializeObject(Main.LTWelds);
                string jsonLTParameter = JsonConvert.SerializeObject(Main.LTParameter);
                string jsonVariables_ArcGas = JsonConvert.SerializeObject(Main.Variables_ArcGas);

                // IO_List is rebuilt from the 13 separate IO groups just before it is serialized.
                // Because the file always gets 13 groups, Load's Count == 13 check restores the
                // gas arc groups too.
                Main.IO_List.Clear();
                Main.IO_List.Add(Main.IO_WireForward); Main.IO_List.Add(Main.IO_WireBackward); Main.IO_List.Add(Main.IO_Gas);
                Main.IO_List.Add(Main.IO_ArcTrigger_On); Main.IO_List.Add(Main.IO_ArcTrigger_End); Main.IO_List.Add(Main.IO_ArcTrigger_Off);
                Main.IO_List.Add(Main.IO_ArcCheck_On); Main.IO_List.Add(Main.IO_ArcCheck_Off);
                Main.IO_List.Add(Main.IO_WireForward_D); Main.IO_List.Add(Main.IO_WireBackward_D); Main.IO_List.Add(Main.IO_Gas_D);
                Main.IO_List.Add(Main.IO_GasArcOn); Main.IO_List.Add(Main.IO_GasArcOff);
                string jsonIO_List = JsonConvert.SerializeObject(Main.IO_List);

                // The pieces are joined with no separator, because Load finds the boundaries by
                // bracket depth.
                string group = jsonWeldDevice + jsonWeaveProgram + jsonMLProgram + jsonModbusSetting + jsonVariables + jsonVariables_Modbus
                               + jsonVariables_ArcTrigger + jsonVariables_ArcCheck + jsonVariables_WireForward + jsonVariables_WireBackward + jsonVariables_Gas
                               + jsonIO_List + jsonPath + jsonLTWeldList + jsonLTParameter + jsonVariables_ArcGas;

                string directoryPath = "../../../TextFiles";

                // The folder choice matches the one used by listFileTrans_SelectionChanged and by
                // Load, so a saved file shows up in the load list.
                if (Directory.Exists(directoryPath))
                {
                    // The "WeldNode_" prefix is what the load list filters on. The typed name is
                    // limited by tbWeldDataName_PreviewTextInput.
                    File.WriteAllText("../../../TextFiles/WeldNode_" + tbWeldDataName.Text + ".txt", group);
                }
                else
                {
                    // When the folder is missing, the write goes to the parent folder only if
                    // TMNodeEditor is null. Otherwise the upload stops with a message and nothing
                    // is written.
                    if (TMNodeEditor != null)
                    {
                        MessageBox.Show("Upload Error: Unable to upload files. \n\nCause: TextFiles folder not exist.\n\nSolution: 1. Import any textfile to robot.");
                        return;
                    }
                    else
                    {
                        File.WriteAllText("../WeldNode_" + tbWeldDataName.Text + ".txt", group);
                    }
                }

                // The name box is cleared only after a successful write, because any exception
                // skips to the catch first.
                tbWeldDataName.Text = "";
            
                MessageBox.Show("Uploading successful.");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Upload Error: \n" + ex.Message + "\n\nCause: TextFiles folder not exist.\n\nSolution: 1. Import any textfile to robot.");
            }
        }

        /// <summary>
        /// Accepts only letters, digits, underscores and whitespace. If any character in the
        /// incoming text is outside that set, the whole input is rejected, so "a-b" is refused
        /// entirely.
        /// </summary>
        private void tbWeldDataName_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            string c = e.Text;

            foreach (char chr in c)
            {
                if (!(Char.IsLetterOrDigit(chr) || chr == '_' || Char.IsWhiteSpace(chr)))
                {
                    e.Handled = true;
                    break;
                }    
            }
        }

        /// <summary>
        /// Entry 0 shows the load panel and refreshes the file list, and entry 1 shows the upload
        /// panel. The null check keeps the handler from touching either grid before both exist.
        /// </summary>
        private void listFileTrans_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (gFileLoad != null && gFileUpload != null)
            {
                if (listFileTrans.SelectedIndex == 0)
                {
                    gFileLoad.Visibility = Visibility.Visible;
                    gFileUpload.Visibility = Visibility.Hidden;

                    string extension = ".txt";

                    string directoryPath = "../../../TextFiles";

                    if (Directory.Exists(directoryPath))
                    {
                        // Rebuilds the list from .txt files whose name part before the first
                        // underscore is exactly "WeldNode". "WeldNode_A.txt" is listed, but
                        // "WeldNodeX_A.txt" and names without an underscore are not.
                        string[] textFiles = Directory.GetFiles("../../../TextFiles", "*" + extension);
                        listTextFiles.Items.Clear();

                        foreach (string textFile in textFiles)
                        {
                            string fileName = Path.GetFileName(textFile);
                            int index = fileName.IndexOf('_');

                            if (index != -1)
                            {
                                string part = fileName.Substring(0, index);
                                if (part == "WeldNode")
                                {
                                    listTextFiles.Items.Add(Path.GetFileName(textFile));
                                }
                            }
                        }
                    }
                    else
                    {
                        // Same filter applied to the parent folder, which Load falls back to when
                        // the TextFiles folder does not exist.
                        string[] textFiles = Directory.GetFiles("../", "*" + extension);
                        listTextFiles.Items.Clear();

                        foreach (string textFile in textFiles)
                        {
                            string fileName = Path.GetFileName(textFile);
                            int index = fileName.IndexOf('_');

                            if (index != -1)
                            {
                                string part = fileName.Substring(0, index);
                                if (part == "WeldNode")
                                {
                                    listTextFiles.Items.Add(Path.GetFileName(textFile));
                                }
                            }
                        }
                    }
                }
                else if (listFileTrans.SelectedIndex == 1)
                {
                    gFileLoad.Visibility = Visibility.Hidden;
                    gFileUpload.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Stores the chosen device name in entry 0's data and shows the matching device's value.
        /// It works only if the combo text equals one of the names in entries 1 to 5.
        /// </summary>
        private void CB_Modbus_DropDownClosed(object sender, EventArgs e)
        {
            try
            {
                Main.Variables_Modbus[0].Var_Data = CB_Modbus.Text;

                for (int i = 1; i < 6; i++)
                {
                    if (Main.Variables_Modbus[i].Var_Name == Main.Variables_Modbus[0].Var_Data)
                    {
                        TB_Modbus.Text = Main.Variables_Modbus[i].Var_Data;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Var32 Error: " + ex.Message);
            }
        }

        private void TB_Modbus_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Writes the edited text into the device entry named by entry 0. If no name
                // matches, the edit is discarded.
                for (int i = 1; i < 6; i++)
                {
                    if (Main.Variables_Modbus[i].Var_Name == Main.Variables_Modbus[0].Var_Data)
                    {
                        Main.Variables_Modbus[i].Var_Data = TB_Modbus.Text;
                        break;
                    }

                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Var Error: " + ex.Message);
            }
        }

        private void ckModbusAlive_Checked(object sender, RoutedEventArgs e)
        {
            // Collapsed, unlike Hidden, also frees the panel's layout space when it is unchecked.
            scrollAlive.Visibility = Visibility.Visible;
        }

        private void ckModbusAlive_Unchecked(object sender, RoutedEventArgs e)
        {
            scrollAlive.Visibility = Visibility.Collapsed;
        }

        private void rbAliveFlash_Checked(object sender, RoutedEventArgs e)
        {
            // The three radio buttons write their own codes into Modbus entry 7: "0" here, "1" and
            // "2" in the next two handlers.
            Main.Variables_Modbus[7].Var_Data = "0";
        }

        private void rbAliveNormalOn_Checked(object sender, RoutedEventArgs e)
        {
            Main.Variables_Modbus[7].Var_Data = "1";
        }

        private void rbAliveNormalOff_Checked(object sender, RoutedEventArgs e)
        {
            Main.Variables_Modbus[7].Var_Data = "2";
        }

        /// <summary>
        /// Copies each combo's selected index as text into Var_Name of ArcTrigger entries 0 to 14:
        /// five On, then five End, then five Off. Index 3 is stored as "3", and no selection is
        /// stored as "-1". Nothing is written until UserControl1.bInitialWeldingModbus is set.
        /// </summary>
        private void cbSetting_ArcTrigger_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (UserControl1.bInitialWeldingModbus)
            {
                Main.Variables_ArcTrigger[0].Var_Name = (cbSetting_ArcTriggerOn1.SelectedIndex != -1) ? cbSetting_ArcTriggerOn1.SelectedIndex.ToString() : "-1";
                Main.Variables_ArcTrigger[1].Var_Name = (cbSetting_ArcTriggerOn2.SelectedIndex != -1) ? cbSetting_ArcTriggerOn2.SelectedIndex.ToString() : "-1";
                Main.Variables_ArcTrigger[2].Var_Name = (cbSetting_ArcTriggerOn3.SelectedIndex != -1) ? cbSetting_ArcTriggerOn3.SelectedIndex.ToString() : "-1";
                Main.Variables_ArcTrigger[3].Var_Name = (cbSetting_ArcTriggerOn4.SelectedIndex != -1) ? cbSetting_ArcTriggerOn4.SelectedIndex.ToString() : "-1";
                Main.Variables_ArcTrigger[4].Var_Name = (cbSetting_ArcTriggerOn5.SelectedIndex != -1) ? cbSetting_ArcTriggerOn5.SelectedIndex.ToString() : "-1";
                Main.Variables_ArcTrigger[5].Var_Name = (cbSetting_ArcTriggerEnd1.SelectedIndex != -1) ? cbSetting_ArcTriggerEnd1.SelectedIndex.ToString() : "-1";
                Main.Variables_ArcTrigger[6].Var_Name = (cbSetting_ArcTriggerEnd2.SelectedIndex != -1) ? cbSetting_ArcTriggerEnd2.SelectedIndex.ToString() : "-1";
                Main.Variables_ArcTrigger[7].Var_Name = (cbSetting_ArcTriggerEnd3.SelectedIndex != -1) ? cbSetting_ArcTriggerEnd3.SelectedIndex.ToString() : "-1";
                Main.Variables_ArcTrigger[8].Var_Name = (cbSetting_ArcTriggerEnd4.SelectedIndex != -1) ? cbSetting_ArcTriggerEnd4.SelectedIndex.ToString() : "-1";
                Main.Variables_ArcTrigger[9].Var_Name = (cbSetting_ArcTriggerEnd5.SelectedIndex != -1) ? cbSetting_ArcTriggerEnd5.SelectedIndex.ToString() : "-1";
                Main.Variables_ArcTrigger[10].Var_Name = (cbSetting_ArcTriggerOff1.SelectedIndex != -1) ? cbSetting_ArcTriggerOff1.SelectedIndex.ToString() : "-1";
                Main.Variables_ArcTrigger[11].Var_Name = (cbSetting_ArcTriggerOff2.SelectedIndex != -1) ? cbSetting_ArcTriggerOff2.SelectedIndex.ToString() : "-1";
                Main.Variables_ArcTrigger[12].Var_Name = (cbSetting_ArcTriggerOff3.SelectedIndex != -1) ? cbSetting_ArcTriggerOff3.SelectedIndex.ToString() : "-1";
                Main.Variables_ArcTrigger[13].Var_Name = (cbSetting_ArcTriggerOff4.SelectedIndex != -1) ? cbSetting_ArcTriggerOff4.SelectedIndex.ToString() : "-1";
                Main.Variables_ArcTrigger[14].Var_Name = (cbSetting_ArcTriggerOff5.SelectedIndex != -1) ? cbSetting_ArcTriggerOff5.SelectedIndex.ToString() : "-1";
            }
        }

        /// <summary>
        /// Same scheme for ArcCheck: entries 0 to 4 take the On combos and 5 to 9 the Off combos,
        /// with "-1" for no selection, once bInitialWeldingModbus is set.
        /// </summary>
        private void cbSetting_ArcCheck_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (UserControl1.bInitialWeldingModbus)
            {
                Main.Variables_ArcCheck[0].Var_Name = (cbSetting_ArcCheckOn1.SelectedIndex != -1) ? cbSetting_ArcCheckOn1.SelectedIndex.ToString() : "-1";
                Main.Variables_ArcCheck[1].Var_Name = (cbSetting_ArcCheckOn2.SelectedIndex != -1) ? cbSetting_ArcCheckOn2.SelectedIndex.ToString() : "-1";
                Main.Variables_ArcCheck[2].Var_Name = (cbSetting_ArcCheckOn3.SelectedIndex != -1) ? cbSetting_ArcCheckOn3.SelectedIndex.ToString() : "-1";
                Main.Variables_ArcCheck[3].Var_Name = (cbSetting_ArcCheckOn4.SelectedIndex != -1) ? cbSetting_ArcCheckOn4.SelectedIndex.ToString() : "-1";
                Main.Variables_ArcCheck[4].Var_Name = (cbSetting_ArcCheckOn5.SelectedIndex != -1) ? cbSetting_ArcCheckOn5.SelectedIndex.ToString() : "-1";
                Main.Variables_ArcCheck[5].Var_Name = (cbSetting_ArcCheckOff1.SelectedIndex != -1) ? cbSetting_ArcCheckOff1.SelectedIndex.ToString() : "-1";
                Main.Variables_ArcCheck[6].Var_Name = (cbSetting_ArcCheckOff2.SelectedIndex != -1) ? cbSetting_ArcCheckOff2.SelectedIndex.ToString() : "-1";
                Main.Variables_ArcCheck[7].Var_Name = (cbSetting_ArcCheckOff3.SelectedIndex != -1) ? cbSetting_ArcCheckOff3.SelectedIndex.ToString() : "-1";
                Main.Variables_ArcCheck[8].Var_Name = (cbSetting_ArcCheckOff4.SelectedIndex != -1) ? cbSetting_ArcCheckOff4.SelectedIndex.ToString() : "-1";
                Main.Variables_ArcCheck[9].Var_Name = (cbSetting_ArcCheckOff5.SelectedIndex != -1) ? cbSetting_ArcCheckOff5.SelectedIndex.ToString() : "-1";
            }
        }
    }
}
