using System.Windows;

namespace WeldNodeApp
{
    public partial class App : Application
    {
    }
}
