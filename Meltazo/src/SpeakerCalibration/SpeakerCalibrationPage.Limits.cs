/*
 * Holds static bounds, defaults and step sizes for level and distance, shared by every page
 * instance, plus two parameterless delegate types.
 */
using System;
using System.Windows.Controls;
using System.Timers;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Media.Animation;

namespace Meltazo
{
    public partial class SpeakerCalibrationPage : Page
    {
        /// <summary>
        /// Level spans -20 to 20 with default 0, so a step of 1 gives 40 steps across the range.
        /// </summary>
        private static double m_dMaxLevel = 20;
        private static double m_dMinLevel = -20;
        private static double m_dDefaultLevelValue = 0;
        private static double m_dLevelLargeChange = 1;

        /// <summary>
        /// Distance spans 0.7 to 2.4, so a 0.1 step gives 17 steps; the default of 2 is public,
        /// unlike these bounds.
        /// </summary>
        private static double m_dMinDistance = 0.7;
        private static double m_dMaxDistance = 2.4;
        public static double m_dDefaultDistanceValue = 2;
        private static double m_dDistanceLargeChange = 0.1;
        private static double TopTimes = 1;

            #region Event Handler
            public delegate void FrameUpdatedEventHandler();

            /// <summary>
            /// The delegate to update the attributes in GUI when testing.
            /// </summary>
            private delegate void changeImageDelegate();
            #endregion Event Handler
        }
}
