/*
 * Starts the application. It fixes the thread culture, enables reporting and initialises the
 * settings, GUI dispatcher and web log services. A single "-updated" argument opens the main
 * window at once; otherwise OpenApplicationWindow is handed to an update-and-startup manager as
 * its callback. A failure in either stage is reported, shown with its message and stack trace, and
 * ends the process.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Common;
using Common.Gui;
using Common.Reporting;
using Common.Services;
using Common.Settings;
using Common.Updates;
using Common.Web;
using ProgrammingStudio.Properties;

namespace ProgrammingStudio
{
  public partial class App : Application
  {
    public static readonly string Version = "0.15.2";

    private void OnStartup(object sender, StartupEventArgs args)
    {
      try
      {
        // Invariant culture keeps number and text formatting the same whatever the user's locale.
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        ServiceLocator.I.Get<ReportService>().Enabled = true;
        ServiceLocator.I.Get<SettingsService>().Init(Settings.Default);
        // The dispatcher captured here belongs to the startup thread, which is the WPF UI thread.
        ServiceLocator.I.Get<GuiDispatcherService>().Init(Dispatcher.CurrentDispatcher);
        ServiceLocator.I.Get<WebLogService>().Init("http://www.studio-vendor.example/logs/log.php", Version, "ProgrammingStudio");
        if (args.Args.Length == 1 && args.Args[0] == "-updated")
        {
          // The release history page is opened only when InstancesOf reports exactly one "." in
          // Version.
          if (Version.InstancesOf(".") == 1)
            Process.Start("http://www.studio-vendor.example/docps/ide/release_history.htm");
          OpenApplicationWindow();
        }
        else
          new UpdateAndStartupManager("ProgrammingStudio", "http://www.studio-vendor.example/docps/ide/application/updates.xml", "ProgrammingStudio/ProgrammingStudio.exe", "Dont", OpenApplicationWindow).Start();
      }
      catch (Exception ex)
      {
        ServiceLocator.I.Get<ReportService>().SendReport("Crashing", ex);
        MessageBox.Show("Programming Studio v" + Version + " will terminate because of an error\n" + ex.Message + Environment.NewLine + ex.StackTrace);
        Environment.Exit(0);
      }
    }

    /// <summary>
    /// Also runs as the update manager's callback, so it carries its own crash handling.
    /// </summary>
    private void OpenApplicationWindow()
    {
      try
      {
        new ApplicationWindow().Show();
      }
      catch (Exception ex)
      {
        ServiceLocator.I.Get<ReportService>().SendReport("Crashing", ex);
        MessageBox.Show("Programming Studio v" + Version + " will terminate because of an error\n" + ex.Message + Environment.NewLine + ex.StackTrace);
        Environment.Exit(0);
      }
    }
  }
}
