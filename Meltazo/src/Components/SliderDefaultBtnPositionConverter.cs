/*
 * Computes the left margin that places a slider's default-position button over the point on the
 * track matching a value, for use in a multi-binding. Inputs are read by position: values[0] is
 * the value placed, values[1] and values[2] the range ends, values[3] the track width and
 * values[4] an element width that is centred on the point.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;

namespace Meltazo
{
    public class SliderDefaultBtnPositionConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            Thickness position = new Thickness(0);
            double halfButtonWidth = 13; //half the button width
            // Anything other than exactly five inputs, or a null first input, yields a zero
            // Thickness.
            if (values.Length == 5 && values[0] != null)
            {
                try
                {
                    double errVolu = 0;
                    // Values at or above the middle of the range are shifted right by one extra
                    // pixel.
                    if ((System.Convert.ToDouble(values[0]) < ((System.Convert.ToDouble(values[2]) + System.Convert.ToDouble(values[1])) / (double)2)) )
                    {
                        errVolu = 0;
                    }
                    else
                    {
                        errVolu = 1;
                    }
                    // The fraction of the range is scaled over the track less one button width.
                    // Example with 50, 0, 100, 226, 20: 0.5 * (226 - 26) - 10 + 13 + 1 = 104.
                    Double value = (System.Convert.ToDouble(values[0]) - System.Convert.ToDouble(values[1])) / (System.Convert.ToDouble(values[2]) - System.Convert.ToDouble(values[1]))
                                   * (System.Convert.ToDouble(values[3]) - halfButtonWidth * 2)- (System.Convert.ToDouble(values[4]) / (double)2) + halfButtonWidth + errVolu;
                    position.Left = value;
                    position.Top = 25;
                    position.Right = 0;
                    position.Bottom = 0;
                    return position;
                }
                catch (Exception)
                {
                    // Inputs that cannot be converted to numbers fall back to the zero Thickness.
                    return position;
                }
            }
            return position;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

}
