using CNCLib;
using MPi;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using TMcraft;
using WeldNode.Module;
using static CNCLib.ABB.Commands.Internal;
using DrawingPoint = System.Windows.Point;
using static WeldNode.Module.DataClass;
using static WeldNode.Module.GlobalManagement;
using Microsoft.Win32;

namespace WeldNode
{
    /// <summary>
    /// Interaction logic for Page_Main.xaml
    /// </summary>
    public partial class Page_Main : UserControl
    {
        public Page_Main()
        {
            InitializeComponent();
            // Binding paths in Page_Main.xaml resolve against this page instance, not a separate
            // view model.
            DataContext = this;
        }
    }
}
