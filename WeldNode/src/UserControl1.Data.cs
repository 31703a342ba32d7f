/*
 * Holds the node's shared state and builds its default data. Static fields keep values that
 * outlive one instance: the unit mode, the base and TCP names, the Modbus test flags and the
 * confirmed copies (the reg lists) that Cancel restores. The constructor merges the start
 * language's strings and fills every grid collection with numbered blank rows and matching
 * confirmed copies. It then makes itself the DataContext, so the XAML binds to these properties.
 * Loaded builds the tab pages once and hands most of them this control, so they reach the same
 * collections. The row classes only hold values, and only MLLists raises change notifications.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TMcraft;

namespace WeldNode
{
    /// <summary>
    /// The node's data, its row types, its pages and the helpers that the pages call.
    /// </summary>
    public partial class UserControl1 : UserControl, ITMcraftNodeEntry, INotifyPropertyChanged
    {
        #region static members

        /// <summary>
        /// 0 mm/s, 1 cm/min, 2 in/s, 3 in/min.
        /// </summary>
        public static int? unit_mode = (int)UNIT_MODE.Metric;
        public static int? pre_unit_mode;
        /// <summary>
        /// [0] the current base name, [1] the current TCP name.
        /// </summary>
        public static string[] FrameSetting = new string[] { "RobotBase", "Weld_Tool" };
        /// <summary>
        /// Static, so every page reaches the same keypad slot; it is null until some code assigns a
        /// window.
        /// </summary>
        public static NumericKeyPad KeyPadWindow;
        public static string regIP;
        // Read by the Modbus test threads while the UI thread clears it.
        public static volatile bool bTestModbus;
        public static bool bInitialWeldingModbus;
        public static float fWeld_VoltageTarget1, fWeld_CurrentTarget1;
        public static float fWeld_VoltageOutput1, fWeld_CurrentOutput1;
        // Confirmed copies of the grids; Cancel copies them back.
        public static List<WD> regWD = new List<WD>();
        public static List<WP> regWP = new List<WP>();
        public static List<ML> regML = new List<ML>();
        public static List<Modbus> regModbus = new List<Modbus>();
        public static List<LT> regLT = new List<LT>();
        /// <summary>
        /// 1-based number of the multilayer group shown on Page_ML.
        /// </summary>
        public static int regMLList = 1;
        /// <summary>
        /// Static and null until something assigns it; the constructor does not set it.
        /// </summary>
        public static ML current_ML;

        /// <summary>
        /// Members take 0 to 3 in declaration order, the same codes unit_mode holds, so
        /// (int)UNIT_MODE.Metric is 0 (mm/s) and (int)UNIT_MODE.Imperial2 is 3 (in/min).
        /// </summary>
        public enum UNIT_MODE
        {
            Metric,
            Metric2,
            Imperial,
            Imperial2
        }

        #endregion

        #region data

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so each setter below raises the
        /// event for itself without a string literal, and renaming a property keeps its
        /// notification correct.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        // The file load (Page_Other.FilesAndDevice.cs) replaces these collections, so each setter
        // tells the views.
        private ObservableCollection<WD> _WeldDevice;
        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even of the same collection, so a
        /// binding re-reads the property; adds and removals inside a collection are reported by the
        /// ObservableCollection itself, not by this setter.
        /// </summary>
        public ObservableCollection<WD> WeldDevice { get { return _WeldDevice; } set { _WeldDevice = value; OnPropertyChanged(); } }
        private ObservableCollection<WP> _WeaveProgram;
        public ObservableCollection<WP> WeaveProgram { get { return _WeaveProgram; } set { _WeaveProgram = value; OnPropertyChanged(); } }
        private ObservableCollection<MLLists> _MLProgram;
        public ObservableCollection<MLLists> MLProgram { get { return _MLProgram; } set { _MLProgram = value; OnPropertyChanged(); } }
        private ObservableCollection<Modbus> _ModbusSetting;
        public ObservableCollection<Modbus> ModbusSetting { get { return _ModbusSetting; } set { _ModbusSetting = value; OnPropertyChanged(); } }
        private ObservableCollection<Var> _Variables_Modbus;
        public ObservableCollection<Var> Variables_Modbus { get { return _Variables_Modbus; } set { _Variables_Modbus = value; OnPropertyChanged(); } }
        private ObservableCollection<Var> _Variables_ArcTrigger;
        public ObservableCollection<Var> Variables_ArcTrigger { get { return _Variables_ArcTrigger; } set { _Variables_ArcTrigger = value; OnPropertyChanged(); } }
        private ObservableCollection<Var> _Variables_ArcCheck;
        public ObservableCollection<Var> Variables_ArcCheck { get { return _Variables_ArcCheck; } set { _Variables_ArcCheck = value; OnPropertyChanged(); } }
        private ObservableCollection<Var> _Variables_WireForward;
        public ObservableCollection<Var> Variables_WireForward { get { return _Variables_WireForward; } set { _Variables_WireForward = value; OnPropertyChanged(); } }
        private ObservableCollection<Var> _Variables_WireBackward;
        public ObservableCollection<Var> Variables_WireBackward { get { return _Variables_WireBackward; } set { _Variables_WireBackward = value; OnPropertyChanged(); } }
        private ObservableCollection<Var> _Variables_Gas;
        public ObservableCollection<Var> Variables_Gas { get { return _Variables_Gas; } set { _Variables_Gas = value; OnPropertyChanged(); } }
        private ObservableCollection<Var> _Variables_ArcGas;
        public ObservableCollection<Var> Variables_ArcGas { get { return _Variables_ArcGas; } set { _Variables_ArcGas = value; OnPropertyChanged(); } }
        private ObservableCollection<ObservableCollection<IO>> _IO_List;
        /// <summary>
        /// An outer index selects one of the 13 IO lists, each of 17 IO entries, in the order the
        /// constructor adds them.
        /// </summary>
        public ObservableCollection<ObservableCollection<IO>> IO_List { get { return _IO_List; } set { _IO_List = value; OnPropertyChanged(); } }
        private ObservableCollection<IO> _IO_WireForward;
        public ObservableCollection<IO> IO_WireForward { get { return _IO_WireForward; } set { _IO_WireForward = value; OnPropertyChanged(); } }
        private ObservableCollection<IO> _IO_WireBackward;
        public ObservableCollection<IO> IO_WireBackward { get { return _IO_WireBackward; } set { _IO_WireBackward = value; OnPropertyChanged(); } }
        private ObservableCollection<IO> _IO_Gas;
        public ObservableCollection<IO> IO_Gas { get { return _IO_Gas; } set { _IO_Gas = value; OnPropertyChanged(); } }
        private ObservableCollection<IO> _IO_ArcTrigger_On;
        public ObservableCollection<IO> IO_ArcTrigger_On { get { return _IO_ArcTrigger_On; } set { _IO_ArcTrigger_On = value; OnPropertyChanged(); } }
        private ObservableCollection<IO> _IO_ArcTrigger_End;
        public ObservableCollection<IO> IO_ArcTrigger_End { get { return _IO_ArcTrigger_End; } set { _IO_ArcTrigger_End = value; OnPropertyChanged(); } }
        private ObservableCollection<IO> _IO_ArcTrigger_Off;
        public ObservableCollection<IO> IO_ArcTrigger_Off { get { return _IO_ArcTrigger_Off; } set { _IO_ArcTrigger_Off = value; OnPropertyChanged(); } }
        private ObservableCollection<IO> _IO_ArcCheck_On;
        public ObservableCollection<IO> IO_ArcCheck_On { get { return _IO_ArcCheck_On; } set { _IO_ArcCheck_On = value; OnPropertyChanged(); } }
        private ObservableCollection<IO> _IO_ArcCheck_Off;
        public ObservableCollection<IO> IO_ArcCheck_Off { get { return _IO_ArcCheck_Off; } set { _IO_ArcCheck_Off = value; OnPropertyChanged(); } }
        private ObservableCollection<IO> _IO_WireForward_D;
        public ObservableCollection<IO> IO_WireForward_D { get { return _IO_WireForward_D; } set { _IO_WireForward_D = value; OnPropertyChanged(); } }
        private ObservableCollection<IO> _IO_WireBackward_D;
        public ObservableCollection<IO> IO_WireBackward_D { get { return _IO_WireBackward_D; } set { _IO_WireBackward_D = value; OnPropertyChanged(); } }
        private ObservableCollection<IO> _IO_Gas_D;
        public ObservableCollection<IO> IO_Gas_D { get { return _IO_Gas_D; } set { _IO_Gas_D = value; OnPropertyChanged(); } }
        private ObservableCollection<IO> _IO_GasArcOn;
        public ObservableCollection<IO> IO_GasArcOn { get { return _IO_GasArcOn; } set { _IO_GasArcOn = value; OnPropertyChanged(); } }
        private ObservableCollection<IO> _IO_GasArcOff;
        public ObservableCollection<IO> IO_GasArcOff { get { return _IO_GasArcOff; } set { _IO_GasArcOff = value; OnPropertyChanged(); } }
        private ObservableCollection<WeldPoints> _weldpointCollection;
        /// <summary>
        /// Loaded sets page_Path.dgPathList.ItemsSource straight to the collection held here, not
        /// through a binding, so assigning a new collection after Loaded leaves that grid showing
        /// the old one.
        /// </summary>
        public ObservableCollection<WeldPoints> weldpointCollection { get { return _weldpointCollection; } set { _weldpointCollection = value; OnPropertyChanged(); } }
        private ObservableCollection<LTrackingWeld> _LTWelds;
        /// <summary>
        /// Loaded also hands this collection to page_Laser.dgLTWeldList once, in code, so a later
        /// replacement does not reach that grid.
        /// </summary>
        public ObservableCollection<LTrackingWeld> LTWelds { get { return _LTWelds; } set { _LTWelds = value; OnPropertyChanged(); } }
        private ObservableCollection<LT> _LTParameter;
        public ObservableCollection<LT> LTParameter { get { return _LTParameter; } set { _LTParameter = value; OnPropertyChanged(); } }

        // These are filled in place and never replaced.
        public ObservableCollection<ML> MLDisplay { get; } = new ObservableCollection<ML>();
        public ObservableCollection<Var> Variables { get; } = new ObservableCollection<Var>();
        /// <summary>
        /// These are plain Lists without collection change notification, so entries added after a
        /// view has bound to them do not appear until the view re-reads the list.
        /// </summary>
        public List<Base_Item> CBase { get; } = new List<Base_Item>();
        public List<Tcp_Item> CTcp { get; } = new List<Tcp_Item>();
        /// <summary>
        /// Index 0 is the default language, then zh-TW, zh-CN and ja-JP, as Page_Other expects.
        /// </summary>
        public List<string> LanguageList { get; } = new List<string>();
        /// <summary>
        /// Keyed by the LanguageList display texts, so a chosen list entry maps straight to its
        /// culture code, e.g. LanguageList[3] gives "ja-JP"; adding the same key twice throws.
        /// </summary>
        public Dictionary<string, string> Dic_Lang { get; } = new Dictionary<string, string>();
        public string get_culture { get; set; }

        /// <summary>
        /// Null until InitializeNode runs.
        /// </summary>
        public TMcraftNodeAPI TMNodeEditor;

        /// <summary>
        /// Besides holding the settings page, a non-null page_Other tells UserControl_Loaded that
        /// the pages already exist.
        /// </summary>
        public Page_Other page_Other;
        public Page_Main page_Path;
        public Page_Function page_Laser;

        #endregion

        public UserControl1()
        {
            LanguageList.AddRange(new string[] { "English", "繁體中文", "简体中文", "日本語" });
            Dic_Lang.Add(LanguageList[0], "en-US");
            Dic_Lang.Add(LanguageList[1], "zh-TW");
            Dic_Lang.Add(LanguageList[2], "zh-CN");
            Dic_Lang.Add(LanguageList[3], "ja-JP");
            get_culture = "en-US";
            // Merged at application level, where the language switch on Page_Other adds its
            // dictionaries later, so a switch still wins.
            ResourceDictionary dict = new ResourceDictionary();
            // With get_culture "en-US" this names resources/strings/StringResource.en-US.xaml
            // inside the WeldNode assembly, so each culture code used here needs a file of that
            // name; Application.Current must exist at this point.
            dict.Source = new Uri("pack://application:,,,/WeldNode;component/resources/strings/StringResource." + get_culture + ".xaml", UriKind.Absolute);
            // Added before InitializeComponent, so the strings are already among the application
            // resources when this control's XAML loads and looks them up.
            Application.Current.Resources.MergedDictionaries.Add(dict);

            // Must run before TB_Base and TB_TCP are used below, since it creates those named
            // elements.
            InitializeComponent();

            WeldDevice = new ObservableCollection<WD>();
            WeaveProgram = new ObservableCollection<WP>();
            LTParameter = new ObservableCollection<LT>();
            // The reg lists are static, so clearing them first keeps a second UserControl1 from
            // appending another ten rows to the lists an earlier instance filled.
            regWD.Clear();
            regWP.Clear();
            regLT.Clear();
            for (int i = 0; i < 10; i++)
            {
                // Each row and its confirmed copy are separate objects with equal values: numbers
                // 1 to 10, both job numbers 1 and every other number 0. Editing a grid row
                // therefore leaves its copy alone until code copies it over.
                WeldDevice.Add(new WD(i + 1, "", 0, 0, 0, 1, 0, 0, 0, 1, 0, 0, 0, 0, false, 0, 0));
                regWD.Add(new WD(i + 1, "", 0, 0, 0, 1, 0, 0, 0, 1, 0, 0, 0, 0, false, 0, 0));
                WeaveProgram.Add(new WP(i + 1, "", 0, 0, 0, 0, 0, false));
                regWP.Add(new WP(i + 1, "", 0, 0, 0, 0, 0, false));
                // The initializer leaves LT_CT at 0, LT_CTList null and LT_Edit false;
                // RefreshCTList fills the list.
                LTParameter.Add(new LT { LT_Num = i + 1, LT_Title = "" });
                regLT.Add(new LT { LT_Num = i + 1, LT_Title = "" });
            }

            // Ten multilayer groups of 200 rows; the display shows group 1's rows themselves.
            MLProgram = new ObservableCollection<MLLists>();
            // 10 groups of 200 rows give 2000 ML objects, numbered 1 to 200 inside each group.
            for (int l = 0; l < 10; l++)
            {
                MLLists list = new MLLists { ML_Num = l + 1, Program = new ObservableCollection<ML>() };
                for (int i = 0; i < 200; i++)
                {
                    // Each row starts off, with zero offsets, device and weave numbers 0 (None)
                    // and null choice lists.
                    list.Program.Add(new ML(i + 1, false, 0, 0, 0, 0, 0, false, 0, 0, null, null));
                }
                MLProgram.Add(list);
            }
            // The same ML objects go into MLDisplay, not copies, so an edit through the display
            // changes MLProgram[0].Program directly; showing another group means refilling
            // MLDisplay from that group's Program.
            foreach (ML ml in MLProgram[0].Program)
            {
                MLDisplay.Add(ml);
            }

            ModbusSetting = new ObservableCollection<Modbus>();
            // Cleared for the same reason as the other reg lists; rows 1 to 20 start with address
            // 0, type 0, multiplier 1 and addend 0.
            regModbus.Clear();
            for (int i = 0; i < 20; i++)
            {
                ModbusSetting.Add(new Modbus(i + 1, "", 0, 0, 1, 0, false));
                regModbus.Add(new Modbus(i + 1, "", 0, 0, 1, 0, false));
            }

            // The voltage and current formulas of the eight test groups (4 slots apart) start as
            // the plain target, which the test handlers can evaluate.
            foreach (Var v in NewVars(58))
            {
                Variables.Add(v);
            }
            // i runs 0, 4, ..., 28, eight passes; the last one sets slots 28 and 29. Slots 2 and 3
            // of each group and slots 32 to 57 keep the NewVars defaults.
            for (int i = 0; i < 32; i += 4)
            {
                Variables[i].Var_Data = "var_Weld_VoltageTarget1";
                Variables[i + 1].Var_Data = "var_Weld_CurrentTarget1";
            }
            // [0] is the selected device ("N/A": none), [1] to [5] the devices Page_Other offers,
            // with their IPs, and [7] the alive mode.
            Variables_Modbus = NewVars(8);
            // Replaces the "-1" and "0" defaults with empty strings; after the assignments below,
            // slots 2, 6 and 7 stay fully empty and slot 0 keeps an empty name.
            foreach (Var v in Variables_Modbus)
            {
                v.Var_Name = "";
                v.Var_Data = "";
            }
            Variables_Modbus[0].Var_Data = "N/A";
            Variables_Modbus[1].Var_Name = "N/A";
            Variables_Modbus[3].Var_Name = "mtcp_Device1";
            Variables_Modbus[4].Var_Name = "mtcp_Device2";
            Variables_Modbus[5].Var_Name = "mtcp_Device3";
            // These keep the NewVars defaults, so every slot starts with name "-1" and data "0".
            Variables_ArcTrigger = NewVars(15);
            Variables_ArcCheck = NewVars(10);
            Variables_WireForward = NewVars(10);
            Variables_WireBackward = NewVars(10);
            Variables_Gas = NewVars(10);
            Variables_ArcGas = NewVars(10);

            // Same order as the file load and upload in Page_Other.FilesAndDevice.cs.
            IO_WireForward = NewIOs();
            IO_WireBackward = NewIOs();
            IO_Gas = NewIOs();
            IO_ArcTrigger_On = NewIOs();
            IO_ArcTrigger_End = NewIOs();
            IO_ArcTrigger_Off = NewIOs();
            IO_ArcCheck_On = NewIOs();
            IO_ArcCheck_Off = NewIOs();
            IO_WireForward_D = NewIOs();
            IO_WireBackward_D = NewIOs();
            IO_Gas_D = NewIOs();
            IO_GasArcOn = NewIOs();
            IO_GasArcOff = NewIOs();
            // Holds the same 13 collection instances as the named properties, so IO_List[3] and
            // IO_ArcTrigger_On are one list; assigning a new collection to a named property later
            // does not change what IO_List holds.
            IO_List = new ObservableCollection<ObservableCollection<IO>>
            {
                IO_WireForward, IO_WireBackward, IO_Gas, IO_ArcTrigger_On, IO_ArcTrigger_End, IO_ArcTrigger_Off,
                IO_ArcCheck_On, IO_ArcCheck_Off, IO_WireForward_D, IO_WireBackward_D, IO_Gas_D, IO_GasArcOn, IO_GasArcOff
            };

            // Both start empty; nothing in the constructor adds rows to them.
            weldpointCollection = new ObservableCollection<WeldPoints>();
            LTWelds = new ObservableCollection<LTrackingWeld>();

            // Base_Num is the item's position. The TCPs are the tool frames the script uses.
            CBase.Add(new Base_Item { Base_Name = "RobotBase", Base_Num = 0 });
            // Three TCP entries; the default FrameSetting[1], "Weld_Tool", is the second of them.
            CTcp.Add(new Tcp_Item { Tcp_Name = "RobotEndFlange" });
            CTcp.Add(new Tcp_Item { Tcp_Name = "Weld_Tool" });
            CTcp.Add(new Tcp_Item { Tcp_Name = "Laser_Tool" });
            // FrameSetting is static and not reset here, so a new instance shows the base and TCP
            // names last stored in this process rather than the defaults.
            TB_Base.Text = FrameSetting[0];
            TB_TCP.Text = FrameSetting[1];

            // Set last, after every collection exists, so the XAML bindings resolve against filled
            // data once the context arrives.
            DataContext = this;
        }

        /// <summary>
        /// Unused slots: name "-1" (no Modbus register), data "0".
        /// </summary>
        private static ObservableCollection<Var> NewVars(int count)
        {
            ObservableCollection<Var> list = new ObservableCollection<Var>();
            for (int i = 0; i < count; i++)
            {
                // Each slot is its own Var, so editing one never changes another.
                list.Add(new Var { Var_Name = "-1", Var_Data = "0" });
            }
            return list;
        }

        /// <summary>
        /// 16 control box outputs and Modbus coil 7206, all false: leave as is.
        /// </summary>
        private static ObservableCollection<IO> NewIOs()
        {
            ObservableCollection<IO> list = new ObservableCollection<IO>();
            for (int i = 0; i < 17; i++)
            {
                // Each list gets its own IO objects, so a value set in one list leaves the other
                // twelve unchanged.
                list.Add(new IO { IO_Value = false });
            }
            return list;
        }

        /// <summary>
        /// Builds the pages once. The host calls InitializeNode after the constructor, and
        /// Page_Other and Page_Tracking copy TMNodeEditor when they are made.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // WPF can raise Loaded again, for example when the control is put back into the visual
            // tree; without this check new pages would replace the old ones and lose their
            // on-screen state.
            if (page_Other != null)
            {
                return;
            }
            page_Path = new Page_Main();
            page_Path.dgPathList.ItemsSource = weldpointCollection;
            page_Laser = new Page_Function();
            page_Laser.dgLTWeldList.ItemsSource = LTWelds;
            Tab_Path.Content = page_Path;
            // These pages receive this control, through which they can reach the collections held
            // here.
            Tab_WD.Content = new Page_WD(this);
            Tab_WP.Content = new Page_WP(this);
            Tab_MP.Content = new Page_ML(this);
            // Made before Page_Tracking; both take TMNodeEditor as it stands now, so it must be
            // set before this line runs.
            page_Other = new Page_Other(this);
            Tab_Settings.Content = page_Other;
            Tab_Tracking.Content = new Page_Tracking(this);
        }

        /// <summary>
        /// Only stores the API; pages already built keep whatever value they copied earlier.
        /// </summary>
        public void InitializeNode(TMcraftNodeAPI api)
        {
            TMNodeEditor = api;
        }

        /// <summary>
        /// The string for key from the merged dictionaries, or the key itself when none holds it.
        /// </summary>
        public string FindResourceString(string key)
        {
            // TryFindResource searches this element, its ancestors and then the application
            // resources; a resource that is not a string also falls back to the key.
            return TryFindResource(key) as string ?? key;
        }

        /// <summary>
        /// Walks the visual tree depth first and yields each match before its own descendants,
        /// never the parent itself. Before the control is rendered the tree may hold no children,
        /// so nothing is yielded. Each nested level adds an iterator, so deep trees cost more per
        /// item.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T found)
                {
                    yield return found;
                }
                foreach (T descendant in FindVisualChildren<T>(child))
                {
                    yield return descendant;
                }
            }
        }

        #region row types

        /// <summary>
        /// Row classes do not implement INotifyPropertyChanged, so a grid shows a property changed
        /// by code only after it refreshes or the row is replaced.
        /// </summary>
        public class WD
        {
            public int WD_Num { get; set; }
            public string WD_Title { get; set; }
            public float WD_SVoltage { get; set; }
            public float WD_SCurrent { get; set; }
            public float WD_STime { get; set; }
            public int WD_SJob { get; set; }
            public float WD_EVoltage { get; set; }
            public float WD_ECurrent { get; set; }
            public float WD_ETime { get; set; }
            public int WD_EJob { get; set; }
            public float WD_LWSpeed { get; set; }
            public float WD_RWSpeed { get; set; }
            public float WD_MSpeed { get; set; }
            public float WD_Blending { get; set; }
            public bool WD_Edit { get; set; }
            /// <summary>
            /// Pre-flow and post-flow time, seconds.
            /// </summary>
            public float WD_SPFTime { get; set; }
            public float WD_EPFTime { get; set; }

            /// <summary>
            /// Leaves every property at its default: 0, null or false.
            /// </summary>
            public WD()
            {
            }

            /// <summary>
            /// Parameter names match the properties, so each assignment needs this. to reach the
            /// property.
            /// </summary>
            public WD(int WD_Num, string WD_Title, float WD_SVoltage, float WD_SCurrent, float WD_STime, int WD_SJob,
                      float WD_EVoltage, float WD_ECurrent, float WD_ETime, int WD_EJob,
                      float WD_LWSpeed, float WD_RWSpeed, float WD_MSpeed, float WD_Blending, bool WD_Edit,
                      float WD_SPFTime, float WD_EPFTime)
            {
                this.WD_Num = WD_Num;
                this.WD_Title = WD_Title;
                this.WD_SVoltage = WD_SVoltage;
                this.WD_SCurrent = WD_SCurrent;
                this.WD_STime = WD_STime;
                this.WD_SJob = WD_SJob;
                this.WD_EVoltage = WD_EVoltage;
                this.WD_ECurrent = WD_ECurrent;
                this.WD_ETime = WD_ETime;
                this.WD_EJob = WD_EJob;
                this.WD_LWSpeed = WD_LWSpeed;
                this.WD_RWSpeed = WD_RWSpeed;
                this.WD_MSpeed = WD_MSpeed;
                this.WD_Blending = WD_Blending;
                this.WD_Edit = WD_Edit;
                this.WD_SPFTime = WD_SPFTime;
                this.WD_EPFTime = WD_EPFTime;
            }
        }

        public class WP
        {
            public int WP_Num { get; set; }
            public string WP_Title { get; set; }
            public float WP_Width { get; set; }
            public float WP_Step { get; set; }
            public int WP_DMode { get; set; }
            /// <summary>
            /// Dwell time at the left and right edge, seconds.
            /// </summary>
            public float WP_WTimeL { get; set; }
            public float WP_WTimeR { get; set; }
            public bool WP_Edit { get; set; }

            public WP()
            {
            }

            public WP(int WP_Num, string WP_Title, float WP_Width, float WP_Step, int WP_DMode, float WP_WTimeL, float WP_WTimeR, bool WP_Edit)
            {
                this.WP_Num = WP_Num;
                this.WP_Title = WP_Title;
                this.WP_Width = WP_Width;
                this.WP_Step = WP_Step;
                this.WP_DMode = WP_DMode;
                this.WP_WTimeL = WP_WTimeL;
                this.WP_WTimeR = WP_WTimeR;
                this.WP_Edit = WP_Edit;
            }
        }

        public class ML
        {
            public int ML_Num { get; set; }
            public bool ML_OnOff { get; set; }
            public float ML_X { get; set; }
            public float ML_Z { get; set; }
            public int ML_Ry { get; set; }
            public int ML_Rz { get; set; }
            public int ML_PRy { get; set; }
            public bool ML_Edit { get; set; }
            /// <summary>
            /// 1-based weld device and weave program numbers; 0 is "None".
            /// </summary>
            public int ML_WDNum { get; set; }
            public int ML_WPNum { get; set; }
            /// <summary>
            /// The constructor in UserControl1 passes null for both lists.
            /// </summary>
            public List<string> ML_ListWD { get; set; }
            public List<string> ML_ListWP { get; set; }

            public ML()
            {
            }

            public ML(int ML_Num, bool ML_OnOff, float ML_X, float ML_Z, int ML_Ry, int ML_Rz, int ML_PRy, bool ML_Edit,
                      int ML_WDNum, int ML_WPNum, List<string> ML_ListWD, List<string> ML_ListWP)
            {
                this.ML_Num = ML_Num;
                this.ML_OnOff = ML_OnOff;
                this.ML_X = ML_X;
                this.ML_Z = ML_Z;
                this.ML_Ry = ML_Ry;
                this.ML_Rz = ML_Rz;
                this.ML_PRy = ML_PRy;
                this.ML_Edit = ML_Edit;
                this.ML_WDNum = ML_WDNum;
                this.ML_WPNum = ML_WPNum;
                this.ML_ListWD = ML_ListWD;
                this.ML_ListWP = ML_ListWP;
            }
        }

        public class MLLists : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;

            public int ML_Num { get; set; }
            private bool _ML_isActive;
            /// <summary>
            /// Set by code while the group grid shows it (bound OneWay), so it notifies.
            /// </summary>
            public bool ML_isActive
            {
                get { return _ML_isActive; }
                set
                {
                    _ML_isActive = value;
                    // Raises the event on every assignment, even when the value does not change.
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ML_isActive)));
                }
            }
            /// <summary>
            /// Replacing Program raises no notification; adds and removals within it are reported
            /// by the ObservableCollection.
            /// </summary>
            public ObservableCollection<ML> Program { get; set; }
        }

        public class Modbus
        {
            public int Modbus_Num { get; set; }
            public string Modbus_Title { get; set; }
            public int Modbus_Address { get; set; }
            /// <summary>
            /// 0 int16 RO, 1 bool DO, 2 int16 RI, 3 bool DI.
            /// </summary>
            public int Modbus_Type { get; set; }
            public float Modbus_ScaleMul { get; set; }
            public float Modbus_ScaleAdd { get; set; }
            public bool Modbus_Edit { get; set; }

            public Modbus()
            {
            }

            public Modbus(int Modbus_Num, string Modbus_Title, int Modbus_Address, int Modbus_Type, float Modbus_ScaleMul, float Modbus_ScaleAdd, bool Modbus_Edit)
            {
                this.Modbus_Num = Modbus_Num;
                this.Modbus_Title = Modbus_Title;
                this.Modbus_Address = Modbus_Address;
                this.Modbus_Type = Modbus_Type;
                this.Modbus_ScaleMul = Modbus_ScaleMul;
                this.Modbus_ScaleAdd = Modbus_ScaleAdd;
                this.Modbus_Edit = Modbus_Edit;
            }
        }

        public class Var
        {
            public string Var_Name { get; set; }
            public string Var_Data { get; set; }
            /// <summary>
            /// Not set by NewVars, so it starts false in every slot.
            /// </summary>
            public bool Var_Bool { get; set; }
        }

        public class IO
        {
            /// <summary>
            /// true: set the output, null: clear it, false: leave it as it is.
            /// </summary>
            public bool? IO_Value { get; set; }
        }

        public class WeldPoints
        {
            /// <summary>
            /// x, y, z, rx, ry, rz.
            /// </summary>
            public float[] Coord { get; set; }
            /// <summary>
            /// 0-based indices into WeldDevice and WeaveProgram.
            /// </summary>
            public int WD { get; set; }
            public int WP { get; set; }
            /// <summary>
            /// 5 marks the first weld point.
            /// </summary>
            public int Function { get; set; }
        }

        public class LTrackingWeld
        {
            /// <summary>
            /// 0-based indices into WeldDevice, WeaveProgram, MLProgram and LTParameter.
            /// </summary>
            public int WD { get; set; }
            public int WP { get; set; }
            public int MP { get; set; }
            public int LT { get; set; }
            public float[] TRefCoord { get; set; }
            public float[] EntryCoord { get; set; }
            public float[] StartCoord { get; set; }
            public float[] EndCoord { get; set; }
            public float[] ExitCoord { get; set; }
            /// <summary>
            /// 0 go ahead, 1 go back.
            /// </summary>
            public int Direction { get; set; }
        }

        public class LT
        {
            /// <summary>
            /// 1-based row number, the Tag of the row buttons.
            /// </summary>
            public int LT_Num { get; set; }
            public string LT_Title { get; set; }
            /// <summary>
            /// 0 min feature, 1 max feature, 2 intersection narrow point, 3 intersection wide point.
            /// </summary>
            public int LT_CT { get; set; }
            public List<string> LT_CTList { get; set; }
            public bool LT_Edit { get; set; }

            /// <summary>
            /// MemberwiseClone copies field values, so the copy shares the same LT_CTList object
            /// until RefreshCTList gives one of them a new list.
            /// </summary>
            public LT ShallowCopy()
            {
                return (LT)MemberwiseClone();
            }

            /// <summary>
            /// The four LT_CT texts in the current language.
            /// </summary>
            public void RefreshCTList()
            {
                // A new list rather than clearing the old one, so a shallow copy that shares the
                // old list keeps its texts; entry k is the text for LT_CT value k.
                LT_CTList = new List<string>();
                foreach (string key in new string[] { "tb_LT_MinFeature", "tb_LT_MaxFeature", "tb_LT_NarrowPoint", "tb_LT_WidePoint" })
                {
                    // Looks only in application resources, where the language dictionaries are
                    // merged, and falls back to the key when the lookup finds no string.
                    LT_CTList.Add(Application.Current.TryFindResource(key) as string ?? key);
                }
            }
        }

        public class Base_Item
        {
            public string Base_Name { get; set; }
            public int Base_Num { get; set; }
        }

        public class Tcp_Item
        {
            public string Tcp_Name { get; set; }
        }

        #endregion
    }
}
