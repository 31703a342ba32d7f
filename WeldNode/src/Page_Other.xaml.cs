/*
 * Acts as a settings page: each button handler sets the title label from a resource string looked
 * up through Main, hides the OtherPage menu, shows OtherPage2 and makes one settings grid visible.
 * The file-explorer handler also fills a list with text file names that start with "WeldNode_".
 * The constructor must run first, because it stores the owning control and its TMNodeEditor, which
 * the handlers use, and it records the current unit mode in both pre_mode and the static
 * UserControl1.pre_unit_mode.
 */
using System.ComponentModel;
using System.Data.SqlTypes;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using TMcraft;

namespace WeldNode
{
    public partial class Page_Other : UserControl
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The null-conditional call means nothing happens when no handler is subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private UserControl1 Main = null;
        TMcraftNodeAPI TMNodeEditor;

        // The last valid text of each box, so a rejected change puts back that box's own value.
        ConditionalWeakTable<TextBox, string> previousText = new ConditionalWeakTable<TextBox, string>();
        int? pre_mode;

        public Page_Other(UserControl1 main)
        {
            this.InitializeComponent();
            // This runs before Main and TMNodeEditor are assigned, so both fields are still null
            // while it executes.
            ConnectLayout();
            this.Main = main;
            pre_mode = UserControl1.unit_mode;
            // The unit mode at the time the page opens is also written to a static field, so other
            // code reading UserControl1.pre_unit_mode sees that value.
            UserControl1.pre_unit_mode = pre_mode;
            TMNodeEditor = main.TMNodeEditor;
        }
        private void btnSettingWF_Click(object sender, RoutedEventArgs e)
        {
            lbSettingWelding.Content = Main.FindResourceString("tb_PageOther_WFSet");

            // None of these handlers hides a grid that an earlier handler made visible.
            OtherPage.Visibility = Visibility.Hidden;
            OtherPage2.Visibility = Visibility.Visible;
            gWireFoeward.Visibility = Visibility.Visible;
        }

        private void btnSettingWB_Click(object sender, RoutedEventArgs e)
        {
            lbSettingWelding.Content = Main.FindResourceString("tb_PageOther_WBSet");

            OtherPage.Visibility = Visibility.Hidden;
            OtherPage2.Visibility = Visibility.Visible;
            gWireBackward.Visibility = Visibility.Visible;
        }

        private void btnSettingGas_Click(object sender, RoutedEventArgs e)
        {
            lbSettingWelding.Content = Main.FindResourceString("tb_PageOther_GasSet");

            OtherPage.Visibility = Visibility.Hidden;
            OtherPage2.Visibility = Visibility.Visible;
            gGas.Visibility = Visibility.Visible;
        }

        private void btnSettingModbus_Click(object sender, RoutedEventArgs e)
        {
            lbSettingWelding.Content = Main.FindResourceString("tb_PageOther_MSet");

            OtherPage.Visibility = Visibility.Hidden;
            OtherPage2.Visibility = Visibility.Visible;
            gModbus.Visibility = Visibility.Visible;
        }

        private void btnSettingArc_Click(object sender, RoutedEventArgs e)
        {
            lbSettingWelding.Content = Main.FindResourceString("tb_PageOther_ArcSet");

            OtherPage.Visibility = Visibility.Hidden;
            OtherPage2.Visibility = Visibility.Visible;
            gArcSetting.Visibility = Visibility.Visible;
        }

        private void btnSettingFile_Click(object sender, RoutedEventArgs e)
        {
            lbSettingWelding.Content = Main.FindResourceString("tb_PageOther_FileExplorer");

            OtherPage.Visibility = Visibility.Hidden;
            OtherPage2.Visibility = Visibility.Visible;
            gSystemFile.Visibility = Visibility.Visible;

            // This relative path is resolved against the process's current directory.
            string directoryPath = @"../../../TextFiles";
            string[] txtFiles;
            if (Directory.Exists(directoryPath))
            {
                txtFiles = Directory.GetFiles(directoryPath, "*.txt");
            }
            else
            {
                // When an editor API is present, a missing folder shows a message and returns,
                // leaving the list's earlier contents in place. Without one, the parent directory
                // is searched instead.
                if (TMNodeEditor != null)
                {
                    MessageBox.Show("Error: TextFiles folder not exist.\n\nSolution:\n1. Import any textfile to robot.");
                    return;
                }
                txtFiles = Directory.GetFiles(@"../", "*.txt");
            }

            // The list is cleared on each open so that repeated clicks do not add the same names
            // twice.
            listTextFiles.Items.Clear();
            foreach (var txtFile in txtFiles)
            {
                string fileName = Path.GetFileName(txtFile);
                // For example, "WeldNode_A_1.txt" has its first underscore at index 8, so the
                // prefix is "WeldNode" and the file is listed. "WeldNodeA.txt" has no underscore,
                // and "weldnode_x.txt" fails the case-sensitive comparison, so both are skipped.
                int indexOfUnderscore = fileName.IndexOf('_');

                if (indexOfUnderscore != -1)
                {
                    string beforeUnderscore = fileName.Substring(0, indexOfUnderscore);

                    if (beforeUnderscore == "WeldNode")
                    {
                        // Only the bare file name is stored, without its directory.
                        listTextFiles.Items.Add(Path.GetFileName(txtFile));
                    }
                }
            }
        }

        private void btnSettingLaser_Click(object sender, RoutedEventArgs e)
        {
            // The laser handlers follow the same pattern as the other handlers, each showing its
            // own grid.
            lbSettingWelding.Content = Main.FindResourceString("tb_PageOtehr_TitleLaser");

            OtherPage.Visibility = Visibility.Hidden;
            OtherPage2.Visibility = Visibility.Visible;
            gLaser.Visibility = Visibility.Visible;
        }

        private void btnSettingLaserTip_Click(object sender, RoutedEventArgs e)
        {
            lbSettingWelding.Content = Main.FindResourceString("tb_PageOtehr_LengthAdjustment");

            OtherPage.Visibility = Visibility.Hidden;
            OtherPage2.Visibility = Visibility.Visible;
            gLaserTip.Visibility = Visibility.Visible;
        }
    }
}
