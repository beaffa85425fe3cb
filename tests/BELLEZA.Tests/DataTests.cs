/*
 * Checks the typed datasets dsStammdaten and dsProt. NewStammdaten fills one row into each master
 * table and commits them. The tests write the sets with CodaBib.gf.SaveSerObj to unique temp
 * files, read them back with LoadSerObj and cast them to their typed classes. They then check
 * relations, lookups, values that were never assigned, and that auto-increment keys keep counting
 * after loading. A further test checks what deleting a time schema does to the rows that refer to
 * it.
 */
using System;
using System.IO;
using BELLEZA;
using Xunit;

namespace BELLEZA.Tests
{
    public class DataTests
    {
        private static string TempFile()
        {
            // A Guid in format N is 32 hex digits without hyphens, so each call yields its own
            // file name and tests never share a file.
            return Path.Combine(Path.GetTempPath(), "BELLEZA_" + Guid.NewGuid().ToString("N") + ".dat");
        }

        /// <summary>
        /// The employee refers to department, time schema and transponder by their key strings
        /// Lager, Vollzeit and 0000ABCDEF, so the round-trip test can follow the relation back to
        /// the schema row.
        /// </summary>
        private static dsStammdaten NewStammdaten()
        {
            dsStammdaten lvSD = new dsStammdaten();
            lvSD.tblAbteilungen.AddtblAbteilungenRow("Lager");
            lvSD.tblTransponder.AddtblTransponderRow("0000ABCDEF", "Chip 1");
            dsStammdaten.tblZeitschemasRow lvZS = lvSD.tblZeitschemas.NewtblZeitschemasRow();
            lvZS.Bezeichnung = "Vollzeit";
            lvSD.tblZeitschemas.AddtblZeitschemasRow(lvZS);
            // Columns 3 to 10 of the schema row, 8 in all, are each read as an int and become the
            // TagID of one tblZS_Tag row under the schema's ID; the round-trip test expects
            // exactly these 8 day rows.
            for (int i = 3; i < 11; i++)
            {
                dsStammdaten.tblZS_TagRow lvTag = lvSD.tblZS_Tag.NewtblZS_TagRow();
                lvTag.ID = lvZS.ID;
                lvTag.TagID = (int)lvZS[i];
                lvSD.tblZS_Tag.AddtblZS_TagRow(lvTag);
            }
            dsStammdaten.tblMitarbeiterRow lvM = lvSD.tblMitarbeiter.NewtblMitarbeiterRow();
            lvM.Name = "Muster";
            lvM.Vorname = "Max";
            lvM.Abteilung = "Lager";
            lvM.Zeitschema = "Vollzeit";
            lvM.Transponder = "0000ABCDEF";
            lvSD.tblMitarbeiter.AddtblMitarbeiterRow(lvM);
            dsStammdaten.tblTerminalsRow lvT = lvSD.tblTerminals.NewtblTerminalsRow();
            lvT.COM_IP = "COM1";
            lvSD.tblTerminals.AddtblTerminalsRow(lvT);
            lvSD.tblFeiertage.AddtblFeiertageRow("Neujahr", new DateTime(2000, 1, 1), false, 0, true);
            // The options row is added without setting any value, so the LogLevel checked later is
            // whatever a new row carries by itself.
            lvSD.tblOptions.AddtblOptionsRow(lvSD.tblOptions.NewtblOptionsRow());
            // AcceptChanges commits all added rows, so the set is saved with every row unchanged.
            lvSD.AcceptChanges();
            return lvSD;
        }

        [Fact]
        public void SaveSerObj_ThrowsIntoMissingFolder_WhenAskedTo()
        {
            // A random folder below the temp path that is never created.
            string lvFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "x.dat");
            // With the last argument true the IOException must surface; the following call with
            // false must return without throwing, or the test fails.
            Assert.ThrowsAny<IOException>(() => CodaBib.gf.SaveSerObj(lvFile, new dsProt(), false, true));
            CodaBib.gf.SaveSerObj(lvFile, new dsProt(), false, false);
        }

        [Fact]
        public void DataSets_RoundTripThroughSaveAndLoad_AsTypedClasses()
        {
            string lvFileSD = TempFile(), lvFileProt = TempFile();
            try
            {
                dsProt lvProt = new dsProt();
                lvProt.tblEvents.AddtblEventsRow(1, "0000ABCDEF", new DateTime(2026, 3, 2, 8, 0, 0), 10, 0, 1, 1);
                lvProt.AcceptChanges();
                CodaBib.gf.SaveSerObj(lvFileSD, NewStammdaten(), false, true);
                CodaBib.gf.SaveSerObj(lvFileProt, lvProt, false, true);

                // LoadSerObj returns an object; the casts succeed only if the files hold the typed
                // dataset classes.
                dsStammdaten lvSD = (dsStammdaten)CodaBib.gf.LoadSerObj(lvFileSD);
                dsProt lvProt2 = (dsProt)CodaBib.gf.LoadSerObj(lvFileProt);

                dsStammdaten.tblMitarbeiterRow lvM = lvSD.tblMitarbeiter[0];
                Assert.Equal("Vollzeit", lvM.tblZeitschemasRow.Bezeichnung);
                // TPBegin, TPEnd, Activ and LogLevel are never assigned in NewStammdaten, so these
                // asserts check values the loaded set supplies on its own.
                Assert.Equal(new DateTime(2000, 1, 1), lvM.TPBegin);
                Assert.True(lvM.IsTPEndNull());
                Assert.Equal(8, lvM.tblZeitschemasRow.GettblZS_TagRowsByFK_tblZeitschemas_tblZS_Tag().Length);
                Assert.NotNull(lvSD.tblAbteilungen.FindByAbteilung("Lager"));
                Assert.Equal("Chip 1", lvSD.tblTransponder.FindByTP("0000ABCDEF").Bez);
                Assert.True(lvSD.tblTerminals[0].Activ);
                Assert.Equal((byte)1, (byte)lvSD.tblOptions[0]["LogLevel"]);
                Assert.Equal("Neujahr", lvSD.tblFeiertage[0].Name);
                Assert.Equal((byte)10, lvProt2.tblEvents.FindByID(lvProt2.tblEvents[0].ID).BuchungsArt);

                // Auto-increment geht nach dem Laden weiter
                dsStammdaten.tblZeitschemasRow lvZS2 = lvSD.tblZeitschemas.NewtblZeitschemasRow();
                // The new row is created but never added; its ID and its column 3 must already
                // exceed the highest loaded values, so new keys cannot clash with saved ones.
                Assert.True(lvZS2.ID > lvM.tblZeitschemasRow.ID);
                Assert.True((int)lvZS2[3] > (int)lvM.tblZeitschemasRow[10]);
                Assert.True(lvProt2.tblEvents.AddtblEventsRow(0, "", DateTime.Now, 11, 0, 1, 1).ID > lvProt2.tblEvents[0].ID);
            }
            finally
            {
                // File.Delete does not throw for a missing file, so cleanup also works when saving
                // failed before anything was written.
                File.Delete(lvFileSD);
                File.Delete(lvFileProt);
            }
        }

        [Fact]
        public void DeletingTimeSchema_ResetsEmployeesAndDeletesDays()
        {
            dsStammdaten lvSD = NewStammdaten();
            // Deleting the only schema must set the employee's Zeitschema to null and remove all 8
            // day rows, instead of throwing over the rows that refer to it.
            lvSD.tblZeitschemas[0].Delete();
            Assert.True(lvSD.tblMitarbeiter[0].IsZeitschemaNull());
            Assert.Empty(lvSD.tblZS_Tag.Select());
        }
    }
}
