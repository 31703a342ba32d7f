/*
 * WPF user control code-behind whose constructor loads the XAML layout and binds the control to
 * itself.
 */
using EasyModbus;
using System.Runtime.CompilerServices;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;

namespace WeldNode
{
    /// <summary>
    /// Page_Function.xaml 的交互逻辑
    /// </summary>
    public partial class Page_Function : UserControl
    {
        private readonly System.Timers.Timer _systemCheckTimer;

        public Page_Function()
        {
            InitializeComponent();
            // Bindings without an explicit source resolve against this control's own properties.
            DataContext = this;
        }
    }
}
