/*
 * Builds the main window, then makes a new UserControl1 the only child of gd_main.
 */
using WeldNode;

namespace WeldNodeApp
{
    public partial class MainWindow
    {
        public MainWindow()
        {
            InitializeComponent();
            var control = new UserControl1();
            gd_main.Children.Clear();
            gd_main.Children.Add(control);
        }
    }
}
