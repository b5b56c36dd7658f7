/*
 * Runs the query in the second argument against the host in the first, and shows the returned rows
 * in a grid that fills the window.
 */
using System;
using System.Windows.Forms;

namespace Test.AdoxcWCF
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                var cForm = new Form();
                cForm.Controls.Add(new DataGridView { Dock = DockStyle.Fill, DataSource = CMGlobal.GetDataFromJaldeFen(args[0], args[1]) });
                Application.Run(cForm);
            }
            catch (Exception ex)
            {
                // Missing arguments also end here.
                MessageBox.Show(ex.Message);
            }
        }
    }
}
