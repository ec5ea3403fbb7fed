/*
 * Serves as the dialog window for Prism's dialog service, holding the dialog result and keeping
 * itself centered over its owner. Any instance other than the application's main window is owned
 * by the main window. During its first five render-size changes, it recomputes Left and Top so it
 * stays centered while its size settles.
 */
using Prism.Services.Dialogs;
using System.Windows;

namespace Project.Shell.View.Window
{
    /// <summary>
    /// WindowBase narmal window.
    /// </summary>
    public partial class WindowBase : IDialogWindow
    {
        public IDialogResult Result { get; set; }

        private bool isLocationRested;
        private int resetTime = 5;

        /// <summary>
        /// WindowBase
        /// </summary>
        public WindowBase()
        {
            InitializeComponent();

            if (Application.Current.MainWindow != this)
            {
                Owner = Application.Current.MainWindow;
            }

            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            // Recentering is skipped while Width or Height is unset (NaN).
            if (double.IsNaN(Width) || double.IsNaN(Height))
            {
                return;
            }

            if (this.Owner == null)
            {
                return;
            }

            if (WindowStartupLocation != WindowStartupLocation.CenterOwner)
            {
                return;
            }

            // The post-decrement means only the first five calls reach the recentering; each later
            // size change leaves the position alone.
            if (this.resetTime-- <= 0)
            {
                return;
            }


            Left = Owner.Left + ((Owner.ActualWidth - ActualWidth) / 2);
            Top = Owner.Top + ((Owner.ActualHeight - ActualHeight) / 2);
            this.isLocationRested = true;
        }
    }
}
