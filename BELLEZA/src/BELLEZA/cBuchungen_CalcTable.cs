/*
 * Fills a dsBuchungen dataset with one tblBuchungen1 row per day and, under it, one tblBuchungen2
 * row per booking event. The hooks are called by the cCalcEvents base class. Run10 opens the day
 * row, Run40 adds the day's event rows to it, and Run50 writes the day totals. Run2_10 adds a day
 * row that has no event rows.
 */
using System;

namespace BELLEZA
{
  public class cBuchungen_CalcTable : cCalcEvents
  {
    public dsBuchungen _dsBuchungen = new dsBuchungen();


    public cBuchungen_CalcTable(dsStammdaten.tblMitarbeiterRow pM, DateTime pAuswVon, DateTime pAuswBis) : base(pM, pAuswVon, pAuswBis){ }

    protected override void Run10()
    {
      // The day row starts with zero totals. Run50 overwrites them once the base class has
      // computed the day.
      _Buchungen1Row = _dsBuchungen.tblBuchungen1.AddtblBuchungen1Row(_ID_Idx, _CurrG[0].BuchungsDatum, _DOW, string.Empty, 0, 0, 0, 0, 0, 0, 0);
    }

    protected override void Run16()
    {
      _Zeit = null;
    }

    /// <summary>
    /// _Zeit holds a readable text for special booking types. For other types it stays null, as
    /// reset in Run16, and the event row shows the weekday and time instead. For Urlaub_Einbuchen,
    /// a midnight booking time with BuchungsArtZeit 20 gives "+2 Tage".
    /// </summary>
    protected override void Run40()
    {
      var lvZeit = _CurrEvent.IsBuchungsArtZeitNull() ? 0 : _CurrEvent.BuchungsArtZeit;
      if (_CurrEvent.BuchungsArt == (byte)eBuchungsArt.Krank) _Zeit = _CurrEvent.BuchungsDatum.ToString("ddd");
      else if (_CurrEvent.BuchungsArt == (byte)eBuchungsArt.Urlaub_Ganztag) _Zeit = _CurrEvent.BuchungsDatum.ToString("ddd") + " Ganztags";
      else if (_CurrEvent.BuchungsArt == (byte)eBuchungsArt.Urlaub_Halbtag) _Zeit = _CurrEvent.BuchungsDatum.ToString("ddd") + " Halbtags";
      else if (_CurrEvent.BuchungsArt == (byte)eBuchungsArt.Urlaub_Einbuchen)
      {
        int lvTime = Convert.ToInt32(Math.Truncate(_CurrEvent.BuchungsDatum.TimeOfDay.TotalMilliseconds));
        if (lvTime <= 0 && !_CurrEvent.IsBuchungsArtZeitNull())
        {
          _Zeit = "+" + ((double)_CurrEvent.BuchungsArtZeit / 10).ToString() + " Tage";
        }
        else _Zeit = "+" + lvTime + " Tage";
      }
      else if (_CurrEvent.BuchungsArt == (byte)eBuchungsArt.NormalStd_Manuell) _Zeit = GiveZeitNU(_CurrEvent);
      else if (_CurrEvent.BuchungsArt == (byte)eBuchungsArt.UeberStd_Manuell) _Zeit = GiveZeitNU(_CurrEvent);


      if (_Zeit == null) _dsBuchungen.tblBuchungen2.AddtblBuchungen2Row(_Buchungen1Row, _CurrEvent.ID, _CurrEvent.BuchungsArt, _InfoB, _CurrEvent.BuchungsDatum.ToString("ddd HH:mm"), _CurrEvent.LeserID, _CurrEvent.ZFID, lvZeit);
      else _dsBuchungen.tblBuchungen2.AddtblBuchungen2Row(_Buchungen1Row, _CurrEvent.ID, _CurrEvent.BuchungsArt, _InfoB, _Zeit, _CurrEvent.LeserID, _CurrEvent.ZFID, lvZeit);
    }

    /// <summary>
    /// Closing the day advances _ID_Idx, so each day row gets its own ID.
    /// </summary>
    protected override void Run50()
    {
      _Buchungen1Row.Info = _InfoT;
      _Buchungen1Row.NormalStd = _NormalStd_Tag;
      _Buchungen1Row.UeberStd = _UeberStd_Tag;
      _Buchungen1Row.Arbeitszeit = _Arbeitszeit_Tag;
      _Buchungen1Row.Pause = _Pause_Tag;
      _Buchungen1Row.SaldoNorm = _SaldoNorm;
      _Buchungen1Row.SaldoUeberstd = _SaldoUeberStd;
      _Buchungen1Row.Krank = _Krank_Tag;
      _ID_Idx++;
    }

    protected override void Run2_10()
    {
      _dsBuchungen.tblBuchungen1.AddtblBuchungen1Row(_ID_Idx,
                         _Run2_Von, _DOW, string.Empty, 0, 0, _Arbeitszeit_Tag, _Pause_Tag, _SaldoNorm, _SaldoUeberStd, 0);
      _ID_Idx++;
    }

    /// <summary>
    /// Without BuchungsArtZeit, this shows the booking's time of day. Otherwise it shows the stored
    /// minutes, formatted by gf.MinToHHmm, followed by " h".
    /// </summary>
    private string GiveZeitNU(dsProt.tblEventsRow pE)
    {
      if (pE.IsBuchungsArtZeitNull()) return _CurrEvent.BuchungsDatum.ToString("ddd H:mm") + " h";
      else return _CurrEvent.BuchungsDatum.ToString("ddd ") + gf.MinToHHmm(pE.BuchungsArtZeit) + " h";
    }

    private int _ID_Idx = 0;
    private dsBuchungen.tblBuchungen1Row _Buchungen1Row = null;
    private string _Zeit = null;
  }
}
