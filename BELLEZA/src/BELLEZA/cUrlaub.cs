/*
 * Data for a vacation calendar. cJU_UrlaubTagMD describes one employee's vacation entry on a date,
 * and cJU_UrlaubTag is one calendar cell whose background colour depends on how many employees are
 * away.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Controls;

namespace BELLEZA
{
  public class cJU_UrlaubTagMD
  {
    private DateTime _Datum;
    public DateTime Datum { 
      get { return _Datum; }
      set { _Datum = value; }
    }

    private string _Vorname;
    public string Vorname
    {
      get { return _Vorname; }
      set { _Vorname = value; }
    }

    private string _Name;
    public string Name
    {
      get { return _Name; }
      set { _Name = value; }
    }

    private string _Abteilung;
    public string Abteilung
    {
      get { return _Abteilung; }
      set { _Abteilung = value; }
    }

    private string _UrlaubsArt;
    public string UrlaubsArt
    {
      get { return _UrlaubsArt; }
      set { _UrlaubsArt = value; }
    }

  }

  public class cJU_UrlaubTag
  {
    public bool ValidDay = true;
    public List<cJU_UrlaubTagMD> Mitarbeiter = null;
    public byte DOW;

    /// <summary>
    /// The checks run in order. Days that do not exist are dark grey, two or more absent employees
    /// give blue, and one gives light blue. An empty or null list falls through to the day-type
    /// check: DOW above 4 is shown as BlanchedAlmond, anything else as white.
    /// </summary>
    public System.Windows.Media.Brush Background
    {
      get
      {
        // erste Überprüfung, denn dann spielt der nächste keine Rolle
        if (!this.ValidDay) return Brushes.DarkGray;

        // Urlaub Anzahl Mitarbeiter
        if(Mitarbeiter != null)
        {
          if (Mitarbeiter.Count > 1) return Brushes.Blue;
          else if (Mitarbeiter.Count == 1) return Brushes.LightBlue;
        }
        // Wochenende, aber nicht gearbeitet
        if (DOW > 4) return Brushes.BlanchedAlmond;
        // nicht gearbeitet und nicht Wochende und auch kein Feiertag
        return Brushes.White;
      }
    }
  }
}
