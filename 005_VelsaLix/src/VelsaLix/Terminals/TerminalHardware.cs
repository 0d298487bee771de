/*
 * Declares six enums: indicator zero actions, counting direction, initial state, signal kind,
 * counter item kind and sound formats.
 */
namespace VelsaLix.Terminals
{
    public enum ZeroActionType
    {
        None                    = 0,
        ChangeColor             = 1,
        Hide                    = 2,
        SendCommand             = 3,
        StartAnotherIndicator   = 4,
        SetSignalType           = 5
    }

    public enum IndicatorDeltaType
    {
        Inc     = 0,
        Desc    = 1
    }

    public enum IndicatorInitialStateType
    {
        Active      = 0,
        Inactiv     = 1,
        /// <summary>
        /// Disabled is 3 rather than 2, so no member of IndicatorInitialStateType has the value 2.
        /// </summary>
        Disabled    = 3
    }

    public enum IndicatorSignalType
    {
        Normal  = 0,
        Signal  = 1
    }

    public enum TerminalCounterItemInfoType
    {
        Indicator   = 0,
        Timer       = 1
    }

    public enum TerminalSupportedSignals
    {
        None    = 0,
        MP3     = 1,
        WAV     = 2,
        MIDI    = 3
    }
}
