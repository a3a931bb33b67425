/*
 * Runs a serial terminal window: the user picks a port and a baud rate, connects, types text to
 * send, and sees received data appended to a text box. Line settings live in public static fields
 * that are read only when a new SerialPort is built in the connect handler, and the options window
 * is opened showing their current values. Static int flags, each 0 or 1, share state among the
 * handlers: connect toggle, pause, connected, auto-scroll and wrap. Received data arrives on a
 * serial-port worker thread and is handed to the UI thread before it is read and shown.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using Microsoft.Win32;

namespace White_Monitor_1._0
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Null whenever no port is open; the connect, send and receive paths all test it before
        /// using it.
        /// </summary>
        public SerialPort serialPort = null;
        /// <summary>
        /// Set from the baud-rate combo and stays 0 until the user picks a rate.
        /// </summary>
        private static int bps;
        public static int bits = 8;
        /// <summary>
        /// Parity index mapped in Button_Connect_Click: 0 None, 1 Odd, 2 Even, 3 Mark, 4 Space;
        /// sbits below uses 0 One, 1 OnePointFive, 2 Two.
        /// </summary>
        public static int pt = 0;
        public static int sbits = 0;

        /// <summary>
        /// 1 means the next button click connects, 0 means it disconnects.
        /// </summary>
        private static int toggleflag = 1; //接続状態のフラグ
        private static int pauseflag = 0; //受信表示を一時停止状態のフラグ
        /// <summary>
        /// Unlike toggleflag, this becomes 1 only after Open succeeds, so the pause shortcut and
        /// the receive placeholder follow the real port state.
        /// </summary>
        private static int connectflag = 0; //ポートに接続済みかどうか
        private static int Autoflag = 1; //自動スクロール状態のフラグ
        private static int wrapflag = 0; //テキストの折り返し状態のフラグ

        public MainWindow()
        {
            // InitializeComponent must run first so Comb_Port and Comb_BaudRate exist before they
            // are filled.
            InitializeComponent();
            GetPorts();
            // Each entry has the form "<rate> bps"; Comb_BaudRate_SelectionChanged parses the
            // number before the space, so new entries must keep that form.
            Comb_BaudRate.Items.Add("300 bps");
            Comb_BaudRate.Items.Add("1200 bps");
            Comb_BaudRate.Items.Add("2400 bps");
            Comb_BaudRate.Items.Add("4800 bps");
            Comb_BaudRate.Items.Add("9600 bps");
            Comb_BaudRate.Items.Add("19200 bps");
            Comb_BaudRate.Items.Add("38400 bps");
            Comb_BaudRate.Items.Add("57600 bps");
            Comb_BaudRate.Items.Add("74880 bps");
            Comb_BaudRate.Items.Add("115200 bps");
            Comb_BaudRate.Items.Add("230400 bps");
            Comb_BaudRate.Items.Add("250000 bps");
            Comb_BaudRate.Items.Add("1000000 bps");
            Comb_BaudRate.Items.Add("2000000 bps");
        }

        //ctrl + マウスホイールで拡大縮小
        private void Text_ReceiveData_OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Zooms only while Ctrl is held; a positive Delta grows the font, and size stays
            // within 1 to 1000 in steps of 1, the same bounds used by F3/F4 and the zoom menu
            // items.
            if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
            {
                if (e.Delta > 0)
                {
                    if (Text_ReceiveData.FontSize < 1000) Text_ReceiveData.FontSize += 1;
                }
                else
                {
                    if (Text_ReceiveData.FontSize > 1) Text_ReceiveData.FontSize -= 1;
                }
            }
        }

        //ポート一覧を探す
        public class PortInfo
        {
            /// <summary>
            /// DeviceID is the bound value and Description the shown text; GetPorts fills both with
            /// the same port name.
            /// </summary>
            public string DeviceID { get; set; }

            public string Description { get; set; }
        }

        private void GetPorts()
        {
            // The list is rebuilt from scratch on each call, so ports that appeared after startup
            // show up once the port combo is double-clicked.
            string[] getPortnames = SerialPort.GetPortNames();
            ObservableCollection<PortInfo> portNames = new ObservableCollection<PortInfo>();
            foreach (string item in getPortnames)
            {
                portNames.Add(new PortInfo { DeviceID = item, Description = item });
            }
            Comb_Port.ItemsSource = portNames;
            // SelectedValue then yields the DeviceID string, which Button_Connect_Click uses as
            // the port name.
            Comb_Port.SelectedValuePath = "DeviceID";
            Comb_Port.DisplayMemberPath = "Description";
        }

        //通信速度
        private void Comb_BaudRate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Takes the text before the first space, so "115200 bps" becomes 115200.
            bps = Convert.ToInt32(Comb_BaudRate.SelectedItem.ToString().Split(' ')[0]);
        }

        //デバイスとの接続
        private void Button_Connect_Click(object sender, RoutedEventArgs e)
        {
            // Connect branch; toggleflag is cleared only when a port is selected and opening did
            // not throw, because the catch returns before the flag is reached.
            if (toggleflag == 1)
            {
                // With no port selected the toggle stays at 1, so the next click connects again.
                if (Comb_Port.SelectedValue != null)
                {
                    string portName = Comb_Port.SelectedValue.ToString();
                    // A new port object is built only when none exists, and its settings are read
                    // from the static fields at this moment, so option changes take effect on the
                    // next connect.
                    if (serialPort == null)
                    {
                        serialPort = new SerialPort();
                        serialPort.PortName = portName;
                        serialPort.DataBits = bits;
                        // A pt value outside 0 to 4 leaves Parity at the SerialPort default.
                        switch (pt)
                        {
                            case 0:
                                serialPort.Parity = Parity.None;
                                break;
                            case 1:
                                serialPort.Parity = Parity.Odd;
                                break;
                            case 2:
                                serialPort.Parity = Parity.Even;
                                break;
                            case 3:
                                serialPort.Parity = Parity.Mark;
                                break;
                            case 4:
                                serialPort.Parity = Parity.Space;
                                break;
                        }
                        // Set before the switch so an sbits value outside 0 to 2 still ends with
                        // one stop bit.
                        serialPort.StopBits = StopBits.One;
                        switch (sbits)
                        {
                            case 0:
                                serialPort.StopBits = StopBits.One;
                                break;
                            case 1:
                                serialPort.StopBits = StopBits.OnePointFive;
                                break;
                            case 2:
                                serialPort.StopBits = StopBits.Two;
                                break;
                        }
                        // Text is encoded and decoded as UTF-8 for both Write and ReadExisting.
                        serialPort.Encoding = Encoding.UTF8;
                        // Write waits up to 100000 ms (100 s) before timing out, and SendMydata
                        // calls it on the UI thread.
                        serialPort.WriteTimeout = 100000;
                        serialPort.DtrEnable = true;
                        // DataReceived is raised on a worker thread rather than the UI thread, so
                        // the handler must marshal to the dispatcher before touching controls.
                        serialPort.DataReceived += new SerialDataReceivedEventHandler(SerialPort_DataReceived);

                        try
                        {
                            // Inside the try: bps is 0 until a rate is chosen, and the catch
                            // reports that.
                            serialPort.BaudRate = bps;
                            // Open throws for a missing or busy port; the catch then shows the
                            // message and discards the object so the next click starts over.
                            serialPort.Open();
                            Button_Connect.Content = "disconnect";
                            Menu_PauseDisplay.IsEnabled = true;
                            connectflag = 1;
                            // Hides the receive-area placeholder once connected.
                            Label_Receive.Opacity = 0;
                        }
                        catch(Exception ec)
                        {
                            MessageBox.Show(ec.Message);
                            // Dispose releases the port before the reference is cleared, and the
                            // return leaves toggleflag at 1.
                            serialPort.Dispose();
                            serialPort = null;
                            return;
                        }
                    }
                    toggleflag = 0;
                }
            }
            else
            {
                // Disconnect branch: closes the port and resets pause state, check mark and
                // background so a later connection starts unpaused.
                if (serialPort != null)
                {
                    if (serialPort.IsOpen)
                    {
                        serialPort.Close();
                        Button_Connect.Content = "connect";
                        Menu_PauseDisplay.IsEnabled = false;
                        connectflag = 0;
                        // Clearing the reference after Close makes a DataReceived callback already
                        // queued on the UI thread skip its read.
                        serialPort = null;
                        // Pause must be reset here because the pause menu is disabled while
                        // disconnected and Ctrl+Shift+A needs connectflag 1, so it could not be
                        // undone otherwise.
                        Menu_PauseDisplay.IsChecked = false;
                        BrushConverter converter = new BrushConverter();
                        Brush defaultBrush = (Brush)converter.ConvertFromString("Transparent");
                        Text_ReceiveData.Background = defaultBrush;
                        pauseflag = 0;
                    }
                }
                // Set even when no port was open, so the next click tries to connect.
                toggleflag = 1;
            }
        }

        //送信データを送信
        private void SendMydata()
        {
            // While disconnected nothing is sent and the typed text stays in the box.
            if (serialPort != null)
            {
                if (serialPort.IsOpen)
                {
                    string txData = Text_SendData.Text;
                    // The input box is emptied before writing, so text whose write fails is not
                    // restored; the error only appears in a message box.
                    Text_SendData.Text = null;
                    try
                    {
                        // Write(string) sends the text as typed with no line ending appended.
                        serialPort.Write(txData); //送信開始
                    }
                    catch(Exception eq)
                    {
                        MessageBox.Show(eq.Message);
                    }
                }
            }
        }

        //送信データ入力部分でEnterキーを入力したとき
        private void Text_SendData_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Return triggers a send, using whatever is in the box at that moment.
            if (e.Key == Key.Return)
            {
                SendMydata();
            }
        }

        //送信ボタンをクリックしたとき
        private void Button_Send_Click(object sender, RoutedEventArgs e)
        {
            SendMydata();
        }

        //受信したとき
        private void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // Invoke blocks this worker thread until the UI thread has run the lambda, so each
            // read happens on the UI thread, one at a time.
            if (serialPort != null)
            {
                if (serialPort.IsOpen)
                {
                    try
                    {
                        Text_ReceiveData.Dispatcher.Invoke(() => {
                            // serialPort is null here if disconnect ran while this call was queued.
                            if (pauseflag == 0 && serialPort != null)
                            {
                                // While paused ReadExisting is not called, so incoming data stays
                                // in the port buffer and is shown together with the next data that
                                // arrives after resuming.
                                Text_ReceiveData.Text += serialPort.ReadExisting(); //UIに反映
                            }
                        });
                    }
                    catch(Exception er)
                    {
                        MessageBox.Show(er.Message);
                    }
                }
            }
        }

        //画面をクリアをクリックしたとき
        private void Button_ClearScreen_Click(object sender, RoutedEventArgs e)
        {
            // Clearing fires TextChanged, which shows the placeholder again if no port is
            // connected.
            Text_ReceiveData.Text = null;
        }

        //ウィンドウに変更があったとき
        private void Text_ReceiveData_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Runs after every append, so the view follows new data unless auto-scroll is off.
            if (Autoflag == 1)
            {
                Text_ReceiveData.ScrollToEnd();
            }
            // The placeholder is shown only when the box is empty and disconnected, and hidden
            // only when it has text and is connected; other combinations leave its opacity
            // unchanged.
            if (Text_ReceiveData.Text == "" && connectflag == 0)
            {
                Label_Receive.Opacity = 1;
            }
            else
            {
                if (Text_ReceiveData.Text != "" && connectflag == 1) Label_Receive.Opacity = 0;
            }
        }

        //自動スクロールのオン
        private void Check_AutoScroll_Checked(object sender, RoutedEventArgs e)
        {
            Autoflag = 1;
        }

        //自動スクロールのオフ
        private void Check_AutoScroll_Unchecked(object sender, RoutedEventArgs e)
        {
            Autoflag = 0;
        }

        //ファイルへ保存
        private void Save_File()
        {
            // Writes the receive box's full text to the chosen file; whichever filter is picked,
            // the text is written unchanged.
            var dialog = new SaveFileDialog();
            dialog.Filter = "テキストファイル (*.txt)|*.txt|CSVファイル (*.csv)|*.csv|全てのファイル (*.*)|*.*";
            dialog.OverwritePrompt = true; //既存ファイルの重複確認ダイアログ。
            dialog.FileName = "*.txt";
            var result = dialog.ShowDialog();
            // ShowDialog returns bool?, so it is compared with true; Cancel or closing gives false
            // and nothing is written.
            if (result == true)
            {
                // WriteAllText writes UTF-8 without a BOM and replaces an existing file, which the
                // overwrite prompt confirms first.
                File.WriteAllText(dialog.FileName, Text_ReceiveData.Text);
            }
        }

        //ショートカットキーに関して
        private void MainWindow_KeyDown(object sender, KeyEventArgs e)
        {
           // Ctrl+S saves at any time and Ctrl+Shift+A toggles pause only while connected; F3/F4
           // are checked only when Ctrl is not held, because they sit in the else branch.
           if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
            {
                //ctrl + S
                if (e.Key == Key.S)
                {
                    Save_File();
                }

                if (connectflag == 1)
                { 
                 //ctrl + shift + A
                    if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0 && e.Key == Key.A)
                    {
                        // Same toggle as Menu_PauseDisplay_Click, keeping the menu check mark,
                        // background tint and pauseflag in step.
                        if (pauseflag == 0)
                        {
                            Menu_PauseDisplay.IsChecked = true;
                            BrushConverter converter = new BrushConverter();
                            Brush defaultBrush = (Brush)converter.ConvertFromString("#FFFBDCDC");
                            Text_ReceiveData.Background = defaultBrush;
                            pauseflag = 1;
                        }
                        else
                        {
                            Menu_PauseDisplay.IsChecked = false;
                            BrushConverter converter = new BrushConverter();
                            Brush defaultBrush = (Brush)converter.ConvertFromString("Transparent");
                            Text_ReceiveData.Background = defaultBrush;
                            pauseflag = 0;
                        }
                    }
                }
            }

            //F3
            else if (e.Key == Key.F3)
            {
                // F3 and F4 use the same 1 to 1000 bounds as the mouse wheel and zoom menu.
                if (Text_ReceiveData.FontSize < 1000) Text_ReceiveData.FontSize += 1;
            }
            //F4
            else if (e.Key == Key.F4)
            {
                if (Text_ReceiveData.FontSize > 1) Text_ReceiveData.FontSize -= 1;
            }
        }

        //ファイルへ保存をクリックしたとき
        private void Menu_SaveAs_Click(object sender, RoutedEventArgs e)
        {
            Save_File();
        }
        //一時停止をクリックしたとき
        private void Menu_PauseDisplay_Click(object sender, RoutedEventArgs e)
        {
            // Pausing only stops the display; the port stays open and data waits in its buffer.
            if (pauseflag == 0)
            {
                Menu_PauseDisplay.IsChecked = true;
                BrushConverter converter = new BrushConverter();
                Brush defaultBrush = (Brush)converter.ConvertFromString("#FFFBDCDC");
                Text_ReceiveData.Background = defaultBrush;
                pauseflag = 1;
            }
            else
            {
                Menu_PauseDisplay.IsChecked = false;
                BrushConverter converter = new BrushConverter();
                Brush defaultBrush = (Brush)converter.ConvertFromString("Transparent");
                Text_ReceiveData.Background = defaultBrush;
                pauseflag = 0;
            }
        }

        //拡大をクリックしたとき
        private void Menu_ZoomIn_Click(object sender, RoutedEventArgs e)
        {
            if (Text_ReceiveData.FontSize < 1000) Text_ReceiveData.FontSize += 1;

        }

        //縮小をクリックしたとき
        private void Menu_ZoomOut_Click(object sender, RoutedEventArgs e)
        {
            if (Text_ReceiveData.FontSize > 1) Text_ReceiveData.FontSize -= 1;
        }

        //テキストの折り返しをクリックしたとき
        private void Menu_WrapText_Click(object sender, RoutedEventArgs e)
        {
            // wrapflag 0 stands for the Wrap state, so each click switches the box to the other
            // mode and flips the flag.
            if (wrapflag == 0)
            {
                Text_ReceiveData.TextWrapping = TextWrapping.NoWrap;
                wrapflag = 1;
            }
            else
            {
                Text_ReceiveData.TextWrapping = TextWrapping.Wrap;
                wrapflag = 0;
            }
        }

        //ポートのダブルクリック
        private void Comb_Port_MouseDoubleClick(object sender, RoutedEventArgs e)
        {
            // Replaces the list with a fresh scan; the old PortInfo objects are gone, so the
            // previous selection does not carry over.
            GetPorts();
        }

        //シリアルポート選択をクリックしたとき
        private void Menu_SerialPort_Click(object sender, RoutedEventArgs e)
        {
            // Modeless: Show returns at once, and the combos are filled after the window is shown;
            // SelectedItem gets the string form, so bits 8 selects an item equal to "8".
            OptionsWindow optionsWindow = new OptionsWindow();
            optionsWindow.Owner = this;
            optionsWindow.Show(); //モードレスならShow, モーダルならShowDialog．

            optionsWindow.SetParent(this);
            optionsWindow.Comb_DataBits.SelectedItem = bits.ToString();
            optionsWindow.Comb_Parity.SelectedIndex = pt;
            optionsWindow.Comb_StopBits.SelectedIndex = sbits;
        }

        //送信欄の見た目を好みに変更
        private void Text_SendData_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Focus and hover each set their own border colour on the send box, and losing focus
            // or leaving with the mouse restores one shared default colour.
            BrushConverter converter = new BrushConverter();
            Brush defaultBrush = (Brush)converter.ConvertFromString("#569DE5");
            Border_SendData.BorderBrush = defaultBrush; 
        }

        private void Text_SendData_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            BrushConverter converter = new BrushConverter();
            Brush defaultBrush = (Brush)converter.ConvertFromString("#FFABADB3");
            Border_SendData.BorderBrush = defaultBrush;
        }

        private void Text_SendData_MouseEnter (object sender, MouseEventArgs e)
        {
            BrushConverter converter = new BrushConverter();
            Brush defaultBrush = (Brush)converter.ConvertFromString("#7EB4EA");
            Border_SendData.BorderBrush = defaultBrush;
        }

        private void Text_SendData_MouseLeave(object sender, MouseEventArgs e)
        {
            BrushConverter converter = new BrushConverter();
            Brush defaultBrush = (Brush)converter.ConvertFromString("#FFABADB3");
            Border_SendData.BorderBrush = defaultBrush;
        }

        /// <summary>
        /// Hovering the send button changes the send box's border, not the button's own.
        /// </summary>
        private void Button_Send_MouseEnter(object sender, MouseEventArgs e)
        {
            BrushConverter converter = new BrushConverter();
            Brush defaultBrush = (Brush)converter.ConvertFromString("#7EB4EA");
            Border_SendData.BorderBrush = defaultBrush;
        }

        private void Button_Send_MouseLeave(object sender, MouseEventArgs e)
        {
            BrushConverter converter = new BrushConverter();
            Brush defaultBrush = (Brush)converter.ConvertFromString("#FFABADB3");
            Border_SendData.BorderBrush = defaultBrush;
        }

        //送信欄が空のときにプレースホルダを表示
        private void Text_SendData_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The placeholder shows only while the send box is empty, so clearing it in SendMydata
            // brings the placeholder back.
            if (Text_SendData.Text == "")
            {
                Label_Send.Opacity = 1;
            }
            else
            {
                Label_Send.Opacity = 0;
            }
        }

    }
}
