using TaxiGlobalTypes.Terminals;
using TaxiGlobalTypes.DriverTerminals;

namespace Max.ViewRepresentersForStates
{
}
