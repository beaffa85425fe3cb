// Stand-in for Microsoft's ReportViewer control (Microsoft.Reporting.WinForms), which no package
// registry here serves. It renders no RDLC layout: it shows the report's name and each data
// source's table read-only, so the rows that cAuswertung_Calc computed are what the user sees.
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace Microsoft.Reporting.WinForms
{
    public enum DisplayMode { Normal, PrintLayout }

    public class ReportDataSource
    {
        public ReportDataSource(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }
        public object Value { get; set; }
    }

    public class LocalReport
    {
        public string ReportEmbeddedResource { get; set; }
        public List<ReportDataSource> DataSources { get; } = new List<ReportDataSource>();
    }

    public class ReportViewer : UserControl
    {
        private readonly FlowLayoutPanel _Panel = new FlowLayoutPanel() { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, AutoScroll = true, WrapContents = false };

        public ReportViewer()
        {
            Controls.Add(_Panel);
        }

        public LocalReport LocalReport { get; } = new LocalReport();

        public DisplayMode DisplayMode { get; private set; }

        public void SetDisplayMode(DisplayMode pMode)
        {
            DisplayMode = pMode;
        }

        public void RefreshReport()
        {
            _Panel.Controls.Clear();
            _Panel.Controls.Add(new Label() { Text = LocalReport.ReportEmbeddedResource, AutoSize = true });
            foreach (ReportDataSource lvDS in LocalReport.DataSources)
            {
                DataTable lvDT = lvDS.Value as DataTable;
                if (lvDT == null) continue;
                _Panel.Controls.Add(new Label() { Text = lvDS.Name, AutoSize = true });
                _Panel.Controls.Add(new DataGridView() { DataSource = lvDT, ReadOnly = true, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells, Width = 900, Height = 300 });
            }
        }
    }
}
