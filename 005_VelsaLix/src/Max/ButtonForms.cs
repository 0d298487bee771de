
/*
 * Lists the button-form kinds as enum values numbered 1 to 9, so the default value 0 matches no
 * member.
 */
namespace Max
{
    public enum ButtonForms
    {
        OptionsMain = 1,
        MenuCommandsList = 2,
        GridView = 3,
        DisconnectedView = 4,
        СonnectedView = 5,
        ComPorts = 6,
        AvalibleFiles = 7,
        StandartMessagesList = 8,
        AvalibleBaudRates = 9,
    }
}
