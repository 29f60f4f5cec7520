/*
 * Modal-style login dialog that checks an access code and leaves the outcome in Authorized once
 * the window closes.
 */
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace MeldeRen
{
    /// <summary>
    /// Interaction logic for FrmLogin.xaml
    /// </summary>
    public partial class FrmLogin : Window
    {
        public bool Authorized = false;

        public FrmLogin()
        {
            this.InitializeComponent();

            lblWrongCode.Opacity = 0;

        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel always leaves Authorized false.
            Authorized = false;
            Close();
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            if (txtAccessCode.Password == "ACCESS_CODE_PLACEHOLDER")
            {
                Authorized = true;
                Close();
            }
            else
            {
                (Resources["sbHideAnimation"] as System.Windows.Media.Animation.Storyboard).Begin(lblWrongCode);
                System.Media.SystemSounds.Hand.Play();
                // Blocks the UI thread for 100 ms before the field is cleared.
                Thread.Sleep(100);
                txtAccessCode.Password = string.Empty;
                Authorized = false;
            }
        }
    }
}
