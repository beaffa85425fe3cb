/*
 * Tests the time calculation classes against hand-computed results. The constructor replaces the
 * shared gv.Stammdaten and gv.Prot with empty sets, then adds one options row, the "Std" schema
 * and a default employee. Helpers add bookings to gv.Prot.tblEvents. Each test then runs
 * cBuchungen_CalcTable, cBuchungen_CalcJahr, cBuchungen_CalcUrlaub or cAuswertung_Calc and
 * compares rows, rendered as strings, and totals. Because gv is static, the tests sit in the "gv"
 * collection, whose tests xUnit runs one after another.
 */
using System;
using System.Globalization;
using System.Linq;
using BELLEZA;
using Xunit;

namespace BELLEZA.Tests
{
    /// <summary>
    /// Die Zeitberechnung (cCalcEvents) durch die Klassen, die pgBuchungen und pgAuswertung aufrufen.
    /// Zeitschema "Std": Mo-Fr 8:00 Soll, 30 min Pause, MaxAZ 8:00; Sa, So und Feiertag 0.
    /// </summary>
    [Collection("gv")]
    public class CalcTests
    {
        /// <summary>
        /// The single options row; tests set rounding, pause and reset flags on it before running a
        /// calculation.
        /// </summary>
        private readonly dsStammdaten.tblOptionsRow _Opt;
        /// <summary>
        /// Employee that B books for by default; one test replaces it with an employee who has no
        /// first name.
        /// </summary>
        private dsStammdaten.tblMitarbeiterRow _M;

        /// <summary>
        /// xUnit creates a new instance for each test, so this setup runs before every test and no
        /// booking or option carries over.
        /// </summary>
        public CalcTests()
        {
            gv.Stammdaten = new dsStammdaten();
            gv.Prot = new dsProt();
            _Opt = gv.Stammdaten.tblOptions.NewtblOptionsRow();
            gv.Stammdaten.tblOptions.AddtblOptionsRow(_Opt);

            var lvZS = gv.Stammdaten.tblZeitschemas.NewtblZeitschemasRow();
            lvZS.Bezeichnung = "Std";
            gv.Stammdaten.tblZeitschemas.AddtblZeitschemasRow(lvZS);
            // Eight day rows: indexes 0-4 (Mon-Fri, per the class summary) get 480 minutes of
            // target and MaxAZ and a 30-minute pause; 5-7 get zero.
            for (int i = 0; i < 8; i++)
            {
                var lvT = gv.Stammdaten.tblZS_Tag.NewtblZS_TagRow();
                lvT.ID = lvZS.ID;
                // Each day row takes its TagID from schema column 3 + i, linking it to the
                // schema's i-th day column.
                lvT.TagID = (int)lvZS[3 + i];
                // Durations are stored as DateTime.MinValue plus minutes, so 480 minutes is 08:00.
                lvT.Arbeitszeit = lvT.MaxAZ = DateTime.MinValue.AddMinutes(i < 5 ? 480 : 0);
                lvT.Pause = (ushort)(i < 5 ? 30 : 0);
                gv.Stammdaten.tblZS_Tag.AddtblZS_TagRow(lvT);
            }
            _M = MA("Muster", "Max", "Std");
        }

        private static dsStammdaten.tblMitarbeiterRow MA(string pName, string pVorname, string pZeitschema)
        {
            var lvM = gv.Stammdaten.tblMitarbeiter.NewtblMitarbeiterRow();
            lvM.Name = pName;
            // A null argument leaves the column null; Auswertung_Jahr needs the missing first name
            // and Urlaub needs an employee without a schema.
            if (pVorname != null) lvM.Vorname = pVorname;
            if (pZeitschema != null) lvM.Zeitschema = pZeitschema;
            gv.Stammdaten.tblMitarbeiter.AddtblMitarbeiterRow(lvM);
            return lvM;
        }

        private static DateTime D(string pWann)
        {
            // Invariant parsing of "yyyy-MM-dd" with an optional "HH:mm"; a date alone means
            // midnight.
            return DateTime.Parse(pWann, CultureInfo.InvariantCulture);
        }

        private void B(string pWann, byte pArt, int pZeit = 0, dsStammdaten.tblMitarbeiterRow pM = null)
        {
            pM = pM ?? _M;
            // An employee without a Zeitschema books with schema ID 0; otherwise the ID comes
            // through the related schema row.
            int lvZFID = pM.IsZeitschemaNull() ? 0 : pM.tblZeitschemasRow.ID;
            gv.Prot.tblEvents.AddtblEventsRow(0, string.Empty, D(pWann), pArt, pZeit, pM.ID, lvZFID);
        }

        /// <summary>Kommen/Gehen-Paare eines Tages, z.B. "08:00-12:00 12:30-16:30".</summary>
        private void KG(string pTag, string pPaare)
        {
            // Each space-separated pair becomes booking type 10 at its start and 11 at its end;
            // the detail rows show these as Kommend and Gehend.
            foreach (var lvPaar in pPaare.Split(' '))
            {
                B(pTag + " " + lvPaar.Split('-')[0], 10);
                B(pTag + " " + lvPaar.Split('-')[1], 11);
            }
        }

        private static void Feiertag(string pName, DateTime pFixDatum, bool pBerechnet, short pTageNachOstern)
        {
            // The last argument marks the holiday active. Ostermontag is passed as calculated with
            // offset 1 and lands on 2026-04-06; fixed dates given in 2000 still mark the same day
            // in 2026.
            gv.Stammdaten.tblFeiertage.AddtblFeiertageRow(pName, pFixDatum, pBerechnet, pTageNachOstern, true);
        }

        private cBuchungen_CalcTable Table(string pVon, string pBis)
        {
            // Builds the day table for _M over the inclusive range and runs it; callers read
            // _dsBuchungen and the saldo fields.
            var lvC = new cBuchungen_CalcTable(_M, D(pVon), D(pBis));
            lvC.Run();
            return lvC;
        }

        [Fact]
        public void Table_Week_DaysBookingsAndSaldi()
        {
            // Quarter-hour rounding turns the 07:53 arrival into 08:00 and the 16:44 departure
            // into 16:30.
            _Opt.RundungArtAZKommend = (byte)eRundungsArt.Auf14Stunde;
            _Opt.RundungArtAZGehend = (byte)eRundungsArt.Auf14Stunde;
            Feiertag("Ostermontag", new DateTime(2000, 1, 1), true, 1);
            // An inactive holiday must not count: 04-07 is expected as an ordinary Tuesday.
            gv.Stammdaten.tblFeiertage.AddtblFeiertageRow("Inaktiv", new DateTime(2000, 4, 7), false, 0, false);
            B("2026-04-03", 40, 300);                     // vor dem Zeitraum: +30 Tage Urlaub, Fr ohne Arbeit -480
            KG("2026-04-06", "09:00-12:00");              // Ostermontag
            KG("2026-04-07", "07:53-12:00 12:15-16:44");  // 8:00-12:00, 12:15-16:30 = 495, Pause 15 gestempelt + 15
            B("2026-04-08", 30);
            B("2026-04-09", 50);

            var lvC = Table("2026-04-06", "2026-04-12");

            var lvT = lvC._dsBuchungen.tblBuchungen1;
            // Columns: day, WochenTag (1 Tuesday to 6 Sunday, 7 for the holiday), Info, NormalStd,
            // Arbeitszeit, Pause, running SaldoNorm, Krank. The -480 from 04-03 plus 180 minutes
            // on the holiday gives -300; the unbooked Friday 04-10 takes it to -780.
            Assert.Equal(new[]
            {
                "04-06 7 [F] 180 0 0 -300 0",
                "04-07 1 [] 480 480 30 -300 0",
                "04-08 2 [K] 480 480 0 -300 1",
                "04-09 3 [U] 480 480 0 -300 0",
                "04-10 4 [] 0 480 0 -780 0",
                "04-11 5 [] 0 0 0 -780 0",
                "04-12 6 [] 0 0 0 -780 0",
            }, lvT.Select(r => string.Format("{0:MM-dd} {1} [{2}] {3} {4} {5} {6} {7}", r.Tag, r.WochenTag, r.Info, r.NormalStd, r.Arbeitszeit, r.Pause, r.SaldoNorm, r.Krank)));
            Assert.Equal(new[] { "Kommend", "Gehend", "Kommend", "Gehend" }, lvT[1].GettblBuchungen2Rows().Select(r => r.Info));
            Assert.Equal("Krank", lvT[2].GettblBuchungen2Rows().Single().Info);
            // Eight detail rows: 2 on the holiday, 4 on 04-07 and one each for the 04-08 and 04-09
            // bookings.
            Assert.Equal(8, lvC._dsBuchungen.tblBuchungen2.Rows.Count);
            Assert.Equal(-780, lvC._SaldoNorm);
            Assert.Equal(0, lvC._SaldoUeberStd);
            // 30 vacation days from the 04-03 booking, less the full day booked on 04-09.
            Assert.Equal(29, lvC._SaldoUrlaub);
            Assert.Equal(1, lvC._Krank_TotalCount);
        }

        [Fact]
        public void Jahr_Cells()
        {
            Feiertag("Tag X", new DateTime(2000, 3, 5), false, 0);
            KG("2026-03-02", "08:00-16:30");
            KG("2026-03-03", "08:00-12:00");
            B("2026-03-04", 30);
            B("2026-03-05", 31);
            B("2026-03-06", 51);

            // _JUL[2] is March; the first ten cells cover 1-10 March, and the days outside 2-9
            // March are flagged NotSet.
            var lvC = new cBuchungen_CalcJahr(_M, D("2026-03-02"), D("2026-03-09"));
            lvC.Run();

            // Columns: Txt, NotSet, HatGearbeitet, ArbeitszeitErfuellt, DOW. Tuesday's four hours
            // count as worked but not fulfilled; Tag X shows as F on 5 March with the type-31
            // booking adding B and DOW 7; the type-51 half day shows as H.
            Assert.Equal(new[]
            {
                "|True|False|False|0",
                "|False|True|True|0",
                "|False|True|False|1",
                "K|False|True|True|2",
                "F B|False|False|True|7",
                "H|False|True|False|4",
                "|False|False|False|5",
                "|False|False|False|6",
                "|False|False|False|0",
                "|True|False|False|0",
            }, lvC._JUL[2].Take(10).Select(d => string.Join("|", d.Txt, d.NotSet, d.HatGearbeitet, d.ArbeitszeitErfuellt, d.DOW)));
            Assert.Equal(-990, lvC._SaldoNorm);
            Assert.Equal(-0.5, lvC._SaldoUrlaub);
        }

        [Fact]
        public void Auswertung_Woche_Rows()
        {
            Feiertag("Ostermontag", new DateTime(2000, 1, 1), true, 1);
            KG("2026-04-07", "08:00-16:30");
            B("2026-04-08", 30);
            B("2026-04-09 07:00", 11);                    // Gehen ohne Kommen

            var lvWM = new dsAuswertung.tblWMDataTable();
            // Week report only: the year table argument is null.
            new cAuswertung_Calc(_M, D("2026-04-06"), D("2026-04-12")).Run(eBericht.Woche, null, lvWM);

            // Each day has a summary row, followed by a row for each of its bookings, sharing the
            // day index as ID. The lone Gehen at 07:00 adds no time, so 04-09 falls to -480 and
            // the unbooked Friday to -960.
            Assert.Equal(new[]
            {
                "0 04-06 Ostermontag - 0",
                "0 04-06 - - 0",
                "1 04-07 - - 0",
                "1 04-07 08:00 16:30 0",
                "2 04-08 - K 0",
                "2 04-08 Krank - 0",
                "3 04-09 - - -480",
                "3 04-09 - 07:00 -480",
                "4 04-10 - - -960",
                "5 04-11 - - -960",
                "6 04-12 - - -960",
            }, lvWM.Select(r => string.Format("{0} {1:MM-dd} {2} {3} {4}", r.ID, r.Tag, r.IsKommenNull() ? "-" : r.Kommen, r.IsGehenNull() ? "-" : r.Gehen, r.SaldoNorm)));
            Assert.All(lvWM, r => Assert.Equal("Max Muster", r.VorNachName));
            // Row 2 is 04-07's summary: 510 minutes present less the 30-minute pause.
            Assert.Equal(480, lvWM[2].NormalStd);
            Assert.Equal(30, lvWM[2].Pause);
            Assert.Equal(1, lvWM[4].Krank);
            Assert.Equal(1, lvWM[5].SaldoKrank);
        }

        [Fact]
        public void Auswertung_Jahr_EndingMidMonth_WritesUnfinishedMonth()
        {
            // A null Vorname makes VorNachName start with a space, as the expected " Muster"
            // shows.
            _M = MA("Muster", null, "Std");               // ohne Vorname, wie pgMitarbeiters Neu
            KG("2026-01-05", "08:00-16:30");
            B("2026-02-09", 30);

            var lvJahr = new dsAuswertung.tblJahrDataTable();
            new cAuswertung_Calc(_M, D("2026-01-01"), D("2026-02-10")).Run(eBericht.Jahr, lvJahr, null);

            // Januar 22 Werktage, 1.-10. Februar 7 Werktage
            string lvJan = new DateTime(2026, 1, 1).ToString("MMMM");
            string lvFeb = new DateTime(2026, 2, 1).ToString("MMMM");
            // Month names follow the current culture, hence the ToString("MMMM") above. January:
            // 480 worked against 22 × 480 = 10560 gives -10080. February to the 10th: 7 × 480 =
            // 3360 target; the sick day on 02-09 is not charged, so 6 × 480 more gives -12960.
            Assert.Equal(new[]
            {
                " Muster 2026 " + lvJan + " 480 0 10560 -10080 0",
                " Muster 2026 " + lvFeb + " 480 0 3360 -12960 1",
            }, lvJahr.Select(r => string.Join(" ", r.VorNachName, r.Jahr, r.Monat, r.NormalStd, r.UeberStd, r.Arbeitszeit, r.SaldoNorm, r.Krank)));
        }

        [Fact]
        public void Urlaub_DaysOfVisibleEmployees()
        {
            gv.Stammdaten.tblAbteilungen.AddtblAbteilungenRow("Lager");
            _M.Abteilung = "Lager";
            // Hidden employee with neither Abteilung nor schema; its July booking must not appear.
            var lvVersteckt = MA("Weg", "Wanda", null);
            lvVersteckt.Ausblenden = true;
            B("2026-07-01", 50);
            B("2026-07-02 12:00", 51);
            B("2026-07-03", 30);
            B("2025-12-31", 50);
            B("2026-07-01", 50, 0, lvVersteckt);
            B("2027-07-01", 50);                          // anderes Jahr: nicht in pVons Jahr

            var lvU = new cBuchungen_CalcUrlaub();
            // Only the 2026 bookings count, so the 2025 and 2027 ones leave 31 December empty.
            lvU.Run(D("2026-01-01"), D("2027-12-31"));

            // Twelve months of 31 slots; slots past a month's end are invalid, e.g. 28 February
            // 2026 exists and the 29th does not.
            Assert.Equal(12, lvU._UrlaubList.Count);
            Assert.All(lvU._UrlaubList, m => Assert.Equal(31, m.Count));
            Assert.True(lvU._UrlaubList[1][27].ValidDay);
            Assert.False(lvU._UrlaubList[1][28].ValidDay);
            var lvJuli = lvU._UrlaubList[6];
            // 1 July 2026 is a Wednesday, DOW 2 with Monday as 0.
            Assert.Equal(2, lvJuli[0].DOW);
            var lvMD = Assert.Single(lvJuli[0].Mitarbeiter);
            Assert.Equal("2026-07-01 Max Muster Lager Urlaub Ganztag", string.Join(" ", lvMD.Datum.ToString("yyyy-MM-dd"), lvMD.Vorname, lvMD.Name, lvMD.Abteilung, lvMD.UrlaubsArt));
            Assert.Equal(new DateTime(2026, 7, 2), Assert.Single(lvJuli[1].Mitarbeiter).Datum);
            Assert.Equal("Urlaub Halbtag", lvJuli[1].Mitarbeiter[0].UrlaubsArt);
            // The sick booking on 3 July leaves that day's list null, not empty.
            Assert.Null(lvJuli[2].Mitarbeiter);
            Assert.Null(lvU._UrlaubList[11][30].Mitarbeiter);
        }

        [Theory]
        [InlineData(true, 420, 120)]
        [InlineData(false, 510, 30)]
        public void MaxAZIsUS_SplitsNormalAndOvertime(bool pMaxAZIsUS, int pNormal, int pUeber)
        {
            // Std is the only schema row, so this flag applies to _M.
            gv.Stammdaten.tblZeitschemas[0].MaxAZIsUS = pMaxAZIsUS;
            KG("2026-03-02", "08:00-18:00");              // 600 - 30 Pause = 570
            B("2026-03-02", 60, -60);
            B("2026-03-02", 61, 30);

            var lvC = Table("2026-03-02", "2026-03-02");

            var lvR = lvC._dsBuchungen.tblBuchungen1[0];
            // 570 minutes worked. With MaxAZIsUS they split at MaxAZ 480 into 480 normal and 90
            // overtime, and the expected 420 and 120 are those less 60 and plus 30 from the
            // type-60 and type-61 bookings. Without it all 570 stay normal: 510 and 30.
            Assert.Equal(new[] { pNormal, pUeber }, new[] { lvR.NormalStd, lvR.UeberStd });
            Assert.Equal(pNormal - 480, lvC._SaldoNorm);
            Assert.Equal(pUeber, lvC._SaldoUeberStd);
        }

        [Theory]
        [InlineData(0, false, "08:00-16:00", 450, 30)]
        [InlineData(0, true, "08:00-16:00", 480, 0)]
        [InlineData(0, true, "08:00-12:00 12:10-16:00", 450, 30)]
        [InlineData(0, false, "08:00-12:00 13:30-17:00", 450, 90)]
        [InlineData(60, false, "08:00-12:00 13:30-17:00", 420, 30)]
        public void Pause_MaxPauseAndNoPauseIf2Bookings(int pMaxPause, bool pNoPause2, string pPaare, int pNormal, int pPause)
        {
            // Cases: one pair is 480 less the scheduled 30; NoPauseIf2Bookings drops the pause for
            // exactly two bookings; a stamped 10-minute gap is topped up to 30 (470 - 20); a
            // 90-minute gap counts as pause; with MaxPause 60 it doesn't, and 450 - 30 = 420.
            _Opt.MaxPause = pMaxPause;
            _Opt.NoPauseIf2Bookings = pNoPause2;
            KG("2026-03-02", pPaare);

            var lvR = Table("2026-03-02", "2026-03-02")._dsBuchungen.tblBuchungen1[0];

            Assert.Equal(new[] { pNormal, pPause }, new[] { lvR.NormalStd, lvR.Pause });
        }

        [Theory]
        [InlineData(false, false, -960, 2)]
        [InlineData(true, false, -480, 2)]
        [InlineData(false, true, -960, 1)]
        public void MonthAndYearEnd_Resets(bool pMonat, bool pJahr, int pSaldoNorm, int pKrank)
        {
            // With no holidays, 30 Dec and 1 Jan are unbooked workdays at -480 each, and the sick
            // days cost nothing. A month-end reset keeps only January's -480; a year-end sick
            // reset leaves only the 2 Jan count.
            _Opt.MonatsEndeSaldoNormalStdNull = pMonat;
            _Opt.JahresEndeKrankSaldo0 = pJahr;
            B("2025-12-31", 30);
            B("2026-01-02", 30);

            var lvC = Table("2025-12-30", "2026-01-02");

            Assert.Equal(pSaldoNorm, lvC._SaldoNorm);
            Assert.Equal(pKrank, lvC._Krank_TotalCount);
        }

        [Fact]
        public void NightShift_BelongsToItsStartDay()
        {
            // Each shift runs 22:00 to 06:00: 480 minutes less the 30 pause gives 450, 30 short of
            // target.
            B("2026-03-02 22:00", 10, (int)cENUM.BuchungsArtZeit.Netto);
            B("2026-03-03 06:00", 11);
            B("2026-03-03 22:00", 10, (int)cENUM.BuchungsArtZeit.Netto);
            B("2026-03-04 06:00", 11);

            var lvT = Table("2026-03-02", "2026-03-04")._dsBuchungen.tblBuchungen1;

            // Both bookings of a shift sit on its start day, so 03-04 has no rows and ends at -60
            // - 480 = -540.
            Assert.Equal(new[]
            {
                "03-02 450 30 2 -30",
                "03-03 450 30 2 -60",
                "03-04 0 0 0 -540",
            }, lvT.Select(r => string.Format("{0:MM-dd} {1} {2} {3} {4}", r.Tag, r.NormalStd, r.Pause, r.GettblBuchungen2Rows().Length, r.SaldoNorm)));
        }
    }
}
