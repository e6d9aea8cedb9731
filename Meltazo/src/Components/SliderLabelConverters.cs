/*
 * Holds two WPF multi-value converters used for slider labels. The first turns a slider value into
 * label text, choosing the format from a value-type selector. The second computes a top margin
 * that places a zero label along the slider. Both fall back to an empty string or a zero Thickness
 * when the argument count is wrong or a conversion fails, and neither converts back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Meltazo
{
    public class SliderLabelValueConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, System.Type targetType,
           object parameter, System.Globalization.CultureInfo culture)
        {
            // Expects exactly three bindings: the value type, the current value and the divisor
            // used by the percentage case. Any other count yields an empty label.
            if (values.Length == 3)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    // A null in any slot, for example a binding that has not resolved yet, gives
                    // an empty label instead of reaching the casts below.
                    if (values[i] == null) return "";
                }

                try
                {
                    switch ((CTSliderValueType)values[0])
                    {
                        // The value is divided by values[2], and the {0:0%} format multiplies by
                        // 100 and rounds, so 30 and 60 give "50%".
                        case CTSliderValueType.CTSliderValuePercentage: return String.Format("{0:0%}", (System.Convert.ToDouble(values[1]) / System.Convert.ToDouble(values[2])));
                        case CTSliderValueType.CTSliderValueHz: return System.Convert.ToInt32(values[1]) + "Hz";
                        case CTSliderValueType.CTSliderValuedB: return System.Convert.ToInt32(values[1]) + "dB";
                        // Only positive values get an explicit plus sign: 3 gives "+3dB", 0 gives
                        // "0dB" and -3 gives "-3dB".
                        case CTSliderValueType.CTSliderValuePlusdB: int tempInt = System.Convert.ToInt32(values[1]); if (tempInt > 0) return "+" + tempInt + "dB"; else return tempInt + "dB";
                        case CTSliderValueType.CTSliderValueDegree: return System.Convert.ToInt32(values[1]) + "°";
                        case CTSliderValueType.CTSliderValueSpeakerDistance: return System.Convert.ToString(values[1]) + "m";
                        // Unlisted types return a boxed int rather than a string.
                        default: return System.Convert.ToInt32(values[1]);
                    }
                }
                catch (Exception)
                {
                    // A failed enum cast or number conversion yields an empty label.
                    return "";
                }
            }
            return "";
        }

        public object[] ConvertBack(object value, System.Type[] targetTypes,
           object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }

    public class ZeroLabelPositionValueConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, System.Type targetType,
           object parameter, System.Globalization.CultureInfo culture)
        {
            Thickness tmpThickness = new Thickness(0);
            if (values.Length == 4)
            {
                try
                {
                    tmpThickness.Left = 0;
                    // Top = (v0 - v1) * v2 / (v2 - v3). For example, v0=100, v1=0, v2=10 and
                    // v3=-10 give 100 * 10 / 20 = 50.
                    tmpThickness.Top = (System.Convert.ToDouble(values[0]) - System.Convert.ToDouble(values[1])) *
                                       System.Convert.ToDouble(values[2]) / (System.Convert.ToDouble(values[2]) - System.Convert.ToDouble(values[3])) ;
                    tmpThickness.Right = 0;
                    tmpThickness.Bottom = 0;
                    return tmpThickness;
                }
                catch (Exception)
                {
                    // A conversion failure leaves all four sides at 0.
                    return tmpThickness;
                }
            }
            else
                return tmpThickness;
        }

        public object[] ConvertBack(object value, System.Type[] targetTypes,
            object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
