/*
 * Main window of a WPF app that switches between view states with toggle buttons and the
 * VisualStateManager: it shows the info state at startup and falls back to the overview after
 * three seconds if no section is checked. A background task compares a downloaded version string
 * with the assembly version and reports each newer version once. Menu handlers back up and restore
 * the two data files and remove duplicate booking events. Backup, restore, duplicate removal and
 * window closing all depend on the GoToPage command's CanExecute, which blocks them while master
 * data has errors or unsaved changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Net;
using System.Windows.Threading;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace BELLEZA
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
		/// <summary>
		/// One-shot timer: the constructor wires the tick, Window_Loaded sets the three-second
		/// interval and starts it, and the tick handler stops it.
		/// </summary>
		DispatcherTimer lvDispT;
		/// <summary>
		/// FileName is set anew for each backup, so the dialog proposes a timestamped name every
		/// time.
		/// </summary>
		private Microsoft.Win32.SaveFileDialog _SaveDlg =
			new Microsoft.Win32.SaveFileDialog()
			{
				Filter = "*.bak|*.bak",
				InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal),
			};

		private Microsoft.Win32.OpenFileDialog _OpenDlg =
			new Microsoft.Win32.OpenFileDialog()
			{
				Filter = "*.bak|*.bak",
				InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal),
			};
		public MainWindow()
		{
			InitializeComponent();
			this.Title = Title + " v" + CodaBib.gf.AssemblyVersion;
			lvDispT = new DispatcherTimer();
			lvDispT.Tick += new EventHandler(lvDispT_Tick);
			// Runs on a thread-pool thread so the download never blocks window creation.
			Task.Factory.StartNew(UpdateCheck);
		}

		void lvDispT_Tick(object sender, EventArgs e)
		{
			// Leaves the view alone if the user already picked a section within the three seconds.
			if (!btnStammdaten.IsChecked.Value && !btnOV.IsChecked.Value && !btnBuchungen.IsChecked.Value && !btnAuswertung.IsChecked.Value)
				VisualStateManager.GoToElementState(grid, Uebersicht.Name, false);
			lvDispT.Stop();
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			lvDispT.Interval = new TimeSpan(0, 0, 3);
			lvDispT.Start();
			VisualStateManager.GoToElementState(grid, ValtetorInfo.Name, false);
		}

		private void Window_Closing(object sender, CancelEventArgs e)
		{
			// Closing is cancelled under the same rule that gates navigation, so unsaved or
			// invalid master data keeps the window open.
			e.Cancel = !NavigationCommands.GoToPage.CanExecute(null, this);
		}
		
		private void Window_Closed(object sender, EventArgs e)
		{
		}
		
		private void Window_Unloaded(object sender, RoutedEventArgs e)
		{
		}

		private void mnuEnd_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}
		private void frmStammdaten_Navigated(object sender, NavigationEventArgs e)
		{
			Frame lvFrame = (Frame)sender;
			bool lvCGB = lvFrame.CanGoBack;
		}

		public void CommandBinding_GoToPageCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// With a second window open (for example a modal dialog), this returns true whatever
			// the data state; otherwise NavPossible must hold, with no errors and no pending
			// changes in the master data.
			e.CanExecute = (Application.Current.Windows.Count > 1) || (gv.NavPossible && !gv.Stammdaten.HasErrors && !gv.Stammdaten.HasChanges());
		}

		private void mnuInfo_Click(object sender, RoutedEventArgs e)
		{
			VisualStateManager.GoToElementState(grid, ValtetorInfo.Name, false);
		}

		private void btnStammdaten_Checked(object sender, RoutedEventArgs e)
		{
			VisualStateManager.GoToElementState(grid, Stammdaten.Name, false);
		}

		private void btnOV_Checked(object sender, RoutedEventArgs e)
		{
			VisualStateManager.GoToElementState(grid, Uebersicht.Name, false);
		}

		private void btnBuchungen_Checked(object sender, RoutedEventArgs e)
		{
			VisualStateManager.GoToElementState(grid, Buchungen.Name, false);
		}

		private void btnAuswertung_Checked(object sender, RoutedEventArgs e)
		{
			VisualStateManager.GoToElementState(grid, Auswertung.Name, false);
		}

		private void mnuCheckUpdate_Click(object sender, RoutedEventArgs e)
		{
			// Writes the master data to disk before the update dialog opens.
			CodaBib.gf.SaveSerObj(gc.StammdatenDat, gv.Stammdaten, true, false);
			wUpdateCheck lvUpdWnd = new wUpdateCheck();
			lvUpdWnd.ShowDialog();

		}

		private void UpdateCheck()
		{
			// Any failure, whether network, fewer than three lines or an unparsable version, ends
			// the check silently.
			try
			{
				// Delays the request by one second after startup.
				Thread.Sleep(1000);
				WebClient lvClient = new WebClient();
				// A null proxy makes WebClient connect directly instead of using the system proxy.
				lvClient.Proxy = null;
				string lvS = lvClient.DownloadString(gc.VersionURL);
				// Both line-ending styles are accepted; only the first line is read as the
				// version, yet at least three lines are required.
				string[] lvLS = lvS.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
				if (lvLS.Length < 3)
					return;
				Version lvVer = new Version(CodaBib.gf.AssemblyVersion);
				Version lvActVer = new Version(lvLS[0]);
				if (lvActVer > lvVer)
				{
					// Dataset rows and the message box must be touched on the UI thread.
					this.Dispatcher.BeginInvoke(new Action(() =>
					{
						dsStammdaten.tblOptionsRow lvOptR = gv.Stammdaten.tblOptions[0];
						// Storing the announced version means each new version is reported once;
						// AcceptChanges on the row keeps HasChanges false, so this write does not
						// block closing or navigation.
						if (lvOptR.IsLastNewVersionNull() || lvOptR.LastNewVersion != lvLS[0])
						{
							lvOptR.LastNewVersion = lvLS[0];
							lvOptR.AcceptChanges();
							MessageBox.Show("Es ist eine neue Version (" + lvLS[0] + ") verfügbar. Um die Anwendung zu aktualisieren, klicken Sie im Hauptmenü auf: Hilfe->Auf Update prüfen...", "Neue Version verfügbar",
								MessageBoxButton.OK, MessageBoxImage.Information);
						}
					}));
				}
			}
			catch { }
		}

		private void mnuHelpFile_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Shell execution opens the PDF with whatever program is associated with it.
				Process.Start(new ProcessStartInfo(gc.StartupDir + "ZE03TimeBeschreibung.pdf") { UseShellExecute = true });
			}
			catch (Exception x)
			{
				gf.ShowExc(x);
			}
		}

		private void mnuSaveDB_Click(object sender, RoutedEventArgs e)
		{
			if(NavigationCommands.GoToPage.CanExecute(null, this))
			{
				try
				{
					// Both files are flushed first so the backup captures the current in-memory
					// state.
					CodaBib.gf.SaveSerObj(gc.StammdatenDat, gv.Stammdaten, false, true);
					CodaBib.gf.SaveSerObj(gc.ProtDat, gv.Prot, false, true);
					DateTime lvDT = DateTime.Now;
					// Name format is day-month-year, underscore, hours-minutes-seconds.
					_SaveDlg.FileName = "Backup_" + lvDT.ToString("ddMMyyyy_HHmmss");
					if (_SaveDlg.ShowDialog().GetValueOrDefault())
					{
						// The raw bytes of both data files are stored in one serialized backup
						// object.
						cBackup lvBak = new cBackup();
						using (FileStream lvFS = new FileStream(gc.StammdatenDat, FileMode.Open, FileAccess.Read))
						{
							lvBak.Stammdaten = new byte[lvFS.Length];
							lvFS.Read(lvBak.Stammdaten, 0, lvBak.Stammdaten.Length);
						}
						using (FileStream lvFS = new FileStream(gc.ProtDat, FileMode.Open, FileAccess.Read))
						{
							lvBak.Prot = new byte[lvFS.Length];
							lvFS.Read(lvBak.Prot, 0, lvBak.Prot.Length);
						}						

						using (Stream lvStr = new FileStream(_SaveDlg.FileName, FileMode.Create))
						{
							BinaryFormatter lvBF = new BinaryFormatter();
							lvBF.Serialize(lvStr, lvBak);
						}
					}
				}
				catch (Exception x)
				{
					gf.ShowExc(x);
				}
			}
		}

		private void mnuRestoreDB_Click(object sender, RoutedEventArgs e)
		{
			if (NavigationCommands.GoToPage.CanExecute(null, this))
			{
				try
				{
					// Restore overwrites both data files and restarts, so the user confirms first.
					if (MessageBox.Show("Bitte sichern sie ggf. zuerst den aktuellen Stand." + Environment.NewLine +
						"Die Anwendung wird anschließend automatisch neugestartet." + Environment.NewLine +
						"Fortfahren?", "Wiederherstellung", MessageBoxButton.OKCancel,
						MessageBoxImage.Question) == MessageBoxResult.OK)
					{
						if (_OpenDlg.ShowDialog().GetValueOrDefault())
						{
							cBackup lvBak = null;
							using (Stream lvStr = new FileStream(_OpenDlg.FileName, FileMode.Open, FileAccess.Read))
							{
								BinaryFormatter lvBF = new BinaryFormatter();
								// The binder rejects any type outside the application's own
								// assembly during deserialization.
								lvBF.Binder = new BackupBinder();
								lvBak = (cBackup)lvBF.Deserialize(lvStr);
							}
							// FileMode.Create truncates an existing file before the backup bytes
							// are written.
							using (FileStream lvFS = new FileStream(gc.StammdatenDat, FileMode.Create, FileAccess.Write))
							{
								lvFS.Write(lvBak.Stammdaten, 0, lvBak.Stammdaten.Length);
							}
							using (FileStream lvFS = new FileStream(gc.ProtDat, FileMode.Create, FileAccess.Write))
							{
								lvFS.Write(lvBak.Prot, 0, lvBak.Prot.Length);
							}
							// The new process loads the restored files; Environment.Exit then ends
							// this one at once, bypassing the normal window closing path.
							Process.Start(Environment.ProcessPath, "/NoInstaceCheck");
							Environment.Exit(0);
						}
					}
				}
				catch (Exception x)
				{
					gf.ShowExc(x);
				}
			}

		}

		private void mnuDBE_Click(object sender, RoutedEventArgs e)
		{
			if(NavigationCommands.GoToPage.CanExecute(null, this))
			{
				try
				{
					// The modal progress window stays up until the task's continuation sets
					// _CanClose and closes it.
					wProgress lvWndProgress = new wProgress();
					lvWndProgress.Owner = Application.Current.MainWindow;
					Task.Factory.StartNew(() =>
					{
						int lvABG = 0;
						List<dsProt.tblEventsRow> lvDBR = new List<dsProt.tblEventsRow>();
						// The upper bound is exclusive, so i runs to Count-2 and each row is
						// compared with every later row; the first occurrence is never collected.
						// With three identical rows, i=0 adds rows 1 and 2 and i=1 adds row 2
						// again.
						Parallel.For(0,
							gv.Prot.tblEvents.Count - 1,
							i =>
							{
								dsProt.tblEventsRow lvR = gv.Prot.tblEvents[i];
								for (int j = i + 1; j < gv.Prot.tblEvents.Count; j++)
								{
									dsProt.tblEventsRow lvR2 = gv.Prot.tblEvents[j];
									if (lvR.TransponderNr == lvR2.TransponderNr && lvR.BuchungsDatum == lvR2.BuchungsDatum && lvR.BuchungsArt == lvR2.BuchungsArt && lvR.MitID == lvR2.MitID && lvR.ZFID == lvR2.ZFID)
									{
										// List<T> is not thread-safe, and the parallel iterations
										// add to it concurrently.
										lock (lvDBR)
										{
											lvDBR.Add(lvR2);											
										}
									}
								}
							});
						// Row deletion and saving run synchronously on the UI thread, which owns
						// the dataset.
						this.Dispatcher.Invoke(new Action(() =>
						{
							try
							{
								foreach (dsProt.tblEventsRow lvR in lvDBR)
								{
									// Skips rows already deleted through an earlier list entry, so
									// the counter counts each row once.
									if (lvR.RowState != DataRowState.Deleted)
									{
										lvR.Delete();
										lvABG++;
									}
								}
								// The file is saved only when something was deleted; the message
								// is shown even for zero.
								if (lvABG > 0)
								{
									gv.Prot.tblEvents.AcceptChanges();
									CodaBib.gf.SaveSerObj(gc.ProtDat, gv.Prot, false, true);
								}
								MessageBox.Show("Es wurden: " + lvABG.ToString() + Environment.NewLine + "Doppelte Buchungen gelöscht.", "", MessageBoxButton.OK, MessageBoxImage.Information);
							}
							catch (Exception x)
							{
								gf.ShowExc(x);
							}
						}));
					}).ContinueWith(ot => this.Dispatcher.Invoke(new Action(() => { lvWndProgress._CanClose = true; lvWndProgress.Close(); })));
					// Blocks this handler until the continuation closes the dialog, which it does
					// whether the task succeeded or failed.
					lvWndProgress.ShowDialog();
				}
				catch (Exception x)
				{
					gf.ShowExc(x);
				}
			}
		}
		private void DBETask()
		{
			
		}

		/// <summary>
		/// Deserialization binder that resolves type names only inside the assembly that defines
		/// cBackup and throws for anything else.
		/// </summary>
		private sealed class BackupBinder : SerializationBinder
		{
			public override Type BindToType(string assemblyName, string typeName)
			{
				Assembly lvAsm = typeof(cBackup).Assembly;
				// Only the simple assembly name is compared, so backups written by a build with a
				// different assembly version still load.
				if (new AssemblyName(assemblyName).Name == lvAsm.GetName().Name)
				{
					Type lvType = lvAsm.GetType(typeName, false);
					if (lvType != null)
						return lvType;
				}
				throw new SerializationException("Unzulässiger Typ in der Sicherung: " + typeName);
			}
		}
	}
}
