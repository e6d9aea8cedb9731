/*
 * Plays a positioned sound together with an image that grows and fades at the sound's canvas
 * point. The constructor builds the eased animations once. Each Play call centres the image on the
 * point, folds the point's planar offset from the listener into Z, passes the adjusted position to
 * the base Play, and restarts the fade and scale animations. When the scale animation completes,
 * the image is hidden until the next Play.
 */
using System;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Meltazo.OpenalSound {
    class ExplodeSound : Sound {
        private PowerEase mPowerEasingFunction;
        private DoubleAnimation mOpacityAnimation;

        private ScaleTransform mExplodeScaleTransform;
        private DoubleAnimation mExplodeScaleAnimation;

        Image mSoundImage;

        /// <summary>
        /// Length of the canvas diagonal, set in the constructor; for example, an 800x600 canvas
        /// gives 1000.
        /// </summary>
        double mMaxZ;

        public ExplodeSound(Image image, int index, String soundFile, int durationMS, Point3D listenerPos, Size canvasSize) : base(index, soundFile, listenerPos) {
            mSoundImage = image;
            mMaxZ = Math.Sqrt(Math.Pow(canvasSize.Width, 2) + Math.Pow(canvasSize.Height, 2));
            // One ease-out cubic curve is shared by the fade and the scale, so both slow toward
            // their end together.
            mPowerEasingFunction = new PowerEase();
            mPowerEasingFunction.EasingMode = EasingMode.EaseOut;
            mPowerEasingFunction.Power = 3;
            mOpacityAnimation = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromMilliseconds(durationMS)));
            mOpacityAnimation.EasingFunction = mPowerEasingFunction;

            mExplodeScaleTransform = new ScaleTransform();
            mSoundImage.RenderTransform = mExplodeScaleTransform;
            mExplodeScaleTransform.CenterX = mSoundImage.Width / 2;
            mExplodeScaleTransform.CenterY = mSoundImage.Height / 2;

            // Scales from 0.1 to 4 over the same duration as the fade; the transform is centred on
            // the image, so the image grows in place.
            mExplodeScaleAnimation = new DoubleAnimation(0.1, 4, new Duration(TimeSpan.FromMilliseconds(durationMS)));
            mExplodeScaleAnimation.EasingFunction = mPowerEasingFunction;
            mExplodeScaleTransform.BeginAnimation(ScaleTransform.ScaleXProperty, mExplodeScaleAnimation);
            // Hides the image once the scale run finishes, so it does not stay on screen at zero
            // opacity and full scale.
            mExplodeScaleAnimation.Completed += (s1, e1) => { mSoundImage.Visibility = Visibility.Hidden; };
        }

        public override void Play(Point3D soundPos) {
            Canvas.SetTop(mSoundImage, soundPos.Y - mSoundImage.Height / 2);
            Canvas.SetLeft(mSoundImage, soundPos.X - mSoundImage.Width / 2);
            soundPos.Z = Math.Sqrt(Math.Pow(soundPos.X, 2) + Math.Pow(soundPos.Y, 2));

            // Z becomes the planar distance from the listener, and is negative when the sound sits
            // above the listener on the canvas (smaller Y); for example, listener (100,100) and
            // sound (130,60) give offset (30,-40) and Z = -50.
            Point p = new Point(soundPos.X, soundPos.Y);
            p.X = p.X - mListenerPos.X;
            p.Y = p.Y - mListenerPos.Y;

            soundPos.Z = Math.Sqrt(Math.Pow(p.X, 2) + Math.Pow(p.Y, 2));
            if (p.Y < 0)
                soundPos.Z *= -1;

            base.Play(soundPos);
            mSoundImage.Visibility = Visibility.Visible;
            // Restarting the animations on every Play resets the image to full opacity and 0.1
            // scale, so a repeated Play restarts the burst.
            mSoundImage.BeginAnimation(Image.OpacityProperty, mOpacityAnimation);
            mExplodeScaleTransform.BeginAnimation(ScaleTransform.ScaleXProperty, mExplodeScaleAnimation);
            mExplodeScaleTransform.BeginAnimation(ScaleTransform.ScaleYProperty, mExplodeScaleAnimation);
        }
    }
}
