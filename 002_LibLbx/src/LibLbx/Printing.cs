using System.Diagnostics.CodeAnalysis;
using System.Runtime;
using System.Runtime.CompilerServices;

#nullable enable
namespace LibLbx
{
    public partial class Printing
    {
        /// <summary>
        /// Forwards with null as the fourth argument. Null settings pass through unchanged, and the
        /// result itself may be null.
        /// </summary>
        public static PrintResult? Print(ILbx lbx, LbxPrintSettings? settings, DatabasePrintSettings? databaseSettings)
        {
            return Print(lbx, settings, databaseSettings, null);
        }
    }
}
