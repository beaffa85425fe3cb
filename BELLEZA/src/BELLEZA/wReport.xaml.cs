/*
 * Window that shows the week, month or year report in a local report viewer.
 */
using Microsoft.Reporting.WinForms;
using System.Data;
using System.Windows;

namespace BELLEZA {
    public enum eBericht : byte {
        Woche,
        Monat,
        Jahr

    }

    public partial class wReport : Window {
        /// <summary>
        /// Builds the report from an embedded RDLC file chosen by pBericht, fed by a general-info
        /// table and one detail table.
        /// </summary>
        public wReport(eBericht pBericht, dsAuswertung.tblAllgemeinDataTable pAG, DataTable pDT1) {
            this.InitializeComponent();

            rptViewer.SetDisplayMode(DisplayMode.PrintLayout);

            // For a value outside the three cases, no report resource is set.
            switch (pBericht) {
                case eBericht.Woche:
                    rptViewer.LocalReport.ReportEmbeddedResource = "BELLEZA.rpWoche.rdlc";
                    break;
                case eBericht.Monat:
                    rptViewer.LocalReport.ReportEmbeddedResource = "BELLEZA.rpMonat.rdlc";
                    break;
                case eBericht.Jahr:
                    rptViewer.LocalReport.ReportEmbeddedResource = "BELLEZA.rpJahr.rdlc";
                    break;
            }

            // Each data source is registered under its table's name, so those names must match the
            // dataset names inside the chosen RDLC file.
            this.rptViewer.LocalReport.DataSources.Add(new ReportDataSource(pAG.TableName, pAG));
            this.rptViewer.LocalReport.DataSources.Add(new ReportDataSource(pDT1.TableName, pDT1));

        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            // The report renders only on this refresh, after the resource and data sources are set
            // in the constructor.
            rptViewer.RefreshReport();

        }
    }

}
