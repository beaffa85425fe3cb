namespace BELLEZA
{
  public static class cENUM
  {
    // Buchungsarten nach ihren Nummern in tblEvents
    public enum BuchungsArt
    {
      Normalstd = 10,
      Ende = 11,
      Ueberstunden = 20,
      Unterbrechung = 21
    }

    public enum BuchungsArtZeit
    {
      Brutto = 0,
      Netto = 1
    }
  }
}
