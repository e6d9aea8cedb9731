using System;
using System.Collections.Generic;
using System.Globalization;

namespace Meltazo
{
    /// <summary>
    /// One hardware profile slot of the device, with the effect values it holds once initialized.
    /// </summary>
    public class HWProfileObject
    {
        public UInt32 ProfileIndex = 0;
        public UInt32 MainIndex = 0;
        public UInt32 SubIndex = 0;
        public Boolean IsFactoryDefault = false;
        public Boolean IsCustomizable = false;
        public int AvatarID = 0;
        public Boolean HasInitialized = false;
        public List<HWProfileEffectItem> EffectItemList = new List<HWProfileEffectItem>();

        // The one text form of an effect value, so a profile's values and the device's current ones compare: 1/0, whole numbers, invariant floats
        public static String FormatEffectValue(float AValue)
        {
            return AValue.ToString(CultureInfo.InvariantCulture);
        }

        public void AddHWProfileEffect(MeltazoControlID AID, stEffectsParamDetail AParamDetail)
        {
            HWProfileEffectItem AItem = new HWProfileEffectItem();
            AItem.MalCtrlID = AID;
            AItem.ParamDetail = AParamDetail;
            // The text is made once here, so lookups compare strings; e.g. 0.5f is always "0.5",
            // whatever the current culture.
            AItem.ParamDetailString = FormatEffectValue(AParamDetail.ParamValue);
            EffectItemList.Add(AItem);
        }

        public Boolean GetHWProfileEffectValueAsString(MeltazoControlID AID, ref String AValue)
        {
            // The first item with the ID wins, so an ID added twice always returns its first
            // value. AValue is untouched when none matches.
            foreach (HWProfileEffectItem AItem in EffectItemList)
            {
                if (AItem.MalCtrlID == AID)
                {
                    AValue = AItem.ParamDetailString;
                    return true;
                }
            }
            return false;
        }
    }
}
