/*
 * WCF contract: HoleAlleDaten reports success as bool, returning collected Daten and error text
 * through out parameters; LoescheAlleDaten takes nothing.
 */
using System.Collections.Generic;
using System.ServiceModel;

namespace CodaBib
{
    /// <summary>
    /// WCF-Vertrag des GSM-Dienstes
    /// </summary>
    [ServiceContract]
    public interface IDataExchange
    {
        [OperationContract]
        bool HoleAlleDaten(out List<Daten> pDaten, out string pFehler);

        [OperationContract]
        void LoescheAlleDaten();
    }
}
