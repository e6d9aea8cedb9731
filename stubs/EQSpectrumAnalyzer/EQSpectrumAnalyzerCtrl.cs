// Stands in for Creative's EQSpectrumAnalyzer control: it captures no audio, so its bars stay at rest level.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;

namespace EQSpectrumAnalyzer
{
    public class EQSpectrumAnalyzerCtrl : UserControl
    {
        private const int BarCount = 10;
        private const double RestHeight = 4;

        private readonly UniformGrid Bars = new UniformGrid { Rows = 1 };

        public EQSpectrumAnalyzerCtrl()
        {
            for (int i = 0; i < BarCount; i++)
                Bars.Children.Add(new Rectangle { Fill = Brushes.SteelBlue, Margin = new Thickness(1, 0, 1, 0), VerticalAlignment = VerticalAlignment.Bottom });
            Content = Bars;
            ResetEQ();
        }

        public bool ControlEnabled
        {
            get { return IsEnabled; }
            set
            {
                IsEnabled = value;
                Bars.Opacity = value ? 1.0 : 0.4;
            }
        }

        public void ResetEQ()
        {
            foreach (Rectangle bar in Bars.Children)
                bar.Height = RestHeight;
        }

        public void StartStopPlaying(bool APlay)
        {
            if (!APlay)
                ResetEQ();
        }
    }
}
