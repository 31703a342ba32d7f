/*
 * Fills a robot toolbar page's grid from one robot constant and remembers which row the user
 * picked. When the toolbar starts, it asks the robot for the constant's value and handles the
 * reply in a callback. The callback splits the reply on commas, cuts the last two characters from
 * each piece and adds what remains to the grid. It then restores the saved row index from a JSON
 * file beside the assembly, or creates that file. Each later selection change rewrites the file,
 * so the file follows the latest choice.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using TMcraft;
using static Toolbar1.MainPage;

namespace Toolbar1
{
    /// <summary>
    /// MainPage.xaml 的互動邏輯
    /// </summary>
    public partial class MainPage : UserControl, ITMcraftToolbarEntry
    {
        /// <summary>
        /// Property bag for System.Text.Json, whose default settings map each property to a JSON
        /// key of the same case-sensitive name.
        /// </summary>
        public class MyJsonObject
        {
            public string Comment
            {
                get;
                set;
            }
            public Variable[] Variables
            {
                get;
                set;
            }
            public Signal[] Signal
            {
                get;
                set;
            }
        }
        /// <summary>
        /// Read back from the first line of the settings file. If the line has no "Selected" key,
        /// Selected stays 0.
        /// </summary>
        public class SettingFileJsonObject
        {
            public int Selected
            {
                get;
                set;
            }
        }
        public class Variable
        {
            public int Sequence
            {
                get;
                set;
            }
            public string Name
            {
                get;
                set;
            }
            public int StartAddress
            {
                get;
                set;
            }
            public int Length
            {
                get;
                set;
            }
            public string Type
            {
                get;
                set;
            }
            public int DI
            {
                get;
                set;
            }
        }
        public class Signal
        {
            public string Name
            {
                get;
                set;
            }
            public string Trigger
            {
                get;
                set;
            }
            public int DI
            {
                get;
                set;
            }
            public int FilterTime
            {
                get;
                set;
            }
        }
        /// <summary>
        /// Worked out once when the type is first used. The settings file always sits in the folder
        /// of the loaded assembly, not in the working directory.
        /// </summary>
        private static readonly string _assemblyLocation = typeof(MainPage).Assembly.Location;
        private static readonly string _assemblyDirectory = Path.GetDirectoryName(_assemblyLocation);
        private static readonly string _settingFilePath = Path.Combine(_assemblyDirectory, "CassetteSetting.json");

        /// <summary>
        /// Read-only list with four fixed entries. Being observable, any binding to it would see
        /// later additions.
        /// </summary>
        public ObservableCollection<string> TypeOptions { get; } = new ObservableCollection<string>
        {
            "Byte",
            "Int32",
            "Float",
            "String"
        };

        public MainPage()
        {
            InitializeComponent();
        }

        public void InitializeToolbar(TMcraftToolbarAPI _toolbarUI)
        {
            // The request runs asynchronously. All grid filling and settings handling happen only
            // inside this callback, after the robot answers.
            _toolbarUI.GetObjectFromRobot(
                new ObjectRequest()
                {
                    ObjectType = "Constant",
                    ObjectName = "TMxString",
                    PropertyName = "Value",
                    ObjectArrayIndex = "1"
                },
                (ObjectRequest _request, ObjectRequest _response) =>
                {
                    string constantValue = _response.ReturnString;
                    string[] temp = constantValue.Split(',');
                    List<string> result = new List<string>();
                    foreach (string t in temp)
                    {
                        // Pieces shorter than two characters are dropped. A piece of exactly two
                        // characters still adds an empty row. For example, "A12,B34,X" yields "A"
                        // and "B", and "X" is skipped.
                        if (t.Length < 2)
                        {
                            continue;
                        }
                        result.Add(t.Substring(0, t.Length - 2));
                    }
                    // An empty reply splits into one empty piece, which is skipped, so the message
                    // appears. Execution continues afterwards, and the settings file is still read
                    // or created.
                    if (result.Count == 0)
                    {
                        MessageBox.Show("No Variable at Paramater.");
                    }
                    foreach (string i in result)
                    {
                        VariablesGrid.Items.Add(i);
                    }
                    try
                    {
                        if (File.Exists(_settingFilePath))
                        {
                            int selectedIndex;
                            using (System.IO.StreamReader sr = new System.IO.StreamReader(_settingFilePath, Encoding.UTF8))
                            {
                                // Only the first line is parsed, which matches the single line
                                // that CreateSettingFile writes.
                                SettingFileJsonObject settingFileJsonObject = JsonSerializer.Deserialize<SettingFileJsonObject>(sr.ReadLine());
                                selectedIndex = settingFileJsonObject.Selected;
                                sr.Close();
                            }
                            // Applied after the rows exist, so the saved index refers to the rows
                            // just added.
                            VariablesGrid.SelectedIndex = selectedIndex;
                        }
                        else
                        {
                            CreateSettingFile();
                        }
                    }
                    catch (IOException ex)
                    {
                        // An I/O failure while reading replaces the file with the grid's current
                        // index. This is -1 if no row is selected yet.
                        CreateSettingFile();
                    }
                }
            );
        }

        /// <summary>
        /// Writes the current selection as one line of JSON, {"Selected":N}, to the settings file;
        /// N is -1 when nothing is selected.
        /// </summary>
        private void CreateSettingFile()
        {
            SettingFileJsonObject settingFileJsonObject = new SettingFileJsonObject()
            {
                Selected = VariablesGrid.SelectedIndex
            };
            // Overwrites the whole file each time, so it only ever holds the latest index.
            File.WriteAllText(_settingFilePath, JsonSerializer.Serialize(settingFileJsonObject), Encoding.UTF8);
        }

        /// <summary>
        /// Saves each selection the user makes, so it is restored at the next start.
        /// </summary>
        private void VariablesGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Runs on every change, including a selection cleared to -1, which is then saved as
            // -1.
            CreateSettingFile();
        }
    }
}
