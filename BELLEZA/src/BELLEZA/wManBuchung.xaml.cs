/*
 * Adds or removes manual booking events for one employee in the shared table gv.Prot.tblEvents,
 * one tab per kind: a single come or go time, a day range of a Sonstiges type, a day range of
 * leave, or a minutes entry for one day. Every added row takes a time scheme ID from WelchesZS. On
 * success the table's changes are accepted, the whole set is saved to gc.ProtDat, and
 * DatenGeaendert is set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using CodaBib;
using System.Windows.Controls;

namespace BELLEZA
{
	public partial class wManBuchung : Window
	{
		public bool					DatenGeaendert;

		private dsStammdaten.tblMitarbeiterRow		_M;

		public wManBuchung(dsStammdaten.tblMitarbeiterRow pM, DateTime pDT1, DateTime pDT2)
		{
			InitializeComponent();

			_M = pM;

			lblVorNachName.Content = _M.Name + " " + _M.Vorname;

			// pDT1 fills every single-day picker and every range start; pDT2 fills only the range
			// ends.
			dpDateKG.SelectedDate = pDT1;
			dpVonDatumS.SelectedDate = pDT1;
			dpBisDatumS.SelectedDate = pDT2;
			dpVonDatumU.SelectedDate = pDT1;
			dpBisDatumU.SelectedDate = pDT2;
			dpDateSB.SelectedDate = pDT1;
		}

		private void btnApply_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Set only when a removal finds nothing to delete; after the switch it is turned
				// into an error.
				bool OK = false;
				switch (tabControl1.SelectedIndex)
				{
					case 0:	// Kommen / Gehen
						DateTime xDT = dpDateKG.SelectedDate.Value.Date;
						int ZFID1 = WelchesZS(xDT);

						// Expects a time such as 7:05; a bad format throws and is shown by
						// ShowExc, and seconds are always zero.
						DateTime xDTZeit = DateTime.ParseExact(txtZeitKG.Text, "H:mm", CultureInfo.InvariantCulture);
						DateTime xDT2 = new DateTime(xDT.Year, xDT.Month, xDT.Day, xDTZeit.Hour, xDTZeit.Minute, 0);

						eBuchungsArt	i1 = rbKommenKG.IsChecked.Value ? 
												eBuchungsArt.Kommend_Manuell : 
												eBuchungsArt.Gehend_Manuell;

						gv.Prot.tblEvents.AddtblEventsRow(0, string.Empty, xDT2, (byte)i1, 0, _M.ID, ZFID1);
						break;

					case 1:	// Sonstiges		Mo-So immer
						DateTime vonS = dpVonDatumS.SelectedDate.Value;
						DateTime bisS = dpBisDatumS.SelectedDate.Value;
						if (vonS.Date > bisS.Date)
							throw new Exception("Von Datum muss < Bis Datum sein!");

						eBuchungsArt lvBAS = eBuchungsArt.Krank;
						// The combo index is added to Krank, so entry n selects the enum value n
						// steps after Krank, and the combo order must match the enum order.
						lvBAS += (byte)cmbSonstiges.SelectedIndex;
						IEnumerable<dsProt.tblEventsRow> xex =
							from e2 in gv.Prot.tblEvents
							where e2.MitID == _M.ID && e2.BuchungsDatum.Date >= vonS.Date && e2.BuchungsDatum.Date <= bisS.Date && e2.BuchungsArt == (byte)
								lvBAS
							select e2;

						if (rbEinbuchenS.IsChecked.Value)
						{
							// Adding is refused if any day in the range already has this type, so
							// this tab never books the same type twice on one day.
							if (xex.Count() > 0)
								throw new Exception("Im angegebenen Datums Bereich existiert bereits die ausgewählte Buchungungsart. Bitte dies zuerst löschen.");

							// Adds one row per calendar day with both ends included, e.g. the 3rd
							// to the 5th adds three rows; each day looks up its own time scheme.
							while (vonS.Date <= bisS.Date)
							{
								int ZFID = WelchesZS(vonS);
								gv.Prot.tblEvents.AddtblEventsRow(0, string.Empty, vonS, (byte)lvBAS, 0, _M.ID, ZFID);
								vonS = vonS.AddDays(1);
							}
						}
						else
						{
							if (xex.Count() < 1)
								OK = true;
							else
								foreach (dsProt.tblEventsRow rr in xex)
									rr.Delete();
						}
						break;

					case 2:	// Urlaub
						DateTime vonU = dpVonDatumU.SelectedDate.Value;
						DateTime bisU = dpBisDatumU.SelectedDate.Value;
						eBuchungsArt lvBAU = cmbUrlaubstyp.SelectedIndex == 0 ? eBuchungsArt.Urlaub_Ganztag : eBuchungsArt.Urlaub_Halbtag;
						if (vonU.Date > bisU.Date)
							throw new Exception("Von Datum muss < Bis Datum sein!");

						// Both leave kinds are matched, so an existing half-day booking blocks
						// adding a full day in the range, and removal deletes either kind.
						IEnumerable<dsProt.tblEventsRow> ex =
							from e2 in gv.Prot.tblEvents
							where e2.MitID == _M.ID && e2.BuchungsDatum.Date >= vonU.Date && e2.BuchungsDatum.Date <= bisU.Date && (e2.BuchungsArt == (byte)eBuchungsArt.Urlaub_Ganztag || e2.BuchungsArt == (byte)eBuchungsArt.Urlaub_Halbtag)
							select e2;

						if (rbEinbuchenU.IsChecked.Value)
						{
							if (ex.Count() > 0)
								throw new Exception("Im angegebenen Datums Bereich existieren bereits Urlaub Buchungen. Bitte diese zuerst löschen.");

							while (vonU.Date <= bisU.Date)
							{
								int ZFID = WelchesZS(vonU);
								gv.Prot.tblEvents.AddtblEventsRow(0, string.Empty, vonU, (byte)lvBAU, 0, _M.ID, ZFID);
								vonU = vonU.AddDays(1);
							}
						}
						else
						{
							if (ex.Count() < 1)
								OK = true;
							else
								foreach (dsProt.tblEventsRow rr in ex)
									rr.Delete();
						}
						break;

					case 3:	// Stunden
						DateTime xDTSB = dpDateSB.SelectedDate.Value.Date;
						int ZFIDSB = rbEinbuchenSB.IsChecked.Value ? WelchesZS(xDTSB) : 0;

						int nMinutes = 0;
						if (rbEinbuchenSB.IsChecked.Value)
						{
							// 6:30
							string ss = txtDauerSB.Text.Trim();
							// The text is hours[:minutes]. For example, 6:30 gives 390, and -1:15
							// gives -60 and then -75. -0:30 gives 0 and then 30, which the
							// leading-minus check below turns into -30.
							String[] sa = ss.Split(new char[] { ':' });
							nMinutes = Convert.ToInt32(sa[0]) * 60;
							if (sa.Length > 1)
							{
								int iMin = Convert.ToInt32(sa[1]);
								if (iMin < 0)
									iMin *= -1;
								if (nMinutes < 0)
									nMinutes = nMinutes - iMin;
								else
									nMinutes = nMinutes + iMin;
							}
							if (ss.StartsWith("-") && nMinutes > 0)
								nMinutes *= -1;
						}

						eBuchungsArt lvBASB = cmbStundentypSB.SelectedIndex == 0 ? eBuchungsArt.NormalStd_Manuell : eBuchungsArt.UeberStd_Manuell;

						// SingleOrDefault throws if more than one row matches, and that reaches
						// ShowExc; the check below keeps to one row per day and type.
						dsProt.tblEventsRow lvRow = gv.Prot.tblEvents.SingleOrDefault(x => x.MitID == _M.ID && 
																						  x.BuchungsDatum.Date == xDTSB.Date && 
																						  x.BuchungsArt == (byte)lvBASB);
						if (rbEinbuchenSB.IsChecked.Value)
						{
							if (lvRow != null)
								throw new Exception("Es kann nicht mehrmals am selben Tag '" + CodaBib.gf.GetDescription(lvBASB) +"' gebucht werden!");
							gv.Prot.tblEvents.AddtblEventsRow(0, string.Empty, xDTSB, (byte)lvBASB, nMinutes, _M.ID, ZFIDSB);
						}
						else
							if (lvRow != null)
								lvRow.Delete();
							else
								OK = true;
						break;

					default:
						return;
				}
				if (OK)
					throw new Exception("Es wurde kein Datensatz zum Löschen gefunden.");

				// AcceptChanges removes deleted rows for good and marks added ones unchanged
				// before the whole set is serialized.
				gv.Prot.tblEvents.AcceptChanges();
				DatenGeaendert = true;
				CodaBib.gf.SaveSerObj(gc.ProtDat, gv.Prot, true, false);
				if (cbApplyShow.IsChecked.Value)
					MessageBox.Show("Daten wurden übernommen!", this.Title,  MessageBoxButton.OK, MessageBoxImage.Information);
			}
			catch (Exception xe)
			{
				gf.ShowExc (xe);
			}
		}

		private int WelchesZS(DateTime pNeueBuchungDatum)
		{
			// Takes the last matching come event, in table order, before the new date and reuses
			// its scheme ID; without one it falls back to the employee's scheme, else 0.
			dsProt.tblEventsRow r1 = gv.Prot.tblEvents.LastOrDefault(x =>
																		x.MitID == _M.ID && 
																		x.BuchungsDatum.Date < pNeueBuchungDatum.Date &&
																		(x.BuchungsArt == (byte)eBuchungsArt.Kommend ||
																		 x.BuchungsArt == (byte)eBuchungsArt.Kommend_Manuell)
																	);
			if (r1 != null)
				return r1.ZFID;
			if (!_M.IsZeitschemaNull())
				return _M.tblZeitschemasRow.ID;
			return 0;
		}

		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void btnKGD_Up_Click(object sender, RoutedEventArgs e)
		{
			 // Requires a selected date, since Value throws when none is set.
			 dpDateKG.SelectedDate = dpDateKG.SelectedDate.Value.AddDays(1).Date;
		}

		private void btnKGD_Down_Click(object sender, RoutedEventArgs e)
		{
			dpDateKG.SelectedDate = dpDateKG.SelectedDate.Value.AddDays(-1).Date;
		}
	}
}
