/*
 * Declares the kinds of resource item and the ids of UTF-8 text resources. ResourceItemType has
 * four members, 0 to 3. Resources_UTF8 uses ushort and runs from 0 to 51 with no gaps, so any id
 * from 0 to 51 casts to a named member.
 */
namespace VelsaLix.Terminals
{
    public enum ResourceItemType
    {
        /// <summary>
        /// Unknown at 0 is the default, so a resource whose kind was never set reads as Unknown
        /// rather than as one of the three real kinds.
        /// </summary>
        Unknown     = 0,
        TextUTF8    = 1,
        Sound       = 2,
        ImagePNG    = 3
    }

    /// <summary>
    /// The ushort base type limits values to 0 through 65535, with no negatives. Converting a
    /// larger int at run time in an unchecked context wraps the value; for example, 65536 becomes
    /// 0, which is Unknown.
    /// </summary>
    public enum Resources_UTF8 : ushort
    {
        Unknown                         = 0,
        UnknownIndicatorType            = 1,
        UnknownIndicatorState           = 2,
        FullScreen                      = 3,
        FontSize                        = 4,
        FontSizeMenu                    = 5,
        FontSmall                       = 6,
        FontMedium                      = 7,
        FontLarge                       = 8,
        BacklightControl                = 9,
        PdaMode                         = 10,
        PressSearch                     = 11,
        GpsBtRememberDevice             = 12,
        GpsNoProvider                   = 13,
        GpsBtProvider                   = 14,
        GpsIntProvider                  = 15,
        GpsCommProvider                 = 16,
        /// <summary>
        /// The SoundNotify entries form one run from 17 to 30, and BlinkNotify, VibrateNotify and
        /// SoundNotify follow at 31 to 33.
        /// </summary>
        SoundNotifyNewOrder             = 17,
        SoundNotifyNewOrderAssign       = 18,
        SoundNotifyMessage              = 19,
        SoundNotifySetSignalIndicator   = 20,
        SoundNotifyConnectionLost       = 21,
        SoundNotifyConnectionRestore    = 22,
        SoundNotifyGpsLost              = 23,
        SoundNotifyGpsRestore           = 24,
        SoundNotifyAssignBookingOrder   = 25,
        SoundNotifyBalanceAlert         = 26,
        SoundNotifyBalanceLeft          = 27,
        SoundNotifyAssignedCake         = 28,
        SoundNotifyAssignedKnoute       = 29,
        SoundNotifyWinTrip              = 30,
        BlinkNotify                     = 31,
        VibrateNotify                   = 32,
        SoundNotify                     = 33,
        BlackOnWhite                    = 34,
        WhiteOnBlack                    = 35,
        WhiteOnBlue                     = 36,
        PinkScheme                      = 37,
        GreenScheme                     = 38,
        /// <summary>
        /// The colour scheme entries run from 34 to 51. The last one is named Theme rather than
        /// Scheme, but it continues the same run.
        /// </summary>
        SandScheme                      = 39,
        HackerScheme                    = 40,
        AquaScheme                      = 41,
        GreenNightScheme                = 42,
        OperaMiniScheme                 = 43,
        ErgonomicScheme                 = 44,
        GolemScheme                     = 45,
        SnowyScheme                     = 46,
        BentoScheme                     = 47,
        QuakeScheme                     = 48,
        Green2Scheme                    = 49,
        SilverScheme                    = 50,
        NeonTheme                       = 51
    }
}
