/*
 * A thin window around one THXEffectControl: the Set methods forward each effect's values to it,
 * and SetWindowPosition lays the window over a given screen area. ShowWithTHXEffect picks the
 * effect, redraws it and shows the window at full opacity. HideWithAnimation fades the window out
 * over 300 ms and hides it only if the fade ran to its end.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Meltazo
{
    /// <summary>
    /// Borderless window laid over the THX demo area, showing the THX effect under the mouse or focus
    /// </summary>
    public partial class THXEffectWindow : Window
    {
        public THXEffectWindow()
        {
            InitializeComponent();
        }

        #region Effect values
        public void InitializeNormalizer(THXEffectControl.THXEffectMode AMode, double AMinValue, double AMaxValue)
        {
            ctrlTHXEffect.InitializeNormalizer(AMode, AMinValue, AMaxValue);
        }

        public void SetSurroundEnable(bool AEnable) { ctrlTHXEffect.SurroundEnable = AEnable; }
        public void SetSurroundLevel(double ALevel) { ctrlTHXEffect.SurroundLevel = ALevel; }
        public void SetCrystalizerEnable(bool AEnable) { ctrlTHXEffect.CrystalizerEnable = AEnable; }
        public void SetCrystalizerLevel(double ALevel) { ctrlTHXEffect.CrystalizerLevel = ALevel; }
        public void SetXbassEnable(bool AEnable) { ctrlTHXEffect.XbassEnable = AEnable; }
        public void SetXbassLevel(double ALevel) { ctrlTHXEffect.XbassLevel = ALevel; }
        public void SetSmartVolumeEnable(bool AEnable) { ctrlTHXEffect.SmartVolumeEnable = AEnable; }
        public void SetSmartVolumeLevel(double ALevel) { ctrlTHXEffect.SmartVolumeLevel = ALevel; }
        public void SetDialogPlusEnable(bool AEnable) { ctrlTHXEffect.DialogPlusEnable = AEnable; }
        public void SetDialogPlusLevel(double ALevel) { ctrlTHXEffect.DialogPlusLevel = ALevel; }
        #endregion

        #region Show and hide
        // Screen position and size of the area the window covers
        public void SetWindowPosition(double ALeft, double ATop, double AWidth, double AHeight)
        {
            Left = ALeft;
            Top = ATop;
            Width = AWidth;
            Height = AHeight;
        }

        public void ShowWithTHXEffect(THXEffectControl.THXEffectMode AMode)
        {
            ctrlTHXEffect.EffectMode = AMode;
            // Setting EffectMode does not redraw on its own, so the redraw has to be asked for
            // here.
            ctrlTHXEffect.ShowEffectPage();

            // Passing null removes any running fade, so the local Opacity of 1 takes effect;
            // otherwise the animation's value would keep overriding it.
            BeginAnimation(OpacityProperty, null);
            Opacity = 1;
            Show();
        }

        public void HideWithAnimation()
        {
            DoubleAnimation FadeOut = new DoubleAnimation(0, new Duration(TimeSpan.FromMilliseconds(300)));
            // A ShowWithTHXEffect during the fade takes the animation away: then the window stays
            FadeOut.Completed += (sender, e) => { if (Opacity == 0) Hide(); };
            BeginAnimation(OpacityProperty, FadeOut);
        }
        #endregion
    }
}
