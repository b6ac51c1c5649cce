/*
 * The WPF application. App.xaml holds the bootstrapper and the window styles that the window
 * manager looks up by key.
 */
using System.Windows;

namespace RecordingApp.Core
{
    /// <summary>
    /// Has no StartupUri: the AppBootstrapper in the resources shows the main window.
    /// </summary>
    public partial class App : Application
    {
    }
}
