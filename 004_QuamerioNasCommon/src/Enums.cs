using System;

namespace Quamerio.Nas.Common
{
    /// <summary>
    /// User position roles, as opposed to ratings.
    /// </summary>
    public enum PositionRole
    {
        /// <summary>
        /// OBS position
        /// </summary>
        Observer = 0,

        /// <summary>
        /// Controller
        /// </summary>
        Controller = 1,

        /// <summary>
        /// S1-S3 ratings
        /// </summary>
        Student = 2,

        /// <summary>
        /// I1-I3 ratings
        /// </summary>
        Instructor = 3,
        Supervisor = 4,
        FlightServiceStation = 5,
        ServiceProvider = 6,
        None = 7,
    }

    /// <summary>
    /// User ratings, from observer to administrator
    /// </summary>
    public enum NetworkRating
    {
        /// <summary>
        /// OBS
        /// </summary>
        Observer = 1,

        /// <summary>
        /// S1
        /// </summary>
        Student1 = 2,

        /// <summary>
        /// S2
        /// </summary>
        Student2 = 3,

        /// <summary>
        /// S3
        /// </summary>
        Student3 = 4,

        /// <summary>
        /// C1
        /// </summary>
        Controller1 = 5,

        /// <summary>
        /// C2
        /// </summary>
        Controller2 = 6,

        /// <summary>
        /// C3
        /// </summary>
        Controller3 = 7,

        /// <summary>
        /// I1
        /// </summary>
        Instructor1 = 8,

        /// <summary>
        /// I2
        /// </summary>
        Instructor2 = 9,

        /// <summary>
        /// I3
        /// </summary>
        Instructor3 = 10,

        /// <summary>
        /// SUP
        /// </summary>
        Supervisor = 11,

        /// <summary>
        /// ADM
        /// </summary>
        Administrator = 12,
    }

    /// <summary>
    /// Which ownership mode (i.e. controller/scope/sector) owns a track and is allowed to modify it
    /// </summary>
    public enum TrackOwnerType
    {
        /// <summary>
        /// For an external track originating on a non-NAS facility
        /// </summary>
        Other = 0,

        /// <summary>
        /// En Route Automation Modernization
        /// </summary>
        Eram = 1,

        /// <summary>
        /// Standard Terminal Automation Replacement System
        /// </summary>
        Stars = 2,

        /// <summary>
        /// CAATS
        /// </summary>
        Caats = 3,

        /// <summary>
        /// ATOP
        /// </summary>
        Atop = 4,
    }

    /// <summary>
    /// En-Route Automation Modernization (ERAM) Special Purpose Codes
    /// </summary>
    public enum EramSpecialPurposeCode
    {
        /// <summary>
        /// No special purpose code is set
        /// </summary>
        None = 0,

        /// <summary>
        /// Hijack
        /// </summary>
        HIJK = 1,

        /// <summary>
        /// Radio failure
        /// </summary>
        RDOF = 2,

        /// <summary>
        /// Emergency
        /// </summary>
        EMRG = 3,

        /// <summary>
        /// ADIZ
        /// </summary>
        ADIZ = 4,

        /// <summary>
        /// AFIO
        /// </summary>
        AFIO = 5,

        /// <summary>
        /// Lost link
        /// </summary>
        LLNK = 6,
    }

    /// <summary>
    /// Standard Terminal Automation Replacement System (STARS) flight types
    /// </summary>
    public enum StarsFlightType
    {
        /// <summary>
        /// Arrival
        /// </summary>
        Arrival = 'A',

        /// <summary>
        /// Departure
        /// </summary>
        Departure = 'P',

        /// <summary>
        /// Overflight
        /// </summary>
        Overflight = 'E',

        /// <summary>
        /// Any
        /// </summary>
        Any = '*',
    }

    /// <summary>
    /// Standard Terminal Automation Replacement System (STARS) pointout status
    /// </summary>
    public enum StarsPointoutStatus
    {
        /// <summary>
        /// Pointout pending
        /// </summary>
        Pending,

        /// <summary>
        /// Pointout accepted
        /// </summary>
        Accepted,

        /// <summary>
        /// Pointout rejected
        /// </summary>
        Rejected,
    }

    /// <summary>
    /// Voice type indicator that is displayed in the FDIO in each scope.
    /// </summary>
    public enum VoiceType
    {
        /// <summary>
        /// Unknown (to the voice switches, at least)
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Full voice
        /// </summary>
        Full = 1,

        /// <summary>
        /// Receive only
        /// </summary>
        ReceiveOnly = 2,

        /// <summary>
        /// Text only
        /// </summary>
        TextOnly = 3,
    }

    /// <summary>
    /// Color of the CRR for display on STARS
    /// </summary>
    public enum CrrColor
    {
        /// <summary>
        /// Green
        /// </summary>
        Green = 0,

        /// <summary>
        /// Coral
        /// </summary>
        Coral = 1,

        /// <summary>
        /// White
        /// </summary>
        White = 2,

        /// <summary>
        /// Yellow
        /// </summary>
        Yellow = 3,

        Blue = 4,
        Red = 5,
        Olive = 6,
        Any = 7,
    }

    /// <summary>
    /// Type of the Halo for display on STARS
    /// </summary>
    public enum HaloType
    {
        /// <summary>
        /// None
        /// </summary>
        None = 0,

        /// <summary>
        /// Full Halo
        /// </summary>
        Standard = 1,

        /// <summary>
        /// Reduced separation halo
        /// </summary>
        ReducedSeparation = 2,
    }

    /// <summary>
    /// Determines the direction pointed by the leader line of a track on the scope.
    /// </summary>
    public enum LeaderDirection
    {
        /// <summary>
        /// Left down point
        /// </summary>
        SW = 1,

        /// <summary>
        /// Down point
        /// </summary>
        S = 2,

        /// <summary>
        /// Right down point
        /// </summary>
        SE = 3,

        /// <summary>
        /// Left point
        /// </summary>
        W = 4,

        /// <summary>
        /// Default direction
        /// </summary>
        Default = 5,

        /// <summary>
        /// Right point
        /// </summary>
        E = 6,

        /// <summary>
        /// Left up point
        /// </summary>
        NW = 7,

        /// <summary>
        /// Up point
        /// </summary>
        N = 8,

        /// <summary>
        /// Right up point
        /// </summary>
        NE = 9,
    }

    /// <summary>
    /// Special purpose codes that are displayed next to the track limited data block
    /// </summary>
    [Serializable]
    [Flags]
    public enum StarsSpecialPurposeCodes
    {
        /// <summary>
        /// None
        /// </summary>
        None = 0,

        /// <summary>
        /// Hijack
        /// </summary>
        HJ = 1,

        /// <summary>
        /// Radio failure
        /// </summary>
        RF = 2,

        /// <summary>
        /// Emergency
        /// </summary>
        EM = 4,

        /// <summary>
        /// Lost link
        /// </summary>
        LL = 8,

        /// <summary>
        /// Military intercept
        /// </summary>
        MI = 16,

        /// <summary>
        /// Each member from here on is the next power of two after MI (16), so every code owns one
        /// bit and several can be combined. For example, HJ | CA is 33. New members must keep
        /// doubling, or two codes would share a bit.
        /// </summary>
        CA = 32,

        /// <summary>
        /// 64 is bit 6. A value such as CA | LA (96) is checked with HasFlag or a mask, not with
        /// ==.
        /// </summary>
        LA = 64,

        /// <summary>
        /// 128 is bit 7. Because the enum is int-based, all eleven bits together (2047) fit with
        /// room to spare.
        /// </summary>
        OD = 128,

        /// <summary>
        /// 256 is bit 8. None (0) is the only value with no bits set. HasFlag(None) is always true,
        /// so it cannot be used to test for "no code".
        /// </summary>
        ME = 256,

        /// <summary>
        /// 512 is bit 9. Combined values format by name through [Flags], for example "CA, MF" for
        /// 544.
        /// </summary>
        MF = 512,

        /// <summary>
        /// 1024 is bit 10 and is the highest code. The whole set fits in the low 11 bits.
        /// </summary>
        LN = 1024,
    }

    /// <summary>
    /// Direction of a turn
    /// </summary>
    public enum TurnDirection
    {
        /// <summary>
        /// Turn left
        /// </summary>
        Left = 0,

        /// <summary>
        /// Turn right
        /// </summary>
        Right = 1,
    }

    /// <summary>
    /// Type of TPA to draw on the scope
    /// </summary>
    public enum StarsTpaType
    {
        /// <summary>
        /// None
        /// </summary>
        None = 0,

        /// <summary>
        /// J-Ring
        /// </summary>
        JRing = 1,

        /// <summary>
        /// Cone
        /// </summary>
        Cone = 2,

        /// <summary>
        /// ATPA monitor cone
        /// </summary>
        AtpaMonitorCone = 3,

        /// <summary>
        /// ATPA warning cone
        /// </summary>
        AtpaWarningCone = 4,

        /// <summary>
        /// ATPA alert cone
        /// </summary>
        AtpaAlertCone = 5,
    }

    /// <summary>
    /// X-Bit Mode Byte
    /// </summary>
    [Flags]
    public enum TransponderMode
    {
        /// <summary>
        /// No flags set
        /// </summary>
        Off = 0,

        /// <summary>
        /// Standby mode
        /// </summary>
        Standby = 1,

        /// <summary>
        /// Position ID mode
        /// </summary>
        A = 2,

        /// <summary>
        /// Altitude mode
        /// </summary>
        C = 4,

        /// <summary>
        /// Ident flag
        /// </summary>
        Identing = 8
    }

    /// <summary>
    /// The compass direction that an airport is to a certain location (e.g. the STARS center)
    /// </summary>
    public enum CompassDirection : int
    {
        /// <summary>
        /// Northwest
        /// </summary>
        Northwest = 0,

        /// <summary>
        /// North
        /// </summary>
        North, // 1

        /// <summary>
        /// Northeast
        /// </summary>
        Northeast, // 2

        /// <summary>
        /// West
        /// </summary>
        West, // 3

        /// <summary>
        /// East
        /// </summary>
        East, // 4

        /// <summary>
        /// Southwest
        /// </summary>
        Southwest, // 5

        /// <summary>
        /// South
        /// </summary>
        South, // 6

        /// <summary>
        /// Southeast
        /// </summary>
        Southeast, // 7
    }
}
