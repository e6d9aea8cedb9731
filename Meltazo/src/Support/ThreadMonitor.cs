/*
 * Process-wide lock on one shared private object through Monitor. Every Enter, and every TryEnter
 * that returns true, must be matched by Exit on the same thread.
 */
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using System.Windows.Threading;
using System.Threading;

namespace Meltazo
{
    // thread safe monitor, used to replace 'lock'
    internal static class ThreadMonitor
    {
        static object MonitorObj = new object();
        public static void Enter() { Monitor.Enter(MonitorObj); }
        /// <summary>
        /// Returns false if the lock is not taken within timeOut milliseconds, and Exit must not be
        /// called in that case.
        /// </summary>
        public static bool TryEnter(int timeOut) { return Monitor.TryEnter(MonitorObj, timeOut); }
        public static void Exit() { Monitor.Exit(MonitorObj); }
    }


}
