/*
 * Plays a sound that travels from a point to the listener, with an image that flies there and
 * shrinks. Play starts eased Canvas.Left/Top animations toward the listener's centred position and
 * starts a DispatcherTimer. Each tick steps a separate audio position by a fixed per-frame offset
 * and passes it to SetSource, so the audio path is linear while the image follows the cubic curve.
 * After mTotalFrames ticks the timer stops and the image is hidden.
 */
using System;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Meltazo.OpenalSound {
    class LaserSound : Sound {
        private ScaleTransform mParticleScaleTransform;
        private DoubleAnimation mParticleScaleAnimation;
        private DoubleAnimation mXAnimation;
        private DoubleAnimation mYAnimation;
        private CubicEase mCubicInOutEasingFunction;

        DispatcherTimer mParticleTimer;
        Point3D mParticlePos;
        Point3D mParticleSpeed;
        int mParticleFrame;
        int mTotalFrames;

        Image mSoundImage;

        public LaserSound(Image image, int index, String soundFile, int durationMS, Point3D listenerPos) : base(index, soundFile, listenerPos) {
            mSoundImage = image;
            mSoundImage.Visibility = Visibility.Hidden;

            mCubicInOutEasingFunction = new CubicEase();
            mCubicInOutEasingFunction.EasingMode = EasingMode.EaseInOut;

            mParticleScaleTransform = new ScaleTransform();
            mSoundImage.RenderTransform = mParticleScaleTransform;
            mParticleScaleTransform.CenterX = mSoundImage.Width / 2;
            mParticleScaleTransform.CenterY = mSoundImage.Height / 2;

            mParticleScaleAnimation = new DoubleAnimation(1, 0.1, new Duration(TimeSpan.FromMilliseconds(durationMS)));
            mParticleScaleAnimation.EasingFunction = mCubicInOutEasingFunction;

            mParticleTimer = new DispatcherTimer();
            mParticleTimer.Tick += ParticleTimer_Tick;
            // Both the interval and the frame count use integer division and are truncated; if
            // FRAME_PER_SEC were 60, the interval would be 16 ms and a 500 ms duration would give
            // 30 frames.
            mParticleTimer.Interval = new TimeSpan(0, 0, 0, 0, 1000 / FRAME_PER_SEC);
            mTotalFrames = durationMS * FRAME_PER_SEC / 1000;

            // Only a To value is given, so each run animates from the image's current Left/Top to
            // the listener's position, centred on the image.
            mXAnimation = new DoubleAnimation(mListenerPos.X - mSoundImage.Width / 2, new Duration(new TimeSpan(0, 0, 0, 0, durationMS)));
            mXAnimation.EasingFunction = mCubicInOutEasingFunction;

            mYAnimation = new DoubleAnimation(mListenerPos.Y - mSoundImage.Height / 2, new Duration(new TimeSpan(0, 0, 0, 0, durationMS)));
            mYAnimation.EasingFunction = mCubicInOutEasingFunction;
        }

        public override void Play(Point3D soundPos) {
            // Animated values override local ones, so the running animations are cleared first;
            // this lets the SetTop/SetLeft below take effect, and the new flight starts at the
            // sound's position.
            mSoundImage.BeginAnimation(Canvas.LeftProperty, null);
            mSoundImage.BeginAnimation(Canvas.TopProperty, null);

            mParticlePos = soundPos;
            mParticleFrame = mTotalFrames;
            // The per-frame step is chosen so that mTotalFrames ticks cover the whole offset:
            // sound (400,100), listener (100,100) and 30 frames give an X step of 10, and
            // subtracting it on each tick reaches X = 100.
            mParticleSpeed.X = (mParticlePos.X - mListenerPos.X) / mParticleFrame;
            mParticleSpeed.Y = (mParticlePos.Y - mListenerPos.Y) / mParticleFrame;
            // Z is stepped by -800 / frames and subtracted on each tick, so it rises by 800 in
            // total over the flight.
            mParticleSpeed.Z = -800.0 / mParticleFrame;

            Canvas.SetTop(mSoundImage, mParticlePos.Y - mSoundImage.Height / 2);
            Canvas.SetLeft(mSoundImage, mParticlePos.X - mSoundImage.Width / 2);

            mSoundImage.BeginAnimation(Canvas.LeftProperty, mXAnimation);
            mSoundImage.BeginAnimation(Canvas.TopProperty, mYAnimation);
            mParticleScaleTransform.BeginAnimation(ScaleTransform.ScaleXProperty, mParticleScaleAnimation);
            mParticleScaleTransform.BeginAnimation(ScaleTransform.ScaleYProperty, mParticleScaleAnimation);

            // The base starts playing at the original position before the first tick moves it.
            base.Play(mParticlePos);
            mSoundImage.Visibility = Visibility.Visible;
            mParticleTimer.Start();
        }

        private void ParticleTimer_Tick(Object sender, EventArgs e) {
            mParticlePos.X -= mParticleSpeed.X;
            mParticlePos.Y -= mParticleSpeed.Y;
            mParticlePos.Z -= mParticleSpeed.Z;


            base.SetSource(mParticlePos);

            mParticleFrame--;
            // The final tick also removes the Left/Top animations, so the image drops back to its
            // start position while hidden.
            if (mParticleFrame <= 0) {
                mParticleTimer.Stop();
                mSoundImage.Visibility = Visibility.Hidden;
                mSoundImage.BeginAnimation(Canvas.LeftProperty, null);
                mSoundImage.BeginAnimation(Canvas.TopProperty, null);
            }
        }
    }
}
