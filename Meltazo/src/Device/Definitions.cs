/*
 * Holds constants only: one flag bit per speaker position, which are ORed into a layout mask
 * (front left and front right give 0x003), and the result codes S_OK 0 and S_FALSE 1.
 */
using System;

namespace Meltazo
{
    // Speaker position bits of a speaker configuration
    public static class Definitions
    {
        public const UInt32 HTMOS2_LSF_FL = 0x001;
        public const UInt32 HTMOS2_LSF_FR = 0x002;
        public const UInt32 HTMOS2_LSF_FC = 0x004;
        public const UInt32 HTMOS2_LSF_LF = 0x008;
        public const UInt32 HTMOS2_LSF_RL = 0x010;
        public const UInt32 HTMOS2_LSF_RR = 0x020;
        public const UInt32 HTMOS2_LSF_BC = 0x100;
        public const UInt32 HTMOS2_LSF_SL = 0x200;
        public const UInt32 HTMOS2_LSF_SR = 0x400;
    }

    public static class MalConst
    {
        public const UInt32 S_OK = 0;
        public const UInt32 S_FALSE = 1;
    }
}
