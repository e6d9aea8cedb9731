/*
 * Keeps an on flag, a level and a level range for every THX effect, in arrays indexed by the
 * effect's enum value, and draws only the effect named by EffectMode. Each value setter and
 * InitializeNormalizer stores its value and then redraws at once through ShowEffectPage, so the
 * view follows the latest change even when another effect changed. Setting EffectMode alone does
 * not redraw, so a caller must call ShowEffectPage after it.
 */
using System.Windows;
using System.Windows.Controls;

namespace Meltazo
{
    /// <summary>
    /// Shows the picture of one THX effect (EffectMode) and its level; dimmed while the effect is off
    /// </summary>
    public partial class THXEffectControl : UserControl
    {
        // 1 - 5 are the THX effects (the mini view keeps the last one as this number)
        public enum THXEffectMode
        {
            THXEffectNone = 0,
            THXEffectSurround,
            THXEffectCrystalizer,
            THXEffectBass,
            THXEffectSmartVolume,
            THXEffectDialogPlus,
            THXEffectSpkConfig
        }

        #region Private members
        /// <summary>
        /// One slot per enum value, 0 through THXEffectSpkConfig (seven in all), so any
        /// THXEffectMode can index the arrays; the None and SpkConfig slots exist but are never
        /// drawn.
        /// </summary>
        private const int ModeCount = (int)THXEffectMode.THXEffectSpkConfig + 1;
        private bool[] EffectEnable = new bool[ModeCount];
        private double[] EffectLevel = new double[ModeCount];
        private double[] LevelMin = new double[ModeCount];
        private double[] LevelMax = new double[ModeCount];
        #endregion

        public THXEffectControl()
        {
            InitializeComponent();
            // Every range starts at 0 - 100, because LevelMin defaults to 0, until
            // InitializeNormalizer sets an effect's own range.
            for (int i = 0; i < ModeCount; i++) LevelMax[i] = 100;
        }

        public THXEffectMode EffectMode { get; set; }

        #region Effect values
        public bool SurroundEnable
        {
            get { return EffectEnable[(int)THXEffectMode.THXEffectSurround]; }
            set { SetEffectEnable(THXEffectMode.THXEffectSurround, value); }
        }

        public double SurroundLevel
        {
            get { return EffectLevel[(int)THXEffectMode.THXEffectSurround]; }
            set { SetEffectLevel(THXEffectMode.THXEffectSurround, value); }
        }

        public bool CrystalizerEnable
        {
            get { return EffectEnable[(int)THXEffectMode.THXEffectCrystalizer]; }
            set { SetEffectEnable(THXEffectMode.THXEffectCrystalizer, value); }
        }

        public double CrystalizerLevel
        {
            get { return EffectLevel[(int)THXEffectMode.THXEffectCrystalizer]; }
            set { SetEffectLevel(THXEffectMode.THXEffectCrystalizer, value); }
        }

        public bool XbassEnable
        {
            get { return EffectEnable[(int)THXEffectMode.THXEffectBass]; }
            set { SetEffectEnable(THXEffectMode.THXEffectBass, value); }
        }

        public double XbassLevel
        {
            get { return EffectLevel[(int)THXEffectMode.THXEffectBass]; }
            set { SetEffectLevel(THXEffectMode.THXEffectBass, value); }
        }

        public bool SmartVolumeEnable
        {
            get { return EffectEnable[(int)THXEffectMode.THXEffectSmartVolume]; }
            set { SetEffectEnable(THXEffectMode.THXEffectSmartVolume, value); }
        }

        public double SmartVolumeLevel
        {
            get { return EffectLevel[(int)THXEffectMode.THXEffectSmartVolume]; }
            set { SetEffectLevel(THXEffectMode.THXEffectSmartVolume, value); }
        }

        public bool DialogPlusEnable
        {
            get { return EffectEnable[(int)THXEffectMode.THXEffectDialogPlus]; }
            set { SetEffectEnable(THXEffectMode.THXEffectDialogPlus, value); }
        }

        public double DialogPlusLevel
        {
            get { return EffectLevel[(int)THXEffectMode.THXEffectDialogPlus]; }
            set { SetEffectLevel(THXEffectMode.THXEffectDialogPlus, value); }
        }
        #endregion

        #region Public methods
        // The range of the effect's slider, so that the level shows in proportion
        public void InitializeNormalizer(THXEffectMode AMode, double AMinValue, double AMaxValue)
        {
            LevelMin[(int)AMode] = AMinValue;
            LevelMax[(int)AMode] = AMaxValue;
            ShowEffectPage();
        }

        public void ShowEffectPage()
        {
            int i = (int)EffectMode;
            // None and SpkConfig have no picture or level, so the grid is hidden and nothing else
            // is updated.
            if (EffectMode == THXEffectMode.THXEffectNone || EffectMode == THXEffectMode.THXEffectSpkConfig)
            {
                gridTHXEffect.Visibility = Visibility.Hidden;
                return;
            }

            // The picture is the resource named "Image" plus the enum name, e.g.
            // ImageTHXEffectBass for THXEffectBass. It is looked up as a dynamic resource
            // reference, so the lookup follows resource changes.
            imgTHXEffect.SetResourceReference(Image.SourceProperty, "Image" + EffectMode.ToString());
            // Example: with a Bass range of 0 - 100 and level 25 the bar is a quarter full; with a
            // range of 50 - 100, level 75 fills half.
            pbarTHXEffectLevel.Minimum = LevelMin[i];
            pbarTHXEffectLevel.Maximum = LevelMax[i];
            pbarTHXEffectLevel.Value = EffectLevel[i];
            // An effect that is off still shows its level, drawn at 40% opacity.
            gridTHXEffect.Opacity = EffectEnable[i] ? 1.0 : 0.4;
            gridTHXEffect.Visibility = Visibility.Visible;
        }
        #endregion

        private void SetEffectEnable(THXEffectMode AMode, bool AEnable)
        {
            EffectEnable[(int)AMode] = AEnable;
            ShowEffectPage();
        }

        private void SetEffectLevel(THXEffectMode AMode, double ALevel)
        {
            EffectLevel[(int)AMode] = ALevel;
            ShowEffectPage();
        }
    }
}
