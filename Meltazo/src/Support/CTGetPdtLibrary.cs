/*
 * Imports CTGetPdt.dll, which reports the installed products of chosen control panels. Callers OR
 * the CTSSF flags into one mask, get a collection, and give it back with
 * CTReleaseSupportedProducts.
 */
using System;
using System.Runtime.InteropServices;

namespace Meltazo
{
    class CTGetPdtLibrary
    {
        private const String DLL_CTGETPDT = @"CTGetPdt.dll";

        // Supported software flags: the control panels whose products a device list may hold
        public const UInt64 CTSSF_None = 0x0000000000000000;
        /// <summary>
        /// Each flag is a single bit, so flags can be combined; for example, Recon3Di with THX
        /// TruStudio Pro gives 0x11.
        /// </summary>
        public const UInt64 CTSSF_SBRecon3DiControlPanel = 0x0000000000000001;
        public const UInt64 CTSSF_SBRecon3DPCIeControlPanel = 0x0000000000000002;
        public const UInt64 CTSSF_SBRecon3DControlPanel = 0x0000000000000004;
        public const UInt64 CTSSF_SBXFiMB3ControlPanel = 0x0000000000000008;
        public const UInt64 CTSSF_THXTruStudioProControlPanel = 0x0000000000000010;
        public const UInt64 CTSSF_THXTruStudioControlPanel = 0x0000000000000020;
        public const UInt64 CTSSF_SBMORBControlPanel = 0x0000000000000040;
        public const UInt64 CTSSF_SBAxxControlPanel = 0x0000000000000080;
        public const UInt64 CTSSF_SBCinema2ControlPanel = 0x0000000000000100;
        /// <summary>
        /// With all bits set, every panel is selected.
        /// </summary>
        public const UInt64 CTSSF_All = 0xFFFFFFFFFFFFFFFF;

        // The products of the given control panels that are installed, and the release of that list
        [DllImport(DLL_CTGETPDT, CharSet = CharSet.Unicode)]
        public static extern UInt32 CTGetSupportedProducts(UInt64 ddwSupportedSoftwareFlag, UInt64 ddwReserved1, UInt64 ddwReserved2, UInt64 ddwReserved3,
            ref MeltazoLegacy.CTPRODUCTIDINFOCOLLECTION pCTProductIDInfoCollection);

        /// <summary>
        /// Frees what CTGetSupportedProducts put in the collection; call it once for each
        /// successful get.
        /// </summary>
        [DllImport(DLL_CTGETPDT, CharSet = CharSet.Unicode)]
        public static extern Int32 CTReleaseSupportedProducts(
            ref MeltazoLegacy.CTPRODUCTIDINFOCOLLECTION pCTProductIdInfoCollection);
    }
}
