using TaxiGlobalTypes.Terminals;
using TaxiGlobalTypes.DriverTerminals;

namespace Max.ViewRepresentersForStates
{
    /// <summary>
    /// Pages of the options menu; each menu item's id is its value as a string.
    /// </summary>
    public enum OptionsPageType
    {
        Connection,
        NewOrder,
        Navig,
        StyleProvider,
        Interface,
        Reset,
        Back,
        Others
    }
}
