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
            Thickness position = new Thickness(0); ;
            double buttonWidthTermsHalf = 13; //半个按钮的宽度
            if (values.Length == 5 && values[0] != null)
            {
                try
                {
                    double errVolu = 0;
                    if (((double)System.Convert.ToDouble(values[0]) < ((double)(System.Convert.ToDouble(values[2]) + System.Convert.ToDouble(values[1])) / (double)2)) )
                    {
                        errVolu = 0;
                    }
                    else
                    {
                        errVolu = 1;
                    }
                    Double value = (double)(System.Convert.ToDouble(values[0]) - System.Convert.ToDouble(values[1])) / (System.Convert.ToDouble(values[2]) - System.Convert.ToDouble(values[1]))
                                   * ((double)(System.Convert.ToDouble(values[3]) - buttonWidthTermsHalf * 2))- ((double)(System.Convert.ToDouble(values[4])) / (double)2) + buttonWidthTermsHalf + errVolu;
                    position.Left = value;
                    position.Top = 25;
                    position.Right = 0;
                    position.Bottom = 0;
                    return position;
                }
                catch (Exception)
                {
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
