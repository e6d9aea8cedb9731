using System.Windows.Input;
using Xunit;

namespace Meltazo.Tests
{
    public class SupportTests
    {
        // The hot key dialog shows the keys typed into a row (HotKeyDialog.TextBox_PreviewKeyDown stores them so).
        [Fact]
        public void HotKeyRowShowsTypedKeySequence()
        {
            HotKeyObject row = new HotKeyObject(0, new HotKeyInfo() { TaskID = HotKeyTask.ScoutModeOn });

            row.HotKeyModifierKey = 2u | 4u;    // MOD_CONTROL | MOD_SHIFT
            row.HotKeyVirtualKey = (uint)(int)Key.F5;

            Assert.Equal("Ctrl + Shift + F5", row.HotKeySequence);
        }
    }
}
