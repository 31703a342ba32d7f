/*
 * Code-behind for a WPF page that shows line-tracking parameter rows in a grid and lets one row be
 * edited at a time. The rows live in the host's LTParameter list, and the static
 * UserControl1.regLT holds the last confirmed copy. Edit and Cancel restore every row from regLT,
 * while Confirm rebuilds regLT from the current rows. Each button's Tag gives the 1-based row it
 * acts on.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TMcraft;

namespace WeldNode
{
    /// <summary>
    /// Interaction logic for Page_Tracking.xaml
    /// </summary>
    public partial class Page_Tracking : UserControl
    {
        TMcraftNodeAPI TMNodeEditor;

        UserControl1 Main = null;

        public Page_Tracking(UserControl1 main)
        {
            InitializeComponent();
            Main = main;
            TMNodeEditor = Main.TMNodeEditor;
        }


        /// <summary>
        /// Copies title and CT back from regLT into every row and clears all edit flags, discarding
        /// unconfirmed changes; regLT must have at least as many entries as LTParameter.
        /// </summary>
        void Data_Initial(int index)
        {
            for (int i = 0; i < Main.LTParameter.Count; i++)
            {
                Main.LTParameter[i].LT_Title = UserControl1.regLT[i].LT_Title;
                Main.LTParameter[i].LT_CT = UserControl1.regLT[i].LT_CT;
                Main.LTParameter[i].LT_Edit = false;
            }
        }

        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            // Tag holds the 1-based row number, e.g. Tag "3" selects LTParameter[2].
            string index_string = (sender as Button).Tag.ToString();
            int index = Convert.ToInt32(index_string);

            // Resetting all rows first leaves only the chosen row in edit mode.
            Data_Initial(-1);
            // WPF does not allow Items.Refresh during an open edit transaction, so the edit is
            // cancelled first.
            LT_Content_DataGrid.CancelEdit();
            Main.LTParameter[index - 1].LT_Edit = true;
            LT_Content_DataGrid.Items.Refresh();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            string index_string = (sender as Button).Tag.ToString();
            int index = Convert.ToInt32(index_string);

            Data_Initial(UserControl1.regMLList - 1);
            LT_Content_DataGrid.CancelEdit();
            Main.LTParameter[index - 1].LT_Edit = false;
            LT_Content_DataGrid.Items.Refresh();
        }

        private void Confirm_Click(object sender, RoutedEventArgs e)
        {
            string index_string = (sender as Button).Tag.ToString();
            int index = Convert.ToInt32(index_string);

            // The saved list is rebuilt from the current rows, so a later Edit or Cancel restores
            // these confirmed values.
            UserControl1.regLT.Clear();
            foreach (UserControl1.LT lt in Main.LTParameter) { UserControl1.regLT.Add(lt.ShallowCopy()); }
            LT_Content_DataGrid.CancelEdit();
            Main.LTParameter[index - 1].LT_Edit = false;
            LT_Content_DataGrid.Items.Refresh();
        }

        void Refresh()
        {
            // Setting DataContext to null and back makes every binding on the grid read its source
            // again.
            var temp = LT_Content_DataGrid.DataContext;
            LT_Content_DataGrid.DataContext = null;
            LT_Content_DataGrid.DataContext = temp;
        }

        private void btnLT_HelpCancel_Click(object sender, RoutedEventArgs e)
        {
            gLT_Help.Visibility = Visibility.Hidden;
        }

        private void btnLT_Help_Click(object sender, RoutedEventArgs e)
        {
            gLT_Help.Visibility = Visibility.Visible;
        }

        private void Update_regLT()
        {
            UserControl1.regLT.Clear();
            foreach (UserControl1.LT lt in Main.LTParameter) { UserControl1.regLT.Add(lt.ShallowCopy()); }
            LT_Content_DataGrid.Items.Refresh();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Each row's CT list is rebuilt before the grid is rebound on load.
            foreach (UserControl1.LT lt in Main.LTParameter) lt.RefreshCTList();
            Refresh();
        }
    }
}
