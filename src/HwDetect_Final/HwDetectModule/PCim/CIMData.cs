using System.Collections.Generic;

namespace IXVEVO.Vision.HW.PCim
{
    /// <summary>
    /// The names of the CIM tables that are queried
    /// </summary>
    public static class CIMData
    {
        /// <summary>
        /// The CIM table names by their key
        /// </summary>
        public static readonly IDictionary<string, string> CIMTables = new Dictionary<string, string>
        {
            { "WIN32_PNPENTITY", "Win32_PnPEntity" }
        };
    }
}
