/*
 * Shows strings from TracingUserAction's SubmitEvent in the GA text box, newest first, and a
 * button clears the box. The window subscribes when loaded and unsubscribes when unloaded, and
 * each update runs on the main thread.
 */
namespace Project.Shell.View.Window
{
    using Core.Tracing;
    using System;
    using System.Text;
    using System.Windows;
    using global::Utilities.ThreadInvoke;

    public partial class GAWindow : System.Windows.Window
    {
        private StringBuilder sb = new StringBuilder();

        public GAWindow()
        {
            this.InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            TracingUserAction.Instance.SubmitEvent += this.Instance_SubmitEvent;
        }

        private void Instance_SubmitEvent(string obj)
        {
            FunctionInvoke.InvokeByMainThread((Action) (() =>
            {
                // The shared builder is cleared first, so each event rebuilds the text as the new
                // string followed by the old text.
                this.sb.Clear();
                this.sb.Append(obj);
                this.sb.Append(this.GA.Text);
                this.GA.Text = this.sb.ToString();
            }));
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            TracingUserAction.Instance.SubmitEvent -= this.Instance_SubmitEvent;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.GA.Text = "";
        }
    }
}
