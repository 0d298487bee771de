/*
 * Holds one public static Int32 set to 9000; it is neither const nor readonly, so any code can
 * reassign it.
 */
using System;

namespace TaxiGlobalTypes.DriverTerminals
{
    public static class TerminalResourceItemIdUtils
    {
        public static Int32 TX_ID_STR_COMMAND_NAME__OFFSET = 9000;
    }
}
