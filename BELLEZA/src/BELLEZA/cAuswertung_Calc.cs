/*
 * Builds the rows of two reports for one employee, chosen by eBericht: a monthly summary table
 * (tblJahr) or a per-day table of arrivals, departures and special bookings (tblWM). The base
 * cCalcEvents drives the calculation through Run() and calls the overridden RunXX hooks, which
 * read its per-day totals and balances. The hooks write into a private table, and Run merges it
 * into the caller's shared table at the end. Several fields carry state between hooks: the current
 * day row, the open arrival row, the texts for special bookings, and the list of the day's rows
 * whose balances are filled in when the day closes.
 */
using System;
using System.Collections.Generic;

namespace BELLEZA
{
  public class cAuswertung_Calc : cCalcEvents
  {
    public cAuswertung_Calc(dsStammdaten.tblMitarbeiterRow pM, DateTime pAuswVon, DateTime pAuswBis) : base(pM, pAuswVon, pAuswBis){ }


    /// <summary>
    /// Only the table for the chosen report is created, so every hook checks _Bericht before
    /// touching lvtblJahr or lvtblWM. The lock serializes merges when several calculators share one
    /// target table. An empty result is not merged.
    /// </summary>
    public void Run(eBericht pBericht, dsAuswertung.tblJahrDataTable ptblJahr, dsAuswertung.tblWMDataTable ptblWM)
    {
      _Bericht = pBericht;
      _tblJahr = ptblJahr;
      _tblWM = ptblWM;
      if (_Bericht == eBericht.Jahr) lvtblJahr = new dsAuswertung.tblJahrDataTable();
      else lvtblWM = new dsAuswertung.tblWMDataTable();
      this.Run();
      if (_Bericht == eBericht.Jahr)
      {
        if (lvtblJahr.Rows.Count > 0) lock (_tblJahr) _tblJahr.Merge(lvtblJahr, true);
      }
      else if (lvtblWM.Rows.Count > 0) lock (_tblWM) _tblWM.Merge(lvtblWM, true);
    }

    /// <summary>
    /// Only acts when a year report still has an open month. It steps _Run2_Von back one day so the
    /// month row is labelled with the last day processed rather than the day after it.
    /// </summary>
    protected override void Run2_11()
    {
      if (_Bericht == eBericht.Jahr && _Run2_Abschliessen && !_Run2_Abgeschlossen)
      {
        _Run2_Von = _Run2_Von.Subtract(new TimeSpan(1, 0, 0, 0));
        lvtblJahr.AddtblJahrRow(_VorNachname, _Run2_Von.Year, _Run2_Von.ToString("MMMM"), _M_Normalstd, _M_Ueberstd, _M_Arbeitszeit, _SaldoNorm, _SaldoUeberStd, _M_Krank);
      }
    }

    /// <summary>
    /// For the year report, this adds the day's planned work time to the month total. On the last
    /// day of a month it writes the month row and resets the counters. For example, 31 Jan plus one
    /// day is 1 Feb, so the months differ and the January row is written. Setting
    /// _Run2_Abgeschlossen tells Run2_11 not to write that month a second time.
    /// </summary>
    protected override void Run2_10()
    {
      if (_Bericht == eBericht.Jahr)
      {
        _M_Arbeitszeit = _M_Arbeitszeit + _Arbeitszeit_Tag;
        if (_Run2_Von.Month != _Run2_Von.Date.AddDays(1).Month)
        {
          lvtblJahr.AddtblJahrRow(_VorNachname, _Run2_Von.Year, _Run2_Von.ToString("MMMM"), _M_Normalstd, _M_Ueberstd, _M_Arbeitszeit, _SaldoNorm, _SaldoUeberStd, _M_Krank);
          _M_Normalstd = 0;
          _M_Ueberstd = 0;
          _M_Arbeitszeit = 0;
          _M_Krank = 0;
          _Run2_Abgeschlossen = true;
          return;
        }
      }
      else
      {
        // Day type 7 is treated as a holiday here, as in Run10. Its text is looked up in
        // _Feiertage by date.
        if (_DOW == 7)
        {
          // Feiertag als eigene Zeile schreiben
          var lvTblWMRow1 = lvtblWM.AddtblWMRow(_WM_ID_Idx, _VorNachname, _Run2_Von, 0, 0, _Arbeitszeit_Tag, _Pause_Tag, _SaldoNorm, _SaldoUeberStd, 0, _Feiertage[_Run2_Von.Date], string.Empty, _SaldoUrlaub, _Krank_TotalCount);
          lvTblWMRow1.SetGehenNull();
        }
        // This row carries the day's work time, pause and balances without any arrival or
        // departure time. Both rows of a holiday share one ID, which is advanced only once.
        var lvTblWMRow = lvtblWM.AddtblWMRow(_WM_ID_Idx, _VorNachname, _Run2_Von, 0, 0, _Arbeitszeit_Tag, _Pause_Tag, _SaldoNorm, _SaldoUeberStd, 0, string.Empty, string.Empty, _SaldoUrlaub, _Krank_TotalCount);
        lvTblWMRow.SetKommenNull();
        lvTblWMRow.SetGehenNull();
        _WM_ID_Idx++;
      }
    }

    /// <summary>
    /// Closes a day. For the per-day report, the summary row created in Run10 gets the totals.
    /// _InfoT replaces its departure text when set.
    /// </summary>
    protected override void Run50()
    {
      if (_Bericht != eBericht.Jahr)
      {
        if (_InfoT != string.Empty) _tblWMRow.Gehen = _InfoT;
        _tblWMRow.NormalStd = _NormalStd_Tag;
        _tblWMRow.UeberStd = _UeberStd_Tag;
        _tblWMRow.Arbeitszeit = _Arbeitszeit_Tag;
        _tblWMRow.Pause = _Pause_Tag;
        _tblWMRow.SaldoNorm = _SaldoNorm;
        _tblWMRow.SaldoUeberstd = _SaldoUeberStd;
        _tblWMRow.Krank = _Krank_Tag;
        _tblWMRow.SaldoUrlaub = _SaldoUrlaub;
        _tblWMRow.SaldoKrank = _Krank_TotalCount;
        _WM_ID_Idx++;

        // The arrival, departure and special-booking rows added during the day only get their
        // balances now, once the day's closing balances are known. The list is then emptied for
        // the next day.
        foreach (var lvRow in _tblWMRowsTU)
        {
          lvRow.SaldoNorm = _SaldoNorm;
          lvRow.SaldoUeberstd = _SaldoUeberStd;
          lvRow.SaldoUrlaub = _SaldoUrlaub;
          lvRow.SaldoKrank = _Krank_TotalCount;
        }
        _tblWMRowsTU.Clear();
      }
      else
      {
        // For the year report, this adds the day's values to the month counters. The last day of
        // the month is detected the same way as in Run2_10.
        _M_Normalstd = _M_Normalstd + _NormalStd_Tag;
        _M_Ueberstd = _M_Ueberstd + _UeberStd_Tag;
        _M_Arbeitszeit = _M_Arbeitszeit + _Arbeitszeit_Tag;
        _M_Krank = _M_Krank + _Krank_Tag;

        if (_CurrG[0].BuchungsDatum.Month != _CurrG[0].BuchungsDatum.AddDays(1).Month)
        {
          // letzter Tag des Monats: Monatssatz schreiben
          lvtblJahr.AddtblJahrRow(_VorNachname, _CurrG[0].BuchungsDatum.Year, _CurrG[0].BuchungsDatum.ToString("MMMM"), _M_Normalstd, _M_Ueberstd, _M_Arbeitszeit, _SaldoNorm, _SaldoUeberStd, _M_Krank);
          _M_Normalstd = 0;
          _M_Ueberstd = 0;
          _M_Arbeitszeit = 0;
          _M_Krank = 0;
        }
      }
    }

    /// <summary>
    /// Turns special booking types into a label. Both labels stay set until Run16 clears them, so a
    /// label from an earlier event can still be present here.
    /// </summary>
    protected override void Run40()
    {
      if (_CurrEvent.BuchungsArt == (byte)eBuchungsArt.Krank) _WKGR_Kommend = CodaBib.gf.GetDescription((eBuchungsArt)_CurrEvent.BuchungsArt);
      else if (_CurrEvent.BuchungsArt == (byte)eBuchungsArt.Fortbildung) _WKGR_Kommend = CodaBib.gf.GetDescription((eBuchungsArt)_CurrEvent.BuchungsArt);
      else if (_CurrEvent.BuchungsArt == (byte)eBuchungsArt.Schule) _WKGR_Kommend = CodaBib.gf.GetDescription((eBuchungsArt)_CurrEvent.BuchungsArt);
      else if (_CurrEvent.BuchungsArt == (byte)eBuchungsArt.Urlaub_Ganztag) _WKGR_Kommend = CodaBib.gf.GetDescription((eBuchungsArt)_CurrEvent.BuchungsArt);
      else if (_CurrEvent.BuchungsArt == (byte)eBuchungsArt.Urlaub_Halbtag) _WKGR_Kommend = CodaBib.gf.GetDescription((eBuchungsArt)_CurrEvent.BuchungsArt);
      else if (_CurrEvent.BuchungsArt == (byte)eBuchungsArt.Urlaub_Einbuchen)
      {
        // Milliseconds since midnight of the booking time. If this is zero and BuchungsArtZeit is
        // set, that value is divided by 10 and shown instead: 15 becomes "Urlaub +1.5", with the
        // culture's decimal separator.
        int lvTime = Convert.ToInt32(Math.Truncate(_CurrEvent.BuchungsDatum.TimeOfDay.TotalMilliseconds));
        if (lvTime <= 0 && !_CurrEvent.IsBuchungsArtZeitNull())
        {
          _WKGR_Kommend = "Urlaub +" + ((double)_CurrEvent.BuchungsArtZeit / 10).ToString();
        }
        else _WKGR_Kommend = "Urlaub +" + lvTime;
      }
      else if (_CurrEvent.BuchungsArt == (byte)eBuchungsArt.NormalStd_Manuell) _WKGR_Kommend = CodaBib.gf.GetDescription((eBuchungsArt)_CurrEvent.BuchungsArt);
      else if (_CurrEvent.BuchungsArt == (byte)eBuchungsArt.UeberStd_Manuell) _WKGR_Kommend = CodaBib.gf.GetDescription((eBuchungsArt)_CurrEvent.BuchungsArt);

      // A row is written only when a label or a departure time from Run31 exists. It is registered
      // in _tblWMRowsTU so that Run50 can fill in its balances.
      if (_WKGR_Kommend != null || _WKGR_Gehend != null)
      {
        if (_Bericht != eBericht.Jahr)
        {
          var lvtblWMRow = lvtblWM.NewtblWMRow();
          lvtblWMRow.ID = _WM_ID_Idx;
          lvtblWMRow.VorNachName = _VorNachname;
          lvtblWMRow.Tag = _CurrEvent.BuchungsDatum.Date;
          if (_WKGR_Kommend != null) lvtblWMRow.Kommen = _WKGR_Kommend;
          if (_WKGR_Gehend != null) lvtblWMRow.Gehen = _WKGR_Gehend;
          lvtblWM.AddtblWMRow(lvtblWMRow);
          _tblWMRowsTU.Add(lvtblWMRow);
        }
      }
    }

    protected override void Run31()
    {
      _WKGR_Gehend = _CurrEvent.BuchungsDatum.ToString("HH:mm");
    }

    /// <summary>
    /// Completes the arrival row opened by Run20 with the departure time and closes it. This relies
    /// on Run20 having set _tblWMRow2 first.
    /// </summary>
    protected override void Run30()
    {
      if (_Bericht != eBericht.Jahr)
      {
        _tblWMRow2.Gehen = _CurrEvent.BuchungsDatum.ToString("HH:mm");
        _tblWMRow2 = null;
      }
    }

    /// <summary>
    /// Opens a row with the arrival time. Its departure is written later by Run30.
    /// </summary>
    protected override void Run20()
    {
      if (_Bericht != eBericht.Jahr)
      {
        _tblWMRow2 = lvtblWM.NewtblWMRow();
        _tblWMRow2.ID = _WM_ID_Idx;
        _tblWMRow2.VorNachName = _VorNachname;
        _tblWMRow2.Tag = _CurrEvent.BuchungsDatum.Date;
        _tblWMRow2.Kommen = _CurrEvent.BuchungsDatum.ToString("HH:mm");
        lvtblWM.AddtblWMRow(_tblWMRow2);
        _tblWMRowsTU.Add(_tblWMRow2);
      }
    }

    protected override void Run16()
    {
      _WKGR_Kommend = null;
      _WKGR_Gehend = null;
    }

    protected override void Run15()
    {
      _tblWMRow2 = null;
    }

    /// <summary>
    /// Starts a new day. It empties the list of the day's rows and creates the summary row that
    /// Run50 fills in. That summary row is not put in the list, because Run50 sets its fields
    /// directly.
    /// </summary>
    protected override void Run10()
    {
      if (_Bericht != eBericht.Jahr)
      {
        _tblWMRowsTU.Clear();
        // Buchungst Datensatz dsProtWM anlegen
        _tblWMRow = lvtblWM.NewtblWMRow();
        _tblWMRow.ID = _WM_ID_Idx;
        _tblWMRow.VorNachName = _VorNachname;
        _tblWMRow.Tag = _CurrG[0].BuchungsDatum.Date;
        lvtblWM.AddtblWMRow(_tblWMRow);

        // Wenns Feiertag ist, ist es blöd wenn man am selben Tag kommt und man hat eine Zeile mehr als dsProtBetr
        // dh. wenn Feiertag, dann gleich zwei Zeilen: zuerst Kommen und Gehen Feiertag, dann wie die anderen Kommen, ...
        // Buchungst Datensatz dsProtWM anlegen mit Feiertag anlegen wenn Tag 7
        if (_DOW == 7)
        {
          var lvRow = lvtblWM.NewtblWMRow();
          lvRow.ID = _WM_ID_Idx;
          lvRow.VorNachName = _VorNachname;
          lvRow.Tag = _CurrG[0].BuchungsDatum.Date;
          lvRow.Kommen = _Feiertage[_CurrG[0].BuchungsDatum.Date];
          lvtblWM.AddtblWMRow(lvRow);
          _tblWMRowsTU.Add(lvRow);
        }
      }
    }


    /// <summary>
    /// The shared output tables passed in by the caller. They are only written in Run, through
    /// Merge.
    /// </summary>
    private dsAuswertung.tblJahrDataTable _tblJahr = null;
    private dsAuswertung.tblWMDataTable _tblWM = null;

    private dsAuswertung.tblJahrDataTable lvtblJahr = null;
    private dsAuswertung.tblWMDataTable lvtblWM = null;
    /// <summary>
    /// The current day's summary row, which is created in Run10 and completed in Run50.
    /// </summary>
    private dsAuswertung.tblWMRow _tblWMRow = null;
    /// <summary>
    /// The arrival row that is waiting for its departure time, or null if there is none.
    /// </summary>
    private dsAuswertung.tblWMRow _tblWMRow2 = null;
    private List<dsAuswertung.tblWMRow> _tblWMRowsTU = new List<dsAuswertung.tblWMRow>();

    private string _WKGR_Kommend = null;
    private string _WKGR_Gehend = null;

    /// <summary>
    /// The row ID shared by all rows of one day. It is advanced once per day in Run50 and Run2_10.
    /// </summary>
    private int _WM_ID_Idx = 0;

    // Daten für Jahres- und Monatsbericht
    private int _M_Normalstd = 0;
    /// <summary>
    /// Month totals for the year report. They are added up per day and reset after each month row
    /// is written.
    /// </summary>
    private int _M_Ueberstd = 0;
    private int _M_Arbeitszeit = 0;
    private int _M_Krank = 0;
    private eBericht _Bericht;
  }
}
