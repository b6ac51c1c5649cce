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
