using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace BELLEZA
{
  /// <summary>
  /// Fills a 12×31 day grid for the year of pAuswVon. cJU_Tag.Background uses it to colour each
  /// day.
  /// </summary>
  public class cBuchungen_CalcJahr : cCalcEvents
  {
    public cBuchungen_CalcJahr(dsStammdaten.tblMitarbeiterRow pM, DateTime pAuswVon, DateTime pAuswBis) : base(pM, pAuswVon, pAuswBis)
    {
      cJU_Tag lvDay;
      List<cJU_Tag> lvMonth;
      // fürs ganze Jahr Tage erstellen
      // die List<List<cJU_Tag>> _JUL beinhaltet die Monate und die Tage
      for (int lvMonCnt = 1; lvMonCnt <= 12; lvMonCnt++)
      {
        lvMonth = new List<cJU_Tag>();

        int year = pAuswVon.Year;
        int lvDaysCount = System.DateTime.DaysInMonth(year, lvMonCnt);
        // Every month always gets 31 entries, so any date maps to [Month - 1][Day - 1]. Days past
        // the month's end keep ValidDay false and a default ThisDay.
        for (int lvDayCnt = 1; lvDayCnt <= 31; lvDayCnt++)
        {
          // Tage abfangen wenn Monat keine 29-31 Tage hat
          lvDay = new cJU_Tag();
          //only days that exist in the month
          lvDay.ValidDay = lvDaysCount >= lvDayCnt;
          if (lvDay.ValidDay) lvDay.ThisDay = new DateTime(year, lvMonCnt, lvDayCnt);

          lvMonth.Add(lvDay);
        }
        _JUL.Add(lvMonth);
      }
    }

    protected override void Run10()
    {
      DateTime lvD = _CurrG[0].BuchungsDatum.Date;
      try
      {
        // The slot is chosen by month and day only. The year is not compared.
        _JUCalc_Tag = _JUL[lvD.Month - 1][lvD.Day - 1];
        _JUCalc_Tag.DOW = _DOW;
      }
      catch
      {
        // für troubleshooting
        _JUCalc_Tag = null;
      }
    }

    protected override void Run50()
    {
      if (_JUCalc_Tag != null)
      {
        _JUCalc_Tag.NotSet = false;
        _JUCalc_Tag.Txt = _InfoT;
        // Credits for sickness, vacation or training count into _NormalStd_Tag, so such days also
        // count as worked here.
        _JUCalc_Tag.HatGearbeitet = (_NormalStd_Tag > 0);
        _JUCalc_Tag.ArbeitszeitErfuellt = (_NormalStd_Tag >= _Arbeitszeit_Tag);
      }
    }

    protected override void Run2_10()
    {
      DateTime lvD = _Run2_Von;
      try
      {
        _JUCalc_Tag = _JUL[lvD.Month - 1][lvD.Day - 1];
        // Marked even without bookings, so the day is no longer drawn black.
        _JUCalc_Tag.NotSet = false;
        _JUCalc_Tag.DOW = _DOW;
      }
      catch {
        // für troubleshooting
        _JUCalc_Tag = null;
      }
    }

    private cJU_Tag _JUCalc_Tag = null;
    public List<List<cJU_Tag>> _JUL = new List<List<cJU_Tag>>();
  }

  public class cJU_Tag
  {
    public bool ValidDay = true;
    /// <summary>
    /// Checks run in priority order: invalid, unset, holiday ("F" from _InfoT), other codes,
    /// worked, weekend, plain. DOW above 4 covers Saturday 5, Sunday 6 and holidays 7.
    /// </summary>
    public System.Windows.Media.Brush Background
    {
      get
      {
        // erste Überprüfung, denn dann spielt der nächste keine Rolle
        if (!this.ValidDay) return Brushes.DarkGray;
        // übernimmt die Background beim Neuladen Maske bzw. Datumswechsel
        if (this.NotSet) return Brushes.Black;
        // die Reihenfolge ist wichtig wegen der Überschneidung
        // F hat Vorrang zu Sonderzeiten
        if (_txt.Contains("F")) return Brushes.Yellow;
        // hat Sonderzeiten
        if (_txt != string.Empty) return Brushes.LightBlue;
        // hat gearbeitet und normale Zeit erfüllt
        if (HatGearbeitet)
        {
          if (ArbeitszeitErfuellt) return Brushes.LimeGreen;
          else return Brushes.Green;
        }
        // Wochenende, aber nicht gearbeitet
        if (DOW > 4) return Brushes.BlanchedAlmond;
        // nicht gearbeitet und nicht Wochende und auch kein Feiertag
        return Brushes.White;
      }
    }
    private string _txt = string.Empty;
    private DateTime _ThisDay;
    public byte DOW;
    public bool NotSet = true;

    public bool HatGearbeitet;
    public bool ArbeitszeitErfuellt;

    public DateTime ThisDay
    {
      get { return _ThisDay; }
      set { _ThisDay = value; }
    }

    public string Txt
    {
      get
      {
        // Filler days past a month's end never show text.
        if (!this.ValidDay) return string.Empty;
        else return _txt;
      }
      set { _txt = value; }
    }
  }
}
