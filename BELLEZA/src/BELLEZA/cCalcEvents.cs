/*
 * Computes a running time account for one employee from the protocol events: normal-hours balance
 * in minutes, overtime, vacation days and a sick-day count. Run loads the employee's sorted
 * events, fills a holiday table for every year involved, then walks day by day and groups each
 * day's bookings, letting a shift run past midnight. For each day it takes the target time from
 * the time schema, pairs rounded arrivals and departures, deducts schema breaks, splits off
 * overtime and updates the balances. The protected virtual hooks are called only for days inside
 * the evaluation range and can read the protected per-day fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BELLEZA
{
  public class cCalcEvents
  {
    /// <summary>
    /// Minutes of normal time worked minus target time, summed over days; can be reset at each
    /// month end.
    /// </summary>
    public int _SaldoNorm = 0;
    public int _SaldoUeberStd = 0;
    /// <summary>
    /// Vacation balance in days: bookings add, a full day subtracts 1 and a half day subtracts 0.5.
    /// </summary>
    public double _SaldoUrlaub = 0;
    public int _Krank_TotalCount = 0;


    /// <summary>
    /// Only stores the employee and the range cut to whole dates; all calculation happens in Run.
    /// </summary>
    public cCalcEvents(dsStammdaten.tblMitarbeiterRow pM, DateTime pAuswVon, DateTime pAuswBis)
    {
      _M = pM;
      _AuswVon = pAuswVon.Date;
      _AuswBis = pAuswBis.Date;
      _VorNachname = pM.Vorname + " " + pM.Name;
    }

    public void Run()
    {
      // nur Zeilen aufzählen: pgAuswertung rechnet mehrere Mitarbeiter parallel
      var lvOpt = gv.Stammdaten.tblOptions[0];
      // The option value indexes _RundungMin, so for example an option value of 3 means rounding
      // to 15 minutes.
      int lvRundK = _RundungMin[lvOpt.RundungArtAZKommend];
      int lvRundG = _RundungMin[lvOpt.RundungArtAZGehend];
      // Comparing with strict less-than against the next midnight includes bookings at any time on
      // _AuswBis.
      DateTime lvEnde = _AuswBis.AddDays(1);
      List<dsProt.tblEventsRow> lvEvents = gv.Prot.tblEvents.Where(x => x.MitID == _M.ID && x.BuchungsDatum < lvEnde).OrderBy(x => x.BuchungsDatum).ToList();

      // ab der ersten Buchung rechnen, damit die Saldi alles davor enthalten
      DateTime lvStart = _AuswVon;
      if (lvEvents.Count > 0 && lvEvents[0].BuchungsDatum.Date < lvStart) lvStart = lvEvents[0].BuchungsDatum.Date;

      // Holidays are entered for every year from lvStart through _AuswBis before the day loop
      // reads them. A later entry for the same date overwrites the name.
      for (int lvJahr = lvStart.Year; lvJahr <= _AuswBis.Year; lvJahr++)
      {
        DateTime lvOstern = Ostersonntag(lvJahr);
        foreach (var lvF in gv.Stammdaten.tblFeiertage)
        {
          if (!lvF.Activ) continue;
          // Movable holidays are Easter Sunday plus the stored offset, so an offset of 1 gives
          // Easter Monday; fixed ones reuse month and day of FixDatum in each year.
          if (lvF.Berechnet) _Feiertage[lvOstern.AddDays(lvF.TageNachOstern)] = lvF.Name;
          else _Feiertage[new DateTime(lvJahr, lvF.FixDatum.Month, lvF.FixDatum.Day)] = lvF.Name;
        }
      }

      int lvZFID = 0;
      // This is the start schema, 0 when no schema has that name. Later it is replaced by the ZFID
      // of each day's first non-leaving booking and carries over to following days without
      // bookings.
      if (!_M.IsZeitschemaNull()) lvZFID = gv.Stammdaten.tblZeitschemas.Where(x => x.Bezeichnung == _M.Zeitschema).Select(x => x.ID).FirstOrDefault();

      int lvIdx = 0;
      for (DateTime lvTag = lvStart; lvTag <= _AuswBis; lvTag = lvTag.AddDays(1))
      {
        // Days before _AuswVon still change the balances but raise no hooks.
        bool lvHooks = lvTag >= _AuswVon;
        _Run2_Abgeschlossen = false;
        // 0 = Monday through 6 = Sunday, and 7 for a holiday regardless of weekday.
        _DOW = (byte)(_Feiertage.ContainsKey(lvTag) ? 7 : ((int)lvTag.DayOfWeek + 6) % 7);

        // Buchungen des Tages; eine neue Schicht (Kommen mit BuchungsArtZeit > 0) nimmt alles bis zu ihrem Gehen mit
        var lvG = new List<dsProt.tblEventsRow>();
        bool lvSchicht = false;
        // Events are consumed in sorted order. An ordinary Kommen ends shift mode, so only a
        // Kommen with BuchungsArtZeit > 0 pulls in later-dated events, for example a 22:00 arrival
        // and a 06:00 leaving the next morning both count for the arrival day.
        while (lvIdx < lvEvents.Count && (lvSchicht || lvEvents[lvIdx].BuchungsDatum.Date == lvTag))
        {
          var lvE = lvEvents[lvIdx++];
          lvG.Add(lvE);
          if (IstKommen(lvE)) lvSchicht = !lvE.IsBuchungsArtZeitNull() && lvE.BuchungsArtZeit > 0;
          else if (IstGehen(lvE)) lvSchicht = false;
        }

        var lvErste = lvG.FirstOrDefault(x => !IstGehen(x));
        if (lvErste != null) lvZFID = lvErste.ZFID;
        var lvZS = gv.Stammdaten.tblZeitschemas.FirstOrDefault(x => x.ID == lvZFID);
        // The schema row's columns from index 3 onward hold one day-type ID per weekday, and _DOW
        // 7 selects the holiday column.
        var lvZT = lvZS == null ? null : gv.Stammdaten.tblZS_Tag.FirstOrDefault(x => x.TagID == (int)lvZS[3 + _DOW]);
        // Times of day are turned into minutes, for example 08:00 gives 480.
        _Arbeitszeit_Tag = lvZT == null ? 0 : (int)lvZT.Arbeitszeit.TimeOfDay.TotalMinutes;
        int lvMaxAZ = lvZT == null ? 0 : (int)lvZT.MaxAZ.TimeOfDay.TotalMinutes;
        int lvSchemaPause = lvZT == null ? 0 : lvZT.Pause;

        if (lvG.Count > 0)
        {
          _CurrG = lvG;
          _InfoT = _DOW == 7 ? "F" : string.Empty;
          _NormalStd_Tag = 0;
          _UeberStd_Tag = 0;
          _Krank_Tag = 0;
          if (lvHooks) Run10();
          if (lvHooks) Run15();

          long lvKommen = -1;
          long lvGehen = -1;
          int lvArbeit = 0;
          int lvPause = 0;
          int lvKG = 0;
          foreach (var lvE in lvG)
          {
            _CurrEvent = lvE;
            _InfoB = CodaBib.gf.GetDescription((eBuchungsArt)lvE.BuchungsArt);
            if (lvHooks) Run16();
            // Absolute minutes, so differences stay correct across midnight within a shift.
            long lvMin = lvE.BuchungsDatum.Ticks / TimeSpan.TicksPerMinute;
            int lvZeit = lvE.IsBuchungsArtZeitNull() ? 0 : lvE.BuchungsArtZeit;
            if (IstKommen(lvE))
            {
              lvKG++;
              // Arrival is rounded up, for example 07:53 with 15-minute rounding gives (473 + 14)
              // / 15 * 15 = 480, which is 08:00.
              lvKommen = (lvMin + lvRundK - 1) / lvRundK * lvRundK;
              // A gap between the previous leaving and this arrival counts as stamped break only
              // when MaxPause is zero or less, or when the gap is at most MaxPause.
              if (lvGehen >= 0 && (lvOpt.MaxPause <= 0 || lvKommen - lvGehen <= lvOpt.MaxPause)) lvPause += (int)(lvKommen - lvGehen);
              if (lvHooks) Run20();
            }
            else if (IstGehen(lvE))
            {
              lvKG++;
              // A leaving booking with no open arrival adds no time and only raises Run31.
              if (lvKommen < 0)
              {
                if (lvHooks) Run31();
              }
              else
              {
                if (lvHooks) Run30();
                // Leaving is rounded down, for example 16:07 with 15-minute rounding gives 16:00.
                // A negative span is counted as 0.
                lvGehen = lvMin / lvRundG * lvRundG;
                lvArbeit += (int)Math.Max(0, lvGehen - lvKommen);
                // Closing the pair makes a second leaving booking count as unmatched.
                lvKommen = -1;
              }
            }
            else if (lvE.BuchungsArt == (byte)eBuchungsArt.Krank)
            {
              _Krank_Tag = 1;
              _NormalStd_Tag += _Arbeitszeit_Tag;
              AddInfoT("K");
            }
            else if (lvE.BuchungsArt >= (byte)eBuchungsArt.Fortbildung && lvE.BuchungsArt <= (byte)eBuchungsArt.Sonstiges)
            {
              _NormalStd_Tag += _Arbeitszeit_Tag;
              // The offset from Fortbildung picks the code letter: 0 gives B, 1 gives S, 2 gives
              // O.
              AddInfoT("BSO".Substring(lvE.BuchungsArt - (byte)eBuchungsArt.Fortbildung, 1));
            }
            else if (lvE.BuchungsArt == (byte)eBuchungsArt.Urlaub_Einbuchen)
            {
              // The booking's time of day in whole milliseconds is added to the balance. At
              // exactly midnight, BuchungsArtZeit divided by ten is added instead, for example 25
              // adds 2.5.
              int lvTime = Convert.ToInt32(Math.Truncate(lvE.BuchungsDatum.TimeOfDay.TotalMilliseconds));
              if (lvTime <= 0 && !lvE.IsBuchungsArtZeitNull()) _SaldoUrlaub += (double)lvE.BuchungsArtZeit / 10;
              else _SaldoUrlaub += lvTime;
            }
            else if (lvE.BuchungsArt == (byte)eBuchungsArt.Urlaub_Ganztag)
            {
              _NormalStd_Tag += _Arbeitszeit_Tag;
              _SaldoUrlaub -= 1;
              AddInfoT("U");
            }
            else if (lvE.BuchungsArt == (byte)eBuchungsArt.Urlaub_Halbtag)
            {
              // Integer division, so a target of 481 minutes credits 240.
              _NormalStd_Tag += _Arbeitszeit_Tag / 2;
              _SaldoUrlaub -= 0.5;
              AddInfoT("H");
            }
            else if (lvE.BuchungsArt == (byte)eBuchungsArt.NormalStd_Manuell) _NormalStd_Tag += lvZeit;
            else if (lvE.BuchungsArt == (byte)eBuchungsArt.UeberStd_Manuell) _UeberStd_Tag += lvZeit;
            if (lvHooks) Run40();
          }

          // Pause laut Zeitschema abziehen, soweit nicht schon gestempelt
          int lvAbzug = Math.Max(0, lvSchemaPause - lvPause);
          // No deduction on days without stamped work, or with exactly two arrival and leaving
          // bookings when NoPauseIf2Bookings is set.
          if (lvArbeit == 0 || (lvOpt.NoPauseIf2Bookings && lvKG == 2)) lvAbzug = 0;
          lvArbeit -= lvAbzug;
          _Pause_Tag = lvPause + lvAbzug;
          // Overtime is split off only when the schema has MaxAZIsUS set. For example, 600 worked
          // against a maximum of 540 gives 60 overtime and 540 normal.
          int lvUeber = (lvZS != null && lvZS.MaxAZIsUS && lvArbeit > lvMaxAZ) ? lvArbeit - lvMaxAZ : 0;
          _NormalStd_Tag += lvArbeit - lvUeber;
          _UeberStd_Tag += lvUeber;

          // Example: 540 normal minutes against a 480 target adds 60 to the balance.
          _SaldoNorm += _NormalStd_Tag - _Arbeitszeit_Tag;
          _SaldoUeberStd += _UeberStd_Tag;
          _Krank_TotalCount += _Krank_Tag;
          if (lvHooks) Run50();
        }
        else
        {
          // A day without bookings costs its full target time, and _Run2_Von tells the hook which
          // day it is.
          _Run2_Von = lvTag;
          _NormalStd_Tag = 0;
          _UeberStd_Tag = 0;
          _Pause_Tag = 0;
          _Krank_Tag = 0;
          _SaldoNorm -= _Arbeitszeit_Tag;
          if (lvHooks) Run2_10();
        }

        // Checking whether the next day is the 1st detects the last day of the month, and
        // day-of-year 1 detects the year end.
        if (lvTag.AddDays(1).Day == 1 && lvOpt.MonatsEndeSaldoNormalStdNull) _SaldoNorm = 0;
        if (lvTag.AddDays(1).DayOfYear == 1 && lvOpt.JahresEndeKrankSaldo0) _Krank_TotalCount = 0;
      }

      // After the loop, _Run2_Von is the day after the range. _Run2_Abschliessen is true unless
      // the range ended on the last day of a month, and then the final hook runs once.
      _Run2_Von = _AuswBis.AddDays(1);
      _Run2_Abschliessen = _Run2_Von.Day != 1;
      Run2_11();
    }

    /// <summary>
    /// Per day with bookings, the order is Run10 and Run15, then for each event Run16, then Run20
    /// after an arrival or Run30/Run31 for a leaving, then Run40; Run50 runs after the totals.
    /// Empty days raise Run2_10, and Run2_11 runs once at the end.
    /// </summary>
    protected virtual void Run10() { }
    protected virtual void Run15() { }
    protected virtual void Run16() { }
    protected virtual void Run20() { }
    protected virtual void Run30() { }
    protected virtual void Run31() { }
    protected virtual void Run40() { }
    protected virtual void Run50() { }
    protected virtual void Run2_10() { }
    protected virtual void Run2_11() { }

    private static bool IstKommen(dsProt.tblEventsRow pE)
    {
      return pE.BuchungsArt == (byte)eBuchungsArt.Kommend || pE.BuchungsArt == (byte)eBuchungsArt.Kommend_Manuell;
    }

    private static bool IstGehen(dsProt.tblEventsRow pE)
    {
      return pE.BuchungsArt == (byte)eBuchungsArt.Gehend || pE.BuchungsArt == (byte)eBuchungsArt.Gehend_Manuell;
    }

    private void AddInfoT(string pCode)
    {
      // Codes are joined with spaces, for example a holiday with vacation gives "F U".
      _InfoT = _InfoT == string.Empty ? pCode : _InfoT + " " + pCode;
    }

    // Gauß'sche Osterformel (gregorianisch)
    private static DateTime Ostersonntag(int pJahr)
    {
      // Example for 2024: A=10, B=20, C=24, H=4, L=5, M=0, so N=123, which gives month 123/31=3
      // and day 123%31+1=31, that is 31 March.
      int lvA = pJahr % 19;
      int lvB = pJahr / 100;
      int lvC = pJahr % 100;
      int lvD = lvB / 4;
      int lvE = lvB % 4;
      int lvF = (lvB + 8) / 25;
      int lvG = (lvB - lvF + 1) / 3;
      int lvH = (19 * lvA + lvB - lvD - lvG + 15) % 30;
      int lvI = lvC / 4;
      int lvK = lvC % 4;
      int lvL = (32 + 2 * lvE + 2 * lvI - lvH - lvK) % 7;
      int lvM = (lvA + 11 * lvH + 22 * lvL) / 451;
      int lvN = lvH + lvL - 7 * lvM + 114;
      return new DateTime(pJahr, lvN / 31, lvN % 31 + 1);
    }

    /// <summary>
    /// Bookings of the current day, set before the day's hooks run.
    /// </summary>
    protected List<dsProt.tblEventsRow> _CurrG = null;
    protected dsProt.tblEventsRow _CurrEvent = null;
    protected byte _DOW;
    protected string _InfoT = string.Empty;
    protected string _InfoB = string.Empty;
    protected string _VorNachname;
    /// <summary>
    /// Per-day values in minutes, recomputed for each day and read by the hooks.
    /// </summary>
    protected int _NormalStd_Tag = 0;
    protected int _UeberStd_Tag = 0;
    protected int _Arbeitszeit_Tag = 0;
    protected int _Pause_Tag = 0;
    protected int _Krank_Tag = 0;
    protected DateTime _Run2_Von;
    protected bool _Run2_Abschliessen = false;
    protected bool _Run2_Abgeschlossen = false;
    /// <summary>
    /// Keyed by date only; filled for all years before the day loop.
    /// </summary>
    protected Dictionary<DateTime, string> _Feiertage = new Dictionary<DateTime, string>();

    private dsStammdaten.tblMitarbeiterRow _M;
    private DateTime _AuswVon;
    private DateTime _AuswBis;
    // eRundungsArt: keine, 5, 10, 15, 30, 60 Minuten
    private static readonly int[] _RundungMin = { 1, 5, 10, 15, 30, 60 };
  }
}
