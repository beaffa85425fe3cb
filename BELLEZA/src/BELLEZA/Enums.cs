/*
 * Enumerations shared across the program: booking kinds, time rounding modes and terminal
 * connection types. Each booking kind has a Description attribute holding its German display text,
 * and its byte value groups related kinds by tens (10s clock bookings, 20s manual clock bookings,
 * 30s absences, 40s and 50s vacation, 60s manual hour entries), so gaps between values are
 * deliberate.
 */
using System.ComponentModel;

namespace BELLEZA
{
    public enum eBuchungsArt : byte {
        [Description("Unbekannt")]
        Unbekannt = 0, 
        [Description("Kommend")]
        Kommend = 10,
        [Description("Gehend")]
        Gehend = 11,
        [Description("Kommend Manuell")]
        Kommend_Manuell = 20,
        [Description("Gehend Manuell")]
        Gehend_Manuell = 21,
        [Description("Krank")]
        Krank = 30,
        [Description("Fortbildung")]
        Fortbildung = 31,
        [Description("Schule")]
        Schule = 32,
        [Description("Sonstiges")]
        Sonstiges = 33,
        [Description("Urlaub Einbuchen")]
        Urlaub_Einbuchen = 40,
        [Description("Urlaub Ganztag")]
        Urlaub_Ganztag = 50,
        [Description("Urlaub Halbtag")]
        Urlaub_Halbtag = 51,
        [Description("Normalstd Manuell")]
        NormalStd_Manuell = 60,
        [Description("Überstd Manuell")]
        UeberStd_Manuell = 61,
    }

    /// <summary>
    /// The byte value doubles as the stored rounding setting and as the options page's combo box
    /// index, so this order must not change.
    /// </summary>
    public enum eRundungsArt : byte {
        KeineRundung = 0,
        Auf5Min = 1,
        Auf10Min = 2,
        Auf14Stunde = 3,
        Auf12Stunde = 4,
        AufVolleStunde = 5
    }

    #region TerminalTypen
    /// <summary>
    /// Byte-backed, so a value fits a single byte when stored.
    /// </summary>
    public enum eTermTypes : byte {
        Seriell = 0,
        Ethernet = 1,
        Datalogger = 2
    }
    #endregion TerminalTypen

}
