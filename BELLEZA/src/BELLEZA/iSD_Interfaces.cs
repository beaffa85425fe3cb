/*
 * Contracts that pages implement to expose a data grid, editing and deleting.
 */
using System.Windows.Controls;

namespace BELLEZA {
    public interface iSD_DataGrid {
        DataGrid MyDataGrid { get; }
    }

    public interface iSD_Edit {
        void DoEdit();
    }

    public interface iSD_Delete {
    }

}
