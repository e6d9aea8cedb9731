/*
 * Plays sounds placed in 3D through a native OpenAL helper library, and animates images on a WPF
 * canvas for a sound that circles the listener. The first Sound constructed initializes the
 * library, and a static count rises with each construction and falls with each Unload. The library
 * shuts down when that count returns to zero. Positions are truncated to int and have Y reflected
 * about the listener before they reach the library. CircularSound adds a timer, 30 ticks a second,
 * that moves the source around the listener in the X-Z plane over a set duration, while a
 * storyboard moves and scales its images over the same time.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Media.Media3D;

namespace Meltazo.OpenalSound
{
    /// <summary>
    /// Base sound with one native sound index and one file, and a listener position fixed at
    /// construction; construction and Unload maintain the shared stream count that brackets the
    /// library's initialization and shutdown.
    /// </summary>
    class Sound
    {
        
        internal const string OpenalUtilsLib = "OpenalUtils.dll";

        /// <summary>
        /// Cdecl exports of the helper library; strings are passed as ANSI, and every caller here
        /// ignores the bool results.
        /// </summary>
        [DllImport(OpenalUtilsLib, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern bool InitializeOpenAL();


        [DllImport(OpenalUtilsLib, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern bool ShutdownOpenAL();

        [DllImport(OpenalUtilsLib, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern bool SetListener(int x, int y, int z);

        [DllImport(OpenalUtilsLib, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern bool SetSource(int index, int x, int y, int z);

        [DllImport(OpenalUtilsLib, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern bool PlaySound(int index, string szFilename, bool bLoop);

        [DllImport(OpenalUtilsLib, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern bool StopSound(int index);

        [DllImport(OpenalUtilsLib, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern bool SetScaleFactor(float factor);


        protected int mSoundIndex;
        protected string mSoundFile;
        protected Point3D mListenerPos;
        /// <summary>
        /// Sets the rate of CircularSound's timer; the tick interval is 1000 / 30 in integer math,
        /// which is 33 ms.
        /// </summary>
        protected static int FRAME_PER_SEC = 30;
        /// <summary>
        /// Shared by all Sound instances, subclasses included; 0 means the library is not
        /// initialized.
        /// </summary>
        protected static int mStreamCount = 0;

        public Sound(int index, string soundFile, Point3D listenerPos)
        {
            mSoundIndex = index;
            mSoundFile = soundFile;
            mListenerPos = listenerPos;
            // Only the first live sound initializes the library. Once Unload brings the count back
            // to 0, the next construction initializes it again.
            if (mStreamCount == 0)
            {
                InitializeOpenAL();
                SetScaleFactor(0.016f);
            }
            mStreamCount++;
			Util.PrintDebug("Sound " + mStreamCount, "Sound");
            // Coordinates are truncated to int for the native calls, here and in SetSource.
            SetListener((int)listenerPos.X, (int)listenerPos.Y, (int)listenerPos.Z);
        }

        public virtual void Play(Point3D soundPos)
        {
            SetSource(soundPos);
            PlaySound(mSoundIndex, mSoundFile, false);
        }

        public virtual void Stop()
        {
            StopSound(mSoundIndex);
        }

        public virtual void SetSource(Point3D soundPos)
        {
            // Reflects Y about the listener: listener Y 300 and source Y 100 give 500. soundPos is
            // a struct copy, so the caller's point is unchanged.
            soundPos.Y = mListenerPos.Y * 2 - soundPos.Y;
            SetSource(mSoundIndex, (int)soundPos.X, (int)soundPos.Y, (int)soundPos.Z);
        }

        public virtual void Unload()
        {
            // An Unload beyond the number of constructions only logs. The call that brings the
            // count to 0 shuts the library down for all sounds.
            if (mStreamCount <= 0)
                Util.PrintDebug("Unloading stream when streamCount has reached 0", "Sound");
            else
            {
                mStreamCount--;
                Util.PrintDebug("Unload " + mStreamCount, "Sound");
                if (mStreamCount == 0)
                    ShutdownOpenAL();
            }
        }
    }

    /// <summary>
    /// Circles a sound once around the listener over durationMS, while a storyboard moves its
    /// images across and back and pulses their size.
    /// </summary>
    class CircularSound : Sound
    {
        DispatcherTimer mTimer;

        double mAnglePerFrame;
        double mRadius;

        ScaleTransform[] mScaleTransforms;
        DoubleAnimation[] mScaleXAnimations;
        DoubleAnimation[] mScaleXAnimations2;
        DoubleAnimation[] mScaleYAnimations;
        DoubleAnimation[] mScaleYAnimations2;
        DoubleAnimation[] mXAnimations;
        CubicEase mCubicInOutEasingFunction;
        Storyboard mStoryboard;
        Point3D mSoundPos;
        Image[] mSoundImages;
        int mSize;

        double mDurationMS;
        DateTime mStartTime;

        /// <summary>
        /// Each image i is delayed by i * 200 ms. Its scale shrinks to 0.3 over durationMS / 4 and
        /// returns, then from durationMS / 2 grows to 1.7 and returns, while Canvas.Left moves to
        /// the target over durationMS / 2 and back. With 4000 ms, image 1 shrinks from 200 to 1200
        /// ms, recovers by 2200, grows until 3200 and is back at 4200.
        /// </summary>
        public CircularSound(Image[] images, int index, string soundFile, int durationMS, Point3D listenerPos)
            : base(index, soundFile, listenerPos)
        {
            mSoundImages = images;
            mSize = mSoundImages.Length;
            double FRAME_DURATION_MS = 1000d / FRAME_PER_SEC;

            mAnglePerFrame = 2 * Math.PI / (durationMS / FRAME_DURATION_MS);
            mDurationMS = durationMS;

            mCubicInOutEasingFunction = new CubicEase();
            mCubicInOutEasingFunction.EasingMode = EasingMode.EaseInOut;

            mStoryboard = new Storyboard();

            mScaleTransforms = new ScaleTransform[mSize];
            mScaleXAnimations = new DoubleAnimation[mSize];
            mScaleYAnimations = new DoubleAnimation[mSize];
            mScaleXAnimations2 = new DoubleAnimation[mSize];
            mScaleYAnimations2 = new DoubleAnimation[mSize];
            mXAnimations = new DoubleAnimation[mSize];

            for (int i = 0; i < mSize; i++)
            {
                // Images stay hidden until Play.
                mSoundImages[i].Visibility = Visibility.Hidden;

                mScaleTransforms[i] = new ScaleTransform();
                // The scale animations target RenderTransform.ScaleX and ScaleY, so this transform
                // must be set on the image; centring it makes the image scale in place.
                mSoundImages[i].RenderTransform = mScaleTransforms[i];
                mScaleTransforms[i].CenterX = mSoundImages[i].Width / 2;
                mScaleTransforms[i].CenterY = mSoundImages[i].Height / 2;

                mScaleXAnimations[i] = new DoubleAnimation(1.0, 0.3, new Duration(TimeSpan.FromMilliseconds(mDurationMS / 4)));
                mScaleXAnimations[i].BeginTime = TimeSpan.FromMilliseconds(i * 200);
                mScaleXAnimations[i].AutoReverse = true;
                mScaleXAnimations[i].EasingFunction = mCubicInOutEasingFunction;
                mScaleYAnimations[i] = new DoubleAnimation(1.0, 0.3, new Duration(TimeSpan.FromMilliseconds(mDurationMS / 4)));
                mScaleYAnimations[i].BeginTime = TimeSpan.FromMilliseconds(i * 200);
                mScaleYAnimations[i].AutoReverse = true;
                mScaleYAnimations[i].EasingFunction = mCubicInOutEasingFunction;

                mScaleXAnimations2[i] = new DoubleAnimation(1.0, 1.7, new Duration(TimeSpan.FromMilliseconds(mDurationMS / 4)));
                mScaleXAnimations2[i].BeginTime = TimeSpan.FromMilliseconds(mDurationMS / 2) + TimeSpan.FromMilliseconds(i * 200);
                mScaleXAnimations2[i].AutoReverse = true;
                mScaleXAnimations2[i].EasingFunction = mCubicInOutEasingFunction;
                mScaleYAnimations2[i] = new DoubleAnimation(1.0, 1.7, new Duration(TimeSpan.FromMilliseconds(mDurationMS / 4)));
                mScaleYAnimations2[i].BeginTime = TimeSpan.FromMilliseconds(mDurationMS / 2) + TimeSpan.FromMilliseconds(i * 200);
                mScaleYAnimations2[i].AutoReverse = true;
                mScaleYAnimations2[i].EasingFunction = mCubicInOutEasingFunction;

                // No From or To is set yet: Play sets To for each run, and the animation starts
                // from the image's current Left.
                mXAnimations[i] = new DoubleAnimation();
                mXAnimations[i].Duration = new Duration(TimeSpan.FromMilliseconds(mDurationMS / 2));
                mXAnimations[i].BeginTime = TimeSpan.FromMilliseconds(i * 200);
                mXAnimations[i].AutoReverse = true;
                mXAnimations[i].EasingFunction = mCubicInOutEasingFunction;
                mStoryboard.Children.Add(mXAnimations[i]);
                Storyboard.SetTargetProperty(mXAnimations[i], new PropertyPath(Canvas.LeftProperty));
                Storyboard.SetTarget(mXAnimations[i], mSoundImages[i]);

                mStoryboard.Children.Add(mScaleXAnimations[i]);
                Storyboard.SetTargetProperty(mScaleXAnimations[i], new PropertyPath("RenderTransform.ScaleX"));
                Storyboard.SetTarget(mScaleXAnimations[i], mSoundImages[i]);
                mStoryboard.Children.Add(mScaleYAnimations[i]);
                Storyboard.SetTargetProperty(mScaleYAnimations[i], new PropertyPath("RenderTransform.ScaleY"));
                Storyboard.SetTarget(mScaleYAnimations[i], mSoundImages[i]);

                mStoryboard.Children.Add(mScaleXAnimations2[i]);
                Storyboard.SetTargetProperty(mScaleXAnimations2[i], new PropertyPath("RenderTransform.ScaleX"));
                Storyboard.SetTarget(mScaleXAnimations2[i], mSoundImages[i]);
                mStoryboard.Children.Add(mScaleYAnimations2[i]);
                Storyboard.SetTargetProperty(mScaleYAnimations2[i], new PropertyPath("RenderTransform.ScaleY"));
                Storyboard.SetTarget(mScaleYAnimations2[i], mSoundImages[i]);

            }

            // Ticks on the UI dispatcher, and only Play starts it.
            mTimer = new DispatcherTimer();
            mTimer.Tick += new EventHandler(Timer_Tick);
            mTimer.Interval = TimeSpan.FromMilliseconds(1000 / FRAME_PER_SEC);
        }

        public override void Play(Point3D soundPos)
        {
            mSoundPos = soundPos;

            // mRadius is the signed X offset from the listener; the Y and Z offsets do not enter
            // it.
            mRadius = soundPos.X - mListenerPos.X;
            double forwardXTarget;
            // Both branches give the sound's X reflected about the listener, 2 * listener X -
            // sound X: listener 400 and sound 250 give 550. The image's X animation reaches it at
            // half the duration, and the circling source passes the same X at that time.
            if (mSoundPos.X < mListenerPos.X)
                forwardXTarget = mListenerPos.X + (mListenerPos.X - mSoundPos.X);
            else
                forwardXTarget = mListenerPos.X - (mSoundPos.X - mListenerPos.X);

            double forwardYTarget;
            if (mSoundPos.Y < mListenerPos.Y)
                forwardYTarget = mListenerPos.Y + (mListenerPos.Y - mSoundPos.Y);
            else
                forwardYTarget = mListenerPos.Y - (mSoundPos.Y - mListenerPos.Y);

            // Images are centred on the sound's position before the storyboard starts.
            for (int i = 0; i < mSize; i++)
            {
                Canvas.SetTop(mSoundImages[i], mSoundPos.Y - mSoundImages[i].Height / 2);
                Canvas.SetLeft(mSoundImages[i], mSoundPos.X - mSoundImages[i].Width / 2);
                mXAnimations[i].To = forwardXTarget - mSoundImages[i].Width / 2;

                mSoundImages[i].Visibility = Visibility.Visible;
            }
            mStoryboard.Begin();

            base.Play(soundPos);

            // The start time is taken after the storyboard and the sound begin, and Timer_Tick
            // measures the circle from it.
            mStartTime = DateTime.Now;
            mTimer.Start();
        }

        public override void Stop()
        {
            mTimer.Stop();      // the source stops circling, and its images go, with the sound
            for (int i = 0; i < mSize; i++)
                mSoundImages[i].Visibility = Visibility.Hidden;
            base.Stop();
        }

        public override void Unload()
        {
            mTimer.Stop();      // no SetSource after the library is shut down
            base.Unload();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            TimeSpan elapsedTime = DateTime.Now.Subtract(mStartTime);

            // The angle runs from 0 to -2π over durationMS, giving X = cos(angle) * radius +
            // listener X and Z = sin(angle) * radius. With radius -150, a quarter of the way
            // through (angle -π/2) X is at the listener and Z is 150; at half, X is listener X +
            // 150 and Z is 0. Y stays as given to Play.
            double angle = elapsedTime.TotalMilliseconds / mDurationMS * -2 * Math.PI;

            mSoundPos.X = Math.Cos(angle) * mRadius + mListenerPos.X;
            mSoundPos.Z = Math.Sin(angle) * mRadius;
            // mSoundPos is passed by value, so the Y reflection in SetSource does not build up
            // across ticks.
            base.SetSource(mSoundPos);

            // The last tick can land slightly past durationMS, and its position has already been
            // set above.
            if (elapsedTime.TotalMilliseconds >= mDurationMS)
            {
                mTimer.Stop();
                for (int i = 0; i < mSize; i++)
                {
                    mSoundImages[i].Visibility = Visibility.Hidden;
                    // Clearing the animations returns Left and Top to the local values set in
                    // Play.
                    mSoundImages[i].BeginAnimation(Canvas.LeftProperty, null);
                    mSoundImages[i].BeginAnimation(Canvas.TopProperty, null);
                }
            }
        }
    }
}
