/*
 * Constructor part of a partial WPF user control: it loads the XAML markup and makes the control
 * the source for its bindings.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using System.Xml.Serialization;
using System.Timers;
using System.Runtime.CompilerServices;

namespace WeldNode
{
    /// <summary>
    /// Page_Other.xaml 的交互逻辑
    /// </summary>
    public partial class Page_Other : UserControl
    {
        public Page_Other()
        {
            InitializeComponent();
            DataContext = this;
        }
    }
}
