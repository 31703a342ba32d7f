// Does the host's part for a toolbar add-in: loads the add-in, shows it in a window, fills the
// robot constant that it asks for, then calls InitializeToolbar.
// Usage: ToolbarHost <path of a Toolbar1.dll> <text of the robot constant>
using System;
using System.Reflection;
using System.Windows;
using TMcraft;

namespace ToolbarHost
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            Assembly addIn = Assembly.LoadFrom(args[0]);
            FrameworkElement page = (FrameworkElement)Activator.CreateInstance(addIn.GetType("Toolbar1.MainPage", true));

            TMcraftToolbarAPI api = new TMcraftToolbarAPI();
            api.StoreObject("Constant", "TMxString", "Value", "1", args[1]);

            Window window = new Window() { Title = "Toolbar1", Content = page, Width = 480, Height = 360 };
            window.Loaded += (sender, e) => ((ITMcraftToolbarEntry)page).InitializeToolbar(api);
            new Application().Run(window);
        }
    }
}
