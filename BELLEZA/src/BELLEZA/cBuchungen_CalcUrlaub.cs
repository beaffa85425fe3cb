/*
 * Builds a 12 by 31 grid of vacation days for the year of pVon and lists, on each day, the staff
 * members who have a full-day or half-day vacation booking on it. Run first creates one list per
 * month with 31 entries, marking days beyond the month's length invalid and giving valid days a
 * Monday-based weekday. It then checks every employee who is not hidden against every protocol
 * event. Only vacation bookings inside pVon..pBis and within that same year are kept.
 */
using System;
using System.Collections.Generic;

namespace BELLEZA
{
  public class cBuchungen_CalcUrlaub
  {
    public List<List<cJU_UrlaubTag>> _UrlaubList = new List<List<cJU_UrlaubTag>>();

    public void Run(DateTime pVon, DateTime pBis)
    {
      // 12 Monate zu je 31 Tagen, wie cBuchungen_CalcJahr._JUL
      int lvJahr = pVon.Year;
      for (int lvMonCnt = 1; lvMonCnt <= 12; lvMonCnt++)
      {
        var lvMonth = new List<cJU_UrlaubTag>();
        int lvDaysCount = DateTime.DaysInMonth(lvJahr, lvMonCnt);
        for (int lvDayCnt = 1; lvDayCnt <= 31; lvDayCnt++)
        {
          var lvDay = new cJU_UrlaubTag();
          lvDay.ValidDay = lvDaysCount >= lvDayCnt;
          // DayOfWeek counts from Sunday = 0, so adding 6 modulo 7 makes Monday 0 and Sunday 6.
          // For example, Sunday gives (0 + 6) % 7 = 6.
          if (lvDay.ValidDay) lvDay.DOW = (byte)(((int)new DateTime(lvJahr, lvMonCnt, lvDayCnt).DayOfWeek + 6) % 7);
          lvMonth.Add(lvDay);
        }
        _UrlaubList.Add(lvMonth);
      }

      foreach (var lvM in gv.Stammdaten.tblMitarbeiter)
      {
        if (!lvM.IsAusblendenNull() && lvM.Ausblenden) continue;
        foreach (var lvE in gv.Prot.tblEvents)
        {
          if (lvE.MitID != lvM.ID || (lvE.BuchungsArt != (byte)eBuchungsArt.Urlaub_Ganztag && lvE.BuchungsArt != (byte)eBuchungsArt.Urlaub_Halbtag)) continue;
          // The grid only covers lvJahr, so a range that spans a year change drops bookings from
          // the other year rather than indexing the wrong month.
          if (lvE.BuchungsDatum.Date < pVon.Date || lvE.BuchungsDatum.Date > pBis.Date || lvE.BuchungsDatum.Year != lvJahr) continue;
          var lvTag = _UrlaubList[lvE.BuchungsDatum.Month - 1][lvE.BuchungsDatum.Day - 1];
          // The list is created only when a first booking lands on the day, so days without
          // vacation keep Mitarbeiter null.
          if (lvTag.Mitarbeiter == null) lvTag.Mitarbeiter = new List<cJU_UrlaubTagMD>();
          lvTag.Mitarbeiter.Add(new cJU_UrlaubTagMD()
          {
            Datum = lvE.BuchungsDatum.Date,
            Vorname = lvM.Vorname,
            Name = lvM.Name,
            Abteilung = lvM["Abteilung"] as string,
            UrlaubsArt = CodaBib.gf.GetDescription((eBuchungsArt)lvE.BuchungsArt)
          });
        }
      }
    }
  }
}
