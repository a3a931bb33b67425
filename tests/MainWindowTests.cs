/*
 * These tests check MainWindow's menus, clear button and options window, and the font-name
 * converter. Each WPF test builds a new MainWindow on its own STA thread through RunSta and raises
 * routed click events straight on its controls. OpenOptions shows the window and clicks the
 * serial-port menu, then finds the options window among the windows MainWindow owns. The first
 * test sets the static settings before it builds the window, so it passes only if those values
 * reach the combo boxes once the options window opens.
 */
using System;
using System.Globalization;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Xunit;
using White_Monitor_1._0;

namespace SerialMonitor.Tests
{
    // MainWindow's flags are static, so every test that touches them stays in this one class.
    public class MainWindowTests
    {
        // WPF needs an STA thread: runs the body on one and rethrows what it threw.
        private static void RunSta(Action body)
        {
            // Set on the worker thread and read only after Join, which makes the write visible to
            // the calling thread.
            Exception failure = null;
            var thread = new Thread(() =>
            {
                try { body(); }
                catch (Exception e) { failure = e; }
                finally { Dispatcher.CurrentDispatcher.InvokeShutdown(); }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            // Rethrowing through ExceptionDispatchInfo keeps the stack trace from the STA thread,
            // so xUnit reports the line that failed.
            if (failure != null) ExceptionDispatchInfo.Capture(failure).Throw();
        }

        private static void Click(UIElement element, RoutedEvent clickEvent)
        {
            // RaiseEvent runs the Click handlers directly, with no mouse or keyboard input.
            element.RaiseEvent(new RoutedEventArgs(clickEvent));
        }

        private static OptionsWindow OpenOptions(MainWindow main)
        {
            main.Show();
            Click(main.Menu_SerialPort, MenuItem.ClickEvent);
            // Assert.Single fails if the click opened no options window or more than one.
            return Assert.IsType<OptionsWindow>(Assert.Single(main.OwnedWindows));
        }

        [Fact]
        public void SerialPortMenu_OpensOptionsWithCurrentSettings_AndChoicesChangeThem()
        {
            RunSta(() =>
            {
                // Parity and stop bits are list indexes: pt 2 is the third parity item, "Even",
                // and sbits 1 is the second stop-bits item, "OnePointFive".
                MainWindow.bits = 7;
                MainWindow.pt = 2;
                MainWindow.sbits = 1;
                var main = new MainWindow();
                var options = OpenOptions(main);

                Assert.Equal("7", options.Comb_DataBits.SelectedItem);
                Assert.Equal("Even", options.Comb_Parity.SelectedItem);
                Assert.Equal("OnePointFive", options.Comb_StopBits.SelectedItem);

                // Setting SelectedItem raises SelectionChanged at once, so the asserts below see
                // "5" as 5, "Space" as index 4 and "Two" as index 2.
                options.Comb_DataBits.SelectedItem = "5";
                options.Comb_Parity.SelectedItem = "Space";
                options.Comb_StopBits.SelectedItem = "Two";
                Assert.Equal(5, MainWindow.bits);
                Assert.Equal(4, MainWindow.pt);
                Assert.Equal(2, MainWindow.sbits);

                main.Close();
            });
        }

        [Fact]
        public void ClearButton_EmptiesReceivedData()
        {
            RunSta(() =>
            {
                var main = new MainWindow();
                main.Text_ReceiveData.Text = "received";
                Click(main.Button_ClearScreen, Button.ClickEvent);
                Assert.Equal("", main.Text_ReceiveData.Text);
            });
        }

        [Fact]
        public void ZoomMenus_StepFontSize_AndStopAtUpperBound()
        {
            RunSta(() =>
            {
                var main = new MainWindow();
                // 1000 is the upper bound: zooming in leaves it at 1000, zooming out steps to 999,
                // and zooming in again returns to 1000.
                main.Text_ReceiveData.FontSize = 1000;
                Click(main.Menu_ZoomIn, MenuItem.ClickEvent);
                Assert.Equal(1000, main.Text_ReceiveData.FontSize);
                Click(main.Menu_ZoomOut, MenuItem.ClickEvent);
                Assert.Equal(999, main.Text_ReceiveData.FontSize);
                Click(main.Menu_ZoomIn, MenuItem.ClickEvent);
                Assert.Equal(1000, main.Text_ReceiveData.FontSize);
            });
        }

        [Fact]
        public void WrapMenu_TogglesWrapping()
        {
            RunSta(() =>
            {
                var main = new MainWindow();
                Assert.Equal(TextWrapping.Wrap, main.Text_ReceiveData.TextWrapping);
                Click(main.Menu_WrapText, MenuItem.ClickEvent);
                Assert.Equal(TextWrapping.NoWrap, main.Text_ReceiveData.TextWrapping);
                Click(main.Menu_WrapText, MenuItem.ClickEvent);
                Assert.Equal(TextWrapping.Wrap, main.Text_ReceiveData.TextWrapping);
            });
        }

        [Fact]
        public void OptionsFontChoice_SetsReceivedDataFont()
        {
            RunSta(() =>
            {
                var main = new MainWindow();
                var options = OpenOptions(main);
                // Lets the font list binding settle, as the window's own message loop would.
                options.Dispatcher.Invoke(() => { }, DispatcherPriority.Background);

                // Assert.Same checks that the handler assigns this exact instance, not just an
                // equal family.
                var family = (FontFamily)options.Comb_Font.Items[0];
                options.Comb_Font.SelectedItem = family;
                Assert.Same(family, main.Text_ReceiveData.FontFamily);
                main.Close();
            });
        }

        [Fact]
        public void FontFamilyToNameConverter_GivesCultureNameElseSource()
        {
            var converter = new FontFamilyToNameConverter();
            // Source keeps the case it was asked by; the family's own name comes from the font.
            var family = new FontFamily("ARIAL");
            // With en-US, the name comes from the font's own family names. With the invariant
            // culture, the converter falls back to Source, which keeps the case it was created
            // with.
            Assert.Equal("Arial", converter.Convert(family, typeof(string), null, CultureInfo.GetCultureInfo("en-US")));
            Assert.Equal("ARIAL", converter.Convert(family, typeof(string), null, CultureInfo.InvariantCulture));
        }
    }
}
