/*
 * Shows a calendar inside a popup, next to a clickable label that shows the chosen date as
 * yyyy-MM-dd. Clicking the label opens the popup. On Loaded, the calendar's SelectedDate is bound
 * to CSelectDate. Each calendar selection is clamped into the CDisplayDateStart to CDisplayDateEnd
 * range, written to the label, and then closes the popup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Resource.Controls
{
    /// <summary>
    /// DatePickerControl.xaml 的交互逻辑
    /// </summary>
    public partial class DatePickerControl : UserControl
    {
        /// <summary>
        /// The DateTime.Now default is evaluated once, when the type is initialized, so every
        /// instance that never sets CSelectDate shares that one moment rather than its own creation
        /// time.
        /// </summary>
        public static readonly DependencyProperty CSelectDateProperty =
            DependencyProperty.Register("CSelectDate", typeof(DateTime?), typeof(DatePickerControl), new PropertyMetadata(DateTime.Now));

        public DateTime? CSelectDate
        {
            get { return (DateTime?)GetValue(CSelectDateProperty); } 
            set { SetValue(CSelectDateProperty, value); }
        }

        /// <summary>
        /// This is the lower bound that SelectedDatesChanged clamps to. A null value switches the
        /// bound off, because a lifted comparison against null is false.
        /// </summary>
        public static readonly DependencyProperty CDisplayDateStartProperty =
            DependencyProperty.Register("CDisplayDateStart", typeof(DateTime?), typeof(DatePickerControl), new PropertyMetadata(DateTime.MinValue));

        public DateTime? CDisplayDateStart
        {
            get { return (DateTime?)GetValue(CDisplayDateStartProperty); }
            set { SetValue(CDisplayDateStartProperty, value); }
        }

        public static readonly DependencyProperty CDisplayDateEndProperty =
            DependencyProperty.Register("CDisplayDateEnd", typeof(DateTime?), typeof(DatePickerControl), new PropertyMetadata(DateTime.MaxValue));

        public DateTime? CDisplayDateEnd
        {
            get { return (DateTime?)GetValue(CDisplayDateEndProperty); }
            set { SetValue(CDisplayDateEndProperty, value); }
        }

        /// <summary>
        /// This has the same one-time DateTime.Now default as CSelectDate.
        /// </summary>
        public static readonly DependencyProperty SelectedDateTimeProperty =
            DependencyProperty.Register("SelectedDateTime", typeof(DateTime), typeof(DatePickerControl), new PropertyMetadata(DateTime.Now));

        public DateTime SelectedDateTime
        {
            get { return (DateTime)GetValue(SelectedDateTimeProperty); }
            set { SetValue(SelectedDateTimeProperty, value); }
        }

        public static readonly DependencyProperty MinSelectionDateTimeProperty =
            DependencyProperty.Register("MinSelectionDateTime", typeof(DateTime), typeof(DatePickerControl), new PropertyMetadata(DateTime.MinValue));

        public DateTime MinSelectionDateTime
        {
            get { return (DateTime)GetValue(MinSelectionDateTimeProperty); }
            set { SetValue(MinSelectionDateTimeProperty, value); }
        }

        public static readonly DependencyProperty MaxSelectionDateTimeProperty =
            DependencyProperty.Register("MaxSelectionDateTime", typeof(DateTime), typeof(DatePickerControl), new PropertyMetadata(DateTime.MaxValue));

        public DateTime MaxSelectionDateTime
        {
            get { return (DateTime)GetValue(MaxSelectionDateTimeProperty); }
            set { SetValue(MaxSelectionDateTimeProperty, value); }
        }

        public DatePickerControl()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The label starts at today's date whatever CSelectDate holds, and only a selection
            // change rewrites it.
            SelectDate.Content = DateTime.Now.ToString("yyyy-MM-dd");

            // Using Source set to this, rather than the DataContext, ties the calendar's selection
            // to CSelectDate whatever DataContext the host supplies.
            Binding binding = new Binding
            {
                Source = this,
                Path = new PropertyPath(CSelectDateProperty),
            };
            BindingOperations.SetBinding(SelectDatePanel, Calendar.SelectedDateProperty, binding);
        }

        private void SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection leaves the label and the popup as they are.
            if (!SelectDatePanel.SelectedDate.HasValue)
            {
                return;
            }

            // End is checked before start, so if start is later than end the result is start. For
            // example, picking the 20th with end on the 15th and start on the 1st gives the 15th.
            DateTime? clamped = SelectDatePanel.SelectedDate;
            if (clamped.Value > CDisplayDateEnd)
            {
                clamped = CDisplayDateEnd;
            }

            if (clamped.Value < CDisplayDateStart)
            {
                clamped = CDisplayDateStart;
            }

            // The value is written back only when it changed, because setting SelectedDate raises
            // this handler again. The re-entered call finds the value in range and writes nothing.
            if (clamped != SelectDatePanel.SelectedDate)
            {
                SelectDatePanel.SelectedDate = clamped;
            }

            SelectDate.Content = SelectDatePanel.SelectedDate.Value.ToString("yyyy-MM-dd");

            SelectDatePopup.IsOpen = false;
        }

        private void SelectDate_Click(object sender, RoutedEventArgs e)
        {
            // Clicking while the popup is open does nothing, so the label never closes it.
            if (!SelectDatePopup.IsOpen)
            {
                SelectDatePopup.IsOpen = true;
            }
        }

        private void SelectDatePopup_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
        }
    }
}
