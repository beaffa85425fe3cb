/*
 * Application-wide state: the loaded data sets, the licence, and a navigation flag whose setter
 * tells WPF to requery every command's can-execute state.
 */
using CodaBib;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;

namespace BELLEZA
{
    public static class gv
    {
        static bool _NavPossible = true;

        public static dsStammdaten Stammdaten;
        public static dsProt Prot;

        public static CodaBib.License Licence;

        public static bool NavPossible
        {
            get { return _NavPossible; }
            set 
            {
                // Setting the same value again still triggers the requery, so commands whose
                // checks read this flag are reevaluated.
                _NavPossible = value;
                // Command-Status aktualisieren
                CommandManager.InvalidateRequerySuggested();   
            }
        }
    }
}
