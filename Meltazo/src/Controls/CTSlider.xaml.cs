/*
 * Wraps a slider so a page sees a single Value, MinValue and MaxValue, each forwarded straight to
 * the inner slider. It adds two dependency properties, DefaultValue, used by the reset button, and
 * ValueType. Changes of the inner slider are re-raised as ValueChanged with this control as
 * sender.
 */
using System.Windows;
using System.Windows.Controls;

namespace Meltazo
{
    /// <summary>
    /// Slider with its value label and a marker at the default value
    /// </summary>
    public partial class CTSlider : UserControl
    {
        /// <summary>
        /// Registered as dependency properties so markup can set and bind them; DefaultValue starts
        /// at 0.0 and ValueType at CTSliderNone.
        /// </summary>
        public static readonly DependencyProperty DefaultValueProperty =
            DependencyProperty.Register("DefaultValue", typeof(double), typeof(CTSlider), new PropertyMetadata(0.0));

        public static readonly DependencyProperty ValueTypeProperty =
            DependencyProperty.Register("ValueType", typeof(CTSliderValueType), typeof(CTSlider), new PropertyMetadata(CTSliderValueType.CTSliderNone));

        public event RoutedPropertyChangedEventHandler<double> ValueChanged;

        public CTSlider()
        {
            InitializeComponent();
        }

        #region Properties
        public double Value
        {
            get { return MainSlider.Value; }
            set { MainSlider.Value = value; }
        }

        public double MinValue
        {
            get { return MainSlider.Minimum; }
            set { MainSlider.Minimum = value; }
        }

        public double MaxValue
        {
            get { return MainSlider.Maximum; }
            set { MainSlider.Maximum = value; }
        }

        public double DefaultValue
        {
            get { return (double)GetValue(DefaultValueProperty); }
            set { SetValue(DefaultValueProperty, value); }
        }

        // How ValueLabel shows the value (%, Hz, dB...)
        public CTSliderValueType ValueType
        {
            get { return (CTSliderValueType)GetValue(ValueTypeProperty); }
            set { SetValue(ValueTypeProperty, value); }
        }
        #endregion

        private void MainSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (ValueChanged != null) ValueChanged(this, e);
        }

        private void DefaultButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting the default goes through the inner slider, so its ValueChanged fires and the
            // owner sees the reset just like a drag. If the value already equals the default, no
            // event fires, and a default outside MinValue..MaxValue is clamped by the slider.
            Value = DefaultValue;
        }
    }
}
