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
        /// <summary>
        /// On close, the generated script goes back to the host; nothing is sent unless both the
        /// node editor and the entry instance exist.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (tMNodeEditor != null)
            {
                ScriptWriteProvider scriptWriteProvider = new ScriptWriteProvider();

                if (instance != null)
                {
                    // Must run before GetScript below.
                    instance.InscribeScript(scriptWriteProvider);
                    string tmcert = "";
                    hiddenEditor.InternalUse(ref tmcert, null, scriptWriteProvider.GetScript());
                }
            }
        }
    }
}
