/*
 * Sets up the application so that unhandled exceptions, whether raised on the UI dispatcher or on
 * any thread of the app domain, are reported to the user in a message box. On startup it also
 * calls TMcraft.Internal.Call with the program's name and an empty string passed by reference.
 */
using System;
using System.Windows;

namespace Positioner_Node_Out;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App : Application
{
    public App() : base()
    {
        this.DispatcherUnhandledException += App_DispatcherUnhandledException;
        AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
    }

    void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
    {
        Application.Current.Dispatcher.Invoke(() => MessageBox.Show("App Dispatcher UnhandledException:" + Environment.NewLine + e.Exception.Message));
    }
    void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        Exception ex = (Exception)e.ExceptionObject;
        // This handler can run on a non-UI thread, so the message box is shown through the
        // application dispatcher.
        Application.Current.Dispatcher.Invoke(() => MessageBox.Show("CurrentDomanin UnhandledException:" + Environment.NewLine + ex.Message));
    }

    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

        string tmcert = "";
        // The string starts empty and is passed by reference, so the call can fill it in.
        TMcraft.Internal.Call("Positioner_Node_Out", ref tmcert);
    }
}
