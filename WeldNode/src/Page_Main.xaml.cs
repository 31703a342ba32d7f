/*
 * WPF user control code-behind; the constructor first builds the XAML-declared elements, then
 * makes the control its own DataContext.
 */
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using TMcraft;
using DrawingPoint = System.Windows.Point;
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
            // Child elements inherit this, so their bindings read this control's properties.
            DataContext = this;
        }
    }
}
