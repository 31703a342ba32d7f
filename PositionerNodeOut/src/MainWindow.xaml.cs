/*
 * Hosts a node control loaded at runtime and collects its script when the window closes. On load,
 * a DLL name and a type name are read from the command line, the control is created, given a
 * TMcraftNodeAPI, and placed in ITMCustomEntryMain. On closing, the control writes its script,
 * which is passed to InternalUse along with TMcert. TMcert is set during load and read again on
 * close.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using TMcraft;

namespace Positioner_Node_Out
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        ITMcraftNodeEntry instance = null;
        TMcraftNodeAPI tMNodeEditor = null;
        Internal hiddenEditor = null;

        string DllNameWithExt;
        string UserCtrlNameWithNameSpace;

        string TMcert;

        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Loads the node named on the command line (its DLL beside this program, then its control's
        /// full class name) and hands it the node API before it is shown.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string[] args = Environment.GetCommandLineArgs();
            // args[0] is the program path, so the DLL name and type name come from args[1] and
            // args[2].
            DllNameWithExt = args[1];
            UserCtrlNameWithNameSpace = args[2];

            TMcert = "";
            TMcraft.Internal.Call("Positioner_Node_Out", ref TMcert);
            hiddenEditor = new Internal();
            tMNodeEditor = new TMcraftNodeAPI();

            // The DLL is resolved against the executable's folder, not the current directory.
            Assembly assembly = Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, DllNameWithExt));
            // With throwOnError set to true, an unknown type name throws instead of returning
            // null.
            UIElement control = (UIElement)Activator.CreateInstance(assembly.GetType(UserCtrlNameWithNameSpace, true));
            instance = (ITMcraftNodeEntry)control;
            instance.InitializeNode(tMNodeEditor);
            ITMCustomEntryMain.Children.Clear();
            ITMCustomEntryMain.Children.Add(control);
        }
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // These checks cover a close that happens before loading completed.
            if (tMNodeEditor != null)
            {
                ScriptWriteProvider scriptWriteProvider = new ScriptWriteProvider();

                if (instance != null)
                {
                    instance.InscribeScript(scriptWriteProvider);
                    hiddenEditor.InternalUse(ref TMcert, null, scriptWriteProvider.GetScript());
                }
            }
        }
    }
}
