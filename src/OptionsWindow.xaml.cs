using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace White_Monitor_1._0
{
    /// <summary>
    /// Serial port options; each choice writes MainWindow's static settings, which take effect at
    /// the next connect. Nothing is preselected here: MainWindow pushes the current settings after Show.
    /// </summary>
    public partial class OptionsWindow : Window
    {
        private MainWindow parent;

        public OptionsWindow()
        {
            InitializeComponent();
            Comb_DataBits.Items.Add("5");
            Comb_DataBits.Items.Add("6");
            Comb_DataBits.Items.Add("7");
            Comb_DataBits.Items.Add("8");
            // Order matches the index in MainWindow.pt
            Comb_Parity.Items.Add("None");
            Comb_Parity.Items.Add("Odd");
            Comb_Parity.Items.Add("Even");
            Comb_Parity.Items.Add("Mark");
            Comb_Parity.Items.Add("Space");
            // Order matches the index in MainWindow.sbits
            Comb_StopBits.Items.Add("One");
            Comb_StopBits.Items.Add("OnePointFive");
            Comb_StopBits.Items.Add("Two");
        }

        public void SetParent(MainWindow mainWindow)
        {
            parent = mainWindow;
        }

        //データビット
        private void Comb_DataBits_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MainWindow.bits = Convert.ToInt32(Comb_DataBits.SelectedItem);
        }

        //パリティ
        private void Comb_Parity_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MainWindow.pt = Comb_Parity.SelectedIndex;
        }

        //ストップビット
        private void Comb_StopBits_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MainWindow.sbits = Comb_StopBits.SelectedIndex;
        }

        //受信表示のフォント
        private void Comb_Font_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            parent.Text_ReceiveData.FontFamily = (FontFamily)Comb_Font.SelectedItem;
        }
    }
}
