/*
 * Hosts a TMcraft toolbar page whose user control makes itself the data context of its grid, so
 * grid bindings can reach its collections. Nested classes describe a root record holding an IP
 * string, two integers and arrays of variable and signal entries. When the host calls
 * InitializeToolbar, the page hides the outer shell and re-applies the grid's context.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using TMcraft;
using System.Windows.Controls.Primitives;

namespace Toolbar1
{
    public partial class MainPage : UserControl, ITMcraftToolbarEntry
    {
        public class MyJsonObject
        {
            public string IP { get; set; }
            public int Number1 { get; set; }
            public int Number2 { get; set; }
            public Variable[] Variables { get; set; }
            public Signal[] Signal { get; set; }
        }

        public class Variable
        {
            public int Sequence { get; set; }
            public string Name { get; set; }
            public int StartAddress { get; set; }
            public int Length { get; set; }
            public string Type { get; set; }
            public int DI { get; set; }
        }

        public class Signal
        {
            public string Name { get; set; }
            public string Trigger {  get; set; }
            public int DI { get; set; }
            public int FilterTime { get; set; }
        }

        /// <summary>
        /// Offers four choices for a variable's Type, but Variable.Type is a plain string, so
        /// nothing limits it to these.
        /// </summary>
        public ObservableCollection<string> TypeOptions { get; set; } = new ObservableCollection<string>
        {
            "Byte",
            "Int32",
            "Float",
            "String"
        };
        /// <summary>
        /// Get-only, so bindings always see the same instance; change notifications let a bound
        /// grid track added or removed entries.
        /// </summary>
        public ObservableCollection<Variable> Variables { get; } = new ObservableCollection<Variable>();
        public MainPage()
        {                        
            InitializeComponent();
            // Lets grid bindings resolve Variables and TypeOptions by property name.
            DataGrid1.DataContext = this;
        }

        public void InitializeToolbar(TMcraftToolbarAPI _toolbarUI)
        {
            _toolbarUI.HideOuterShell();            
            
            DataGrid1.DataContext = this;
        }
    }
}
