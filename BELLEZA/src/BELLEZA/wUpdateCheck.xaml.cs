/*
 * A window that checks for a newer program version and installs it. Both the check and the
 * download run on a background task, and all control changes go back through Dispatcher.Invoke.
 * While _Task is set, the window refuses to close. A successful check stores the installer paths
 * that Task_DoUpdate later downloads.
 */
using System;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using CodaBib;
using System.Threading.Tasks;
using System.Diagnostics;
using System.ComponentModel;

namespace BELLEZA
{
  /// <summary>
  /// Interaction logic for wUpdateCheck.xaml
  /// </summary>
  public partial class wUpdateCheck : Window
  {
    private System.Threading.Tasks.Task _Task = null;
    private string _64BitPfad = null;
    private string _32BitPfad = null;

    public wUpdateCheck()
    {
      this.InitializeComponent();
      this.Owner = Application.Current.MainWindow;
      lblIhreVersion.Content = CodaBib.gf.AssemblyVersion;
    }

    private void btnUpdate_Click(object sender, RoutedEventArgs e)
    {
      btnUpdate.IsEnabled = false;
      ucProgressBar1.IsIndeterminate = true;
      _Task = System.Threading.Tasks.Task.Factory.StartNew(() => Task_CheckVersion());
    }

    private void btnClose_Click(object sender, RoutedEventArgs e)
    {
      Close();
    }

    /// <summary>
    /// The version file must have at least three lines: the latest version, then the 64-bit and
    /// 32-bit installer locations. Because the Uri is resolved relative to VersionURL, the
    /// changelog is read from the same folder as the version file. A bad format in either version
    /// string throws and is shown as an error.
    /// </summary>
    private void Task_CheckVersion()
    {
      try
      {
        WebClient c = new WebClient() { Proxy = null };
        string lvChangeLogDownloaded = c.DownloadString(new Uri(new Uri(gc.VersionURL), "changelog.txt"));
        string lvVersionDownloaded = c.DownloadString(gc.VersionURL);
        string[] lvLS = lvVersionDownloaded.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
        if (lvLS.Length < 3) throw new System.Exception("Versions Info ungültig.");
        this.Dispatcher.Invoke(new Action(() =>
        {
          lblCurrVersion.Content = lvLS[0];
          lblCurrVersion.Foreground = System.Windows.Media.Brushes.Black;
        }));

        Version lvIhrVersion = new Version(CodaBib.gf.AssemblyVersion);
        Version lvLatestVersion = new Version(lvLS[0]);
        if (lvLatestVersion > lvIhrVersion)
        {
          _64BitPfad = lvLS[1];
          _32BitPfad = lvLS[2];
          this.Dispatcher.Invoke(new Action(() =>
          {
            btnUpdateExecute.IsEnabled = true;
            lblIhreVersion.Foreground = System.Windows.Media.Brushes.Red;
            textBox1.Text = lvChangeLogDownloaded;
          }));
        }
        else
        {
          this.Dispatcher.Invoke(new Action(() =>
          {
            lblIhreVersion.Foreground = System.Windows.Media.Brushes.Lime;
            textBox1.Text = "Kein Update notwendig.";
          }));
        }

      }
      catch (Exception exc)
      {
        this.Dispatcher.Invoke(new Action(() =>
        {
          lblCurrVersion.Content = "Fehler";
          lblCurrVersion.Foreground = Brushes.Red;
          textBox1.Text = exc.Message;
        }));
      }
      finally
      {
        // The check button is enabled again only when no update can be installed.
        this.Dispatcher.Invoke(new Action(() => { ucProgressBar1.IsIndeterminate = false; btnUpdate.IsEnabled = !btnUpdateExecute.IsEnabled; }));
        _Task = null;
      }
    }

    /// <summary>
    /// Downloads the installer for the system's bitness into the temp folder, keeping its file
    /// name, then starts it and ends this process. On failure the install button is re-enabled and
    /// the error is shown.
    /// </summary>
    private void Task_DoUpdate()
    {
      try
      {
        WebClient c = new WebClient() { Proxy = null };
        string lvPath = System.Environment.Is64BitOperatingSystem ? _64BitPfad : _32BitPfad;
        string tempFolder = System.IO.Path.GetTempPath();
        if (!tempFolder.EndsWith(@"\")) tempFolder += @"\";
        string lvTmpFile = tempFolder + System.IO.Path.GetFileName(lvPath);
        c.DownloadFile(lvPath, lvTmpFile);
        // Setup starten
        Process.Start(new ProcessStartInfo(lvTmpFile) { UseShellExecute = true });
        System.Environment.Exit(0);
      }
      catch (Exception exc)
      {
        this.Dispatcher.Invoke(new Action(() =>
        {
          btnUpdateExecute.IsEnabled = true;
          ucProgressBar1.IsIndeterminate = false;
          textBox1.Text = exc.Message;
        }));
      }
      finally
      {
        _Task = null;
      }
    }

    private void btnUpdateExecute_Click(object sender, RoutedEventArgs e)
    {
      btnUpdateExecute.IsEnabled = false;
      ucProgressBar1.IsIndeterminate = true;
      _Task = System.Threading.Tasks.Task.Factory.StartNew(() => Task_DoUpdate());
    }

    /// <summary>
    /// Closing is blocked while a check or download is running. Each task's finally block clears
    /// _Task.
    /// </summary>
    private void Window_Closing(object sender, CancelEventArgs e)
    {
      e.Cancel = _Task != null;
    }
  }
}
