/*
 * Hosts a native media player that draws video into this window's handle and plays one media file
 * to a chosen audio endpoint. The player object is built in the constructor but initialized only
 * once the window has a handle, either on load or on the first Play; a file name and endpoint
 * given earlier are stored and applied then. Native playback events update the active flag read by
 * CTSingleMediaPlayerMgr and are passed on to handlers added through RegisterLordaVioCallback. The
 * window sits at an offset from the main window, and video is hidden by shrinking its rectangle to
 * zero.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.IO;

namespace Meltazo
{
    /// <summary>
    /// Interaction logic for LordaVioWindow.xaml
    /// </summary>
    public partial class LordaVioWindow : Window
    {
        
        // Media Player 
        private LordaVio CTMPlayer = null;

        // Media Player render area 
        int nPlayerWidth;
        /// <summary>
        /// Render size in device pixels, reused by SetWindowSizeToZero to restore the video
        /// rectangle.
        /// </summary>
        int nPlayerHeight;

        // Window position
        double nOffsetLeft = 0;
        /// <summary>
        /// Offset of this window from the main window's top-left corner, in the same units as
        /// Window.Left and Top.
        /// </summary>
        double nOffsetTop = 0;

        // Media file name
        string MediaFilename;

        // Endpoint ID for playback
        string PlaybackEndpointID;

        bool HasInitialized = false;

        // Manual or Auto Show/hide
        bool _manualshow = true;
        public bool ManualShow
        {
            get
            {
                return _manualshow;
            }
            set
            {
                _manualshow = value;
            }
        }

        /// <summary>
        /// True from a started or paused event until a stopped or completed event; progress events
        /// leave it unchanged.
        /// </summary>
        private bool _IsPlayerActive = false;
        public bool IsPlayerActive
        {
            get
            {
                return _IsPlayerActive;
            }
        }

        public LordaVioWindow()
        {
            InitializeComponent();

            // Initial size in device-independent units; InitializePlayer converts the loaded size
            // to device pixels.
            this.Width = 398;
            this.Height = 225;
            try
            {
                CTMPlayer = new LordaVio();
            }
            catch
            {
                CTMPlayer = null;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if ( ManualShow ) Hide();
            
            // The player is initialized once the window has loaded, so that its
            // event callback cannot arrive before initialization has returned.
            InitializePlayer();
        }

        private bool InitializePlayer()
        {
            if (!HasInitialized && CTMPlayer != null)
            {
                // Media Player render window 
                IntPtr hWnd = new WindowInteropHelper(this).Handle;
                try
                {
                
                    // Media Player render window 
                    Matrix m = PresentationSource.FromVisual(Application.Current.MainWindow).CompositionTarget.TransformToDevice;
                    double dpiFactorX = m.M11;
                    double dpiFactorY = m.M22;
                    // TransformToDevice carries the DPI scale, so at 150% scaling a width of 398
                    // gives M11 1.5 and 597 device pixels; the cast drops fractions.
                    nPlayerWidth = (int)(ActualWidth * dpiFactorX);
                    nPlayerHeight = (int)(ActualHeight * dpiFactorY);
                    if (CTMPlayer.Init(hWnd, 0, 0, nPlayerWidth, nPlayerHeight))
                    {
                        HasInitialized = true;
                        // The callback, endpoint and pending file are applied only after Init
                        // succeeds; on failure HasInitialized stays false and a later call tries
                        // again.
                        CTMPlayer.RegisterCallback(OnLordaVioEvent);
                        CTMPlayer.SetEndpointID(PlaybackEndpointID);
                        // MediaFilename stays null until OpenURL is called, and File.Exists
                        // returns false for null, so no file is opened then.
                        if (MediaFilename != "" && File.Exists(MediaFilename))
                            CTMPlayer.OpenURL(MediaFilename);                    }
                }
                catch
                {
                }
            }
            return HasInitialized;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            if (HasInitialized)
            {
                CTMPlayer.ShutDown();
                CTMPlayer = null;
            }
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (HasInitialized)
            {
                Matrix m = PresentationSource.FromVisual(Application.Current.MainWindow).CompositionTarget.TransformToDevice;
                double dpiFactorX = m.M11;
                double dpiFactorY = m.M22;
                // Recomputes the device-pixel video rectangle from the requested Width and Height
                // rather than the actual size.
                nPlayerWidth = (int)(Width * dpiFactorX);
                nPlayerHeight = (int)(Height * dpiFactorY);
                CTMPlayer.SetVideoPosition(0, 0, nPlayerWidth, nPlayerHeight);
            }
        }
        public void SetEndpointID(string AEndpointID)
        {
            PlaybackEndpointID = AEndpointID;
            // Before initialization the endpoint is only stored; afterwards the current file is
            // reopened so the new endpoint applies to it.
            if (HasInitialized)
            {
                CTMPlayer.SetEndpointID(AEndpointID);
                OpenURL(MediaFilename);
            }
        }

        public void SetPlayerRelativePoint(double ALeft, double ATop)
        {
            nOffsetLeft = ALeft;
            nOffsetTop = ATop;
            UpdatePosition();
        }

        public void UpdatePosition()
        {
            try
            {
                // Throws when there is no main window; the exception is ignored and the position
                // stays unchanged.
                Left = Application.Current.MainWindow.Left + nOffsetLeft;
                Top = Application.Current.MainWindow.Top + nOffsetTop;
            }
            catch { }
        }

        public void SetPlayerSize(double AWidth, double AHeight)
        {
        }

        public bool RegisterLordaVioCallback(MalLordaVioEventDelegate ACallbackHandle)
        {
            LordaVioCallback += ACallbackHandle;
            return true;
        }

        public bool UnRegisterLordaVioCallback(MalLordaVioEventDelegate ACallbackHandle)
        {
            LordaVioCallback -= ACallbackHandle;
            return true;
        }

        /// <summary>
        /// Multicast event fed by OnLordaVioEvent; the Register and UnRegister methods add and
        /// remove handlers and always report success.
        /// </summary>
        private event MalLordaVioEventDelegate LordaVioCallback;

        private void OnLordaVioEvent(LordaVioEventType eventType, uint uEventData)
        {
            // The cast keeps the numeric value, so this mapping relies on both event enums
            // numbering their members alike.
            MalLordaVioEventType EventType = (MalLordaVioEventType)eventType;
            switch (EventType)
            {
                case MalLordaVioEventType.PlaybackStarted: _IsPlayerActive = true; break;
                case MalLordaVioEventType.PlaybackStopped: _IsPlayerActive = false; break;
                case MalLordaVioEventType.PlaybackPaused: _IsPlayerActive = true; break;
                case MalLordaVioEventType.PlaybackCompleted: _IsPlayerActive = false; break;
                case MalLordaVioEventType.PlaybackProgress: break;
            }
            if (LordaVioCallback != null)
                LordaVioCallback(EventType, uEventData);
        }


        public bool OpenURL(string AFilename)
        {
            if (HasInitialized)
            {
                // The name is stored even when the file is missing, so InitializePlayer or
                // SetEndpointID may try it again later; a missing file gives false.
                MediaFilename = AFilename;
                return File.Exists(AFilename) && CTMPlayer.OpenURL(AFilename);
            }
            else
            {
                MediaFilename = AFilename;
                return File.Exists(AFilename);
            }
        }

        public void Play()
        {
            // Show gives the window a handle before InitializePlayer runs; once the player is
            // initialized and ManualShow is set, visibility is left to the caller.
            if ( !HasInitialized || !ManualShow )
                Show();
            if (!InitializePlayer())     // the first play comes before Window_Loaded; the shown window has its handle
            {
                Hide();     // no usable player: the callers hear that nothing plays
                OnLordaVioEvent(LordaVioEventType.PlaybackStopped, 0);
                return;
            }
            // Restores the full video rectangle that Stop shrank to zero before playback resumes.
            SetWindowSizeToZero(true);
            CTMPlayer.Play();
        }

        public void Stop()
        {
            if (HasInitialized)
            {
                CTMPlayer.Stop();
                // Stop collapses the video rectangle to zero and hides the window; Play later
                // restores the rectangle.
                SetWindowSizeToZero(false);
                Hide();
            }
        }
        
        public void Pause()
        {
            if (HasInitialized)
            {
                CTMPlayer.Pause();
            }
        }

        public void SetWindowSizeToZero(bool ARestore)
        {
            // True restores the stored device-pixel rectangle and false collapses it to zero size;
            // it calls the player directly, so callers need an initialized player.
            if (ARestore)
                CTMPlayer.SetVideoPosition(0, 0, nPlayerWidth, nPlayerHeight);
            else
                CTMPlayer.SetVideoPosition(0, 0, 0, 0); 
        }

    }
}
