/*
 * Startup fills gv.Stammdaten, gv.Prot and gv.Licence from the files named in gc, or with new
 * objects when a file is missing, and then seeds default rows. Exit writes the master data and the
 * booking log back to those same files.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Markup;

namespace BELLEZA
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Application
	{
		private void Application_Startup(object sender, StartupEventArgs e)
		{
			// Makes the current culture the default Language of every element, so WPF bindings
			// format dates and numbers by that culture rather than by en-US.
			FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement),
				new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));

			gv.Stammdaten = File.Exists(gc.StammdatenDat) ? (dsStammdaten)CodaBib.gf.LoadSerObj(gc.StammdatenDat) : new dsStammdaten();
			// AcceptChanges runs after seeding, so the default rows get the same Unchanged state
			// as rows loaded from the file.
			SD_ApplyDefaults(gv.Stammdaten, true);
			gv.Stammdaten.AcceptChanges();
			gv.Prot = File.Exists(gc.ProtDat) ? (dsProt)CodaBib.gf.LoadSerObj(gc.ProtDat) : new dsProt();
			gv.Licence = File.Exists(gc.LicenceDat) ? (CodaBib.License)CodaBib.gf.LoadSerObj(gc.LicenceDat) : new CodaBib.License();
		}

		private void Application_Exit(object sender, ExitEventArgs e)
		{
			CodaBib.gf.SaveSerObj(gc.StammdatenDat, gv.Stammdaten, true, false);
			CodaBib.gf.SaveSerObj(gc.ProtDat, gv.Prot, true, false);
		}

		/// <summary>
		/// Fills only empty tables, so repeated calls add nothing. The options row takes all of its
		/// values from the column defaults.
		/// </summary>
		public static void SD_ApplyDefaults(dsStammdaten pSD, bool pFeiertage)
		{
			if (pSD.tblOptions.Count == 0)
				pSD.tblOptions.AddtblOptionsRow(pSD.tblOptions.NewtblOptionsRow());

			if (pFeiertage && pSD.tblFeiertage.Count == 0)
			{
				// FixDatum: nur Tag und Monat zählen
				pSD.tblFeiertage.AddtblFeiertageRow("Neujahr", new DateTime(2000, 1, 1), false, 0, true);
				// Computed rows carry DateTime.MinValue and an offset in TageNachOstern. The
				// offsets -2, 1, 39 and 50 are the well-known distances of these days from Easter
				// Sunday.
				pSD.tblFeiertage.AddtblFeiertageRow("Karfreitag", DateTime.MinValue, true, -2, true);
				pSD.tblFeiertage.AddtblFeiertageRow("Ostermontag", DateTime.MinValue, true, 1, true);
				pSD.tblFeiertage.AddtblFeiertageRow("Tag der Arbeit", new DateTime(2000, 5, 1), false, 0, true);
				pSD.tblFeiertage.AddtblFeiertageRow("Christi Himmelfahrt", DateTime.MinValue, true, 39, true);
				pSD.tblFeiertage.AddtblFeiertageRow("Pfingstmontag", DateTime.MinValue, true, 50, true);
				pSD.tblFeiertage.AddtblFeiertageRow("Tag der Deutschen Einheit", new DateTime(2000, 10, 3), false, 0, true);
				pSD.tblFeiertage.AddtblFeiertageRow("1. Weihnachtstag", new DateTime(2000, 12, 25), false, 0, true);
				pSD.tblFeiertage.AddtblFeiertageRow("2. Weihnachtstag", new DateTime(2000, 12, 26), false, 0, true);
			}
		}
	}
}
