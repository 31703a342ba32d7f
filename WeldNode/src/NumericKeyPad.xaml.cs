using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WeldNode
{
    /// <summary>
    /// On-screen keypad for one numeric TextBox: each key edits the box's text, and OK closes.
    /// </summary>
    public partial class NumericKeyPad : Window
    {
        public delegate void setTextValue(string value);
        /// <summary>
        /// Raised after each key with the text now in the box.
        /// </summary>
        public event setTextValue SendMessage;

        private TextBox clickedTextBox;

        public NumericKeyPad()
        {
            InitializeComponent();
        }

        public void SetClickedTextBox(TextBox textBox)
        {
            clickedTextBox = textBox;
            clickedTextBox.BorderBrush = Brushes.Black;
        }

        private void Key_Click(object sender, RoutedEventArgs e)
        {
            Button key = (Button)e.OriginalSource;
            string tag = key.Tag as string;

            if (tag == "OK")
            {
                Close();
                return;
            }

            string text = clickedTextBox.Text;
            if (tag == "Back")
            {
                text = text.Length > 0 ? text.Substring(0, text.Length - 1) : text;
            }
            else if (tag == "Clear")
            {
                text = "";
            }
            else
            {
                text = text + key.Content;
            }

            // The box's TextChanged rule may put back its last valid text, so the text sent is
            // read back from the box.
            clickedTextBox.Text = text;
            SendMessage?.Invoke(clickedTextBox.Text);
        }
    }
}
