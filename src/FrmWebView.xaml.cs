/*
 * A window that shows a web page whose address callers hand to SetURL.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace MeldeRen
{
    public partial class FrmWebView : Window
    {
        public string URL;

        public FrmWebView()
        {
            InitializeComponent();
        }

        public void SetURL(string url)
        {
            // 设置要显示的 URL
            try
            {
                // If the string is null or not an absolute URI, new Uri throws, the catch swallows
                // it, and Source keeps its previous value.
                WebViewer.Source = new Uri(url);
            }
            catch
            {
                // ignored
            }
        }
    }
}
