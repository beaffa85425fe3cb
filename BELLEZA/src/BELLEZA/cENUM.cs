/*
 * Holds the two kinds of booking time: gross and net.
 */
namespace BELLEZA
{
  public static class cENUM
  {
    public enum BuchungsArtZeit
    {
      Brutto = 0,
      Netto = 1
    }
  }
}
