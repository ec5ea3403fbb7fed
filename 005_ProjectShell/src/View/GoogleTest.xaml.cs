/*
 * Appends each string from TracingUserAction's TestAction event to the GoogleGA text box under a
 * timestamp banner, then scrolls to the end; a button empties the box.
 */
namespace Project.Shell.View
{
    using Core.Tracing;
    using System;
    using System.Windows;

    public partial class GoogleTest : System.Windows.Window
    {
        public GoogleTest()
        {
            this.InitializeComponent();
            TracingUserAction.Instance.TestAction += s => this.Dispatcher.Invoke(new Action(() =>
            {
                this.GoogleGA.Text = this.GoogleGA.Text + "\r\n\r\n===========" + DateTime.Now.ToString() + "===========\r\n";
                // Each "&" starts a new line, so "a=1&b=2" shows as "a=1" and then "&b=2".
                this.GoogleGA.Text += s.Replace("&", "\r\n&");
                this.GoogleGA.ScrollToEnd();
            }));
        }

        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            this.GoogleGA.Text = "";
        }
    }
}
