/*
 * Plain data structs with no behaviour. They carry a hardware profile slot's IDs and flags, a
 * profile's avatar, one effect parameter's value, and a preset's ID, type and name.
 */
using System;

namespace Meltazo
{
    public struct stProfileInfo
    {
        public UInt32 ProfileIndex;
        public UInt32 ProfileMainID;
        public UInt32 ProfileSubID;
        public Boolean IsDefault;
        public Boolean IsCustomizable;
    }

    public struct stProfileAvatarID
    {
        public UInt32 index;
        public int AvatarID;
    }

    public struct stEffectsParamDetail
    {
        public UInt32 ProfileEffectID;
        public UInt32 ProfileEffectParamID;
        public float ParamValue;
    }

    public struct stPresetInfo
    {
        public UInt32 presetId;
        public etPresetType presetType;
        /// <summary>
        /// The name is an array, so copying the struct shares its characters rather than
        /// duplicating them.
        /// </summary>
        public char[] presetName;
    }

    public struct stEnumPresetData
    {
        public stPresetInfo presetInfo;
    }
}
