/*
 * Animates a grid of eight HomeMainButton tiles so that hovering one reshapes the whole layout.
 * The tiles fall into three groups: Remove with Bypass, Recover with Extract and DeviceData, and
 * Repair with Reinstall and Clean. Each mouse-enter handler grows the hovered tile, narrows the
 * rest of its group and returns every other tile to Normal. MouseEnterChangeButtonStaus also
 * tracks the selected tile. Both state helpers drive a color and scale animation on the New label
 * whenever the DeviceData tile is involved. On first load the Remove-hovered layout is applied as
 * the starting state.
 */
namespace Project.Shell.View
{
    using Project.Shell.Controls;
    using Resource.Utilities;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Input;

    public partial class MainView : UserControl
    {
        /// <summary>
        /// Set on the first Loaded event so the starting layout is applied once, since WPF can
        /// raise Loaded again when the control re-enters the visual tree.
        /// </summary>
        private bool _isLoaded;
        /// <summary>
        /// The tile last marked IsSelected by MouseEnterChangeButtonStaus. It is deselected before
        /// another tile is selected, so this code keeps at most one tile selected.
        /// </summary>
        private HomeMainButton _lastOverButton;
        /// <summary>
        /// Key time in seconds for the New label's scale key frames. The color animations use their
        /// own literal 0.38-second duration, so changing this alone lets scale and color finish at
        /// different times.
        /// </summary>
        private double _time = 0.38;

        public MainView()
        {
            this.InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!this._isLoaded)
            {
                this._isLoaded = true;
                // Calls the Remove hover handler directly, with null arguments it never reads, to
                // give the tiles their default shapes.
                this.Remove_MouseEnter(null, null);
            }
        }

        /// <summary>
        /// Remove grows in height and its partner Bypass narrows; the other six return to Normal.
        /// </summary>
        private void Remove_MouseEnter(object sender, MouseEventArgs e)
        {
            this.MouseLeaveChangeButtonStaus(this.Recover, ButtonStatus.Normal);
            this.MouseEnterChangeButtonStaus(this.Remove, ButtonStatus.ExpandHeight);
            this.MouseLeaveChangeButtonStaus(this.Bypass, ButtonStatus.NarrowHeight);
            this.MouseLeaveChangeButtonStaus(this.Extract, ButtonStatus.Normal);
            this.MouseLeaveChangeButtonStaus(this.Repair, ButtonStatus.Normal);
            this.MouseLeaveChangeButtonStaus(this.Reinstall, ButtonStatus.Normal);
            this.MouseLeaveChangeButtonStaus(this.Clean, ButtonStatus.Normal);
            // Every handler except DeviceData's sends DeviceData through
            // MouseLeaveChangeButtonStaus, so hovering any other tile restarts the New label's
            // color and scale animations.
            this.MouseLeaveChangeButtonStaus(this.DeviceData, ButtonStatus.Normal);
        }

        /// <summary>
        /// Bypass uses the Expand status rather than ExpandHeight, while Remove narrows in height.
        /// </summary>
        private void Bypass_MouseEnter(object sender, MouseEventArgs e)
        {
            this.MouseLeaveChangeButtonStaus(this.Recover, ButtonStatus.Normal);
            this.MouseLeaveChangeButtonStaus(this.Remove, ButtonStatus.NarrowHeight);
            this.MouseEnterChangeButtonStaus(this.Bypass, ButtonStatus.Expand);
            this.MouseLeaveChangeButtonStaus(this.Extract, ButtonStatus.Normal);
            this.MouseLeaveChangeButtonStaus(this.Repair, ButtonStatus.Normal);
            this.MouseLeaveChangeButtonStaus(this.Reinstall, ButtonStatus.Normal);
            this.MouseLeaveChangeButtonStaus(this.Clean, ButtonStatus.Normal);
            this.MouseLeaveChangeButtonStaus(this.DeviceData, ButtonStatus.Normal);
        }

        /// <summary>
        /// Recover grows in height, and Extract and DeviceData, the rest of its group, narrow.
        /// </summary>
        private void BtnRecover_MouseEnter(object sender, MouseEventArgs e)
        {
            this.MouseEnterChangeButtonStaus(this.Recover, ButtonStatus.ExpandHeight);
            this.MouseLeaveChangeButtonStaus(this.Remove, ButtonStatus.Normal);
            this.MouseLeaveChangeButtonStaus(this.Bypass, ButtonStatus.Normal);
            this.MouseLeaveChangeButtonStaus(this.Extract, ButtonStatus.NarrowHeight);
            this.MouseLeaveChangeButtonStaus(this.Repair, ButtonStatus.Normal);
            this.MouseLeaveChangeButtonStaus(this.Reinstall, ButtonStatus.Normal);
            this.MouseLeaveChangeButtonStaus(this.Clean, ButtonStatus.Normal);
            this.MouseLeaveChangeButtonStaus(this.DeviceData, ButtonStatus.NarrowHeight);
        }

        private void Extract_MouseEnter(object sender, MouseEventArgs e)
        {
            this.MouseLeaveChangeButtonStaus(this.Recover, ButtonStatus.NarrowHeight);
            this.MouseLeaveChangeButtonStaus(this.Remove, ButtonStatus.Normal);
            this.MouseLeaveChangeButtonStaus(this.Bypass, ButtonStatus.Normal);
            this.MouseEnterChangeButtonStaus(this.Extract, ButtonStatus.ExpandHeight);
            this.MouseLeaveChangeButtonStaus(this.Repair, ButtonStatus.Normal);
            this.MouseLeaveChangeButtonStaus(this.Reinstall, ButtonStatus.Normal);
            this.MouseLeaveChangeButtonStaus(this.Clean, ButtonStatus.Normal);
            this.MouseLeaveChangeButtonStaus(this.DeviceData, ButtonStatus.NarrowHeight);
        }

        /// <summary>
        /// DeviceData uses Expand and is entered last, after Recover and Extract narrow. Entering
        /// it also turns the New label to its hover colors at full size.
        /// </summary>
        private void DeviceData_MouseEnter(object sender, MouseEventArgs e)
        {
            this.MouseLeaveChangeButtonStaus(this.Recover, ButtonStatus.NarrowHeight);
            this.MouseLeaveChangeButtonStaus(this.Remove, ButtonStatus.Normal);
            this.MouseLeaveChangeButtonStaus(this.Bypass, ButtonStatus.Normal);
            this.MouseLeaveChangeButtonStaus(this.Extract, ButtonStatus.NarrowHeight);
            this.MouseLeaveChangeButtonStaus(this.Repair, ButtonStatus.Normal);
            this.MouseLeaveChangeButtonStaus(this.Reinstall, ButtonStatus.Normal);
            this.MouseLeaveChangeButtonStaus(this.Clean, ButtonStatus.Normal);
            this.MouseEnterChangeButtonStaus(this.DeviceData, ButtonStatus.Expand);
        }

        /// <summary>
        /// Repair grows in height, and its group-mates Reinstall and Clean narrow.
        /// </summary>
        private void Repair_MouseEnter(object sender, MouseEventArgs e)
        {
            this.MouseLeaveChangeButtonStaus(this.Recover, ButtonStatus.Normal);
            this.MouseLeaveChangeButtonStaus(this.Remove, ButtonStatus.Normal);
            this.MouseLeaveChangeButtonStaus(this.Bypass, ButtonStatus.Normal);
            this.MouseLeaveChangeButtonStaus(this.Extract, ButtonStatus.Normal);
            this.MouseEnterChangeButtonStaus(this.Repair, ButtonStatus.ExpandHeight);
            this.MouseLeaveChangeButtonStaus(this.Reinstall, ButtonStatus.NarrowHeight);
            this.MouseLeaveChangeButtonStaus(this.Clean, ButtonStatus.NarrowHeight);
            this.MouseLeaveChangeButtonStaus(this.DeviceData, ButtonStatus.Normal);
        }

        private void Reinstall_MouseEnter(object sender, MouseEventArgs e)
        {
            this.MouseLeaveChangeButtonStaus(this.Recover, ButtonStatus.Normal);
            this.MouseLeaveChangeButtonStaus(this.Remove, ButtonStatus.Normal);
            this.MouseLeaveChangeButtonStaus(this.Bypass, ButtonStatus.Normal);
            this.MouseLeaveChangeButtonStaus(this.Extract, ButtonStatus.Normal);
            this.MouseLeaveChangeButtonStaus(this.Repair, ButtonStatus.NarrowHeight);
            this.MouseEnterChangeButtonStaus(this.Reinstall, ButtonStatus.ExpandHeight);
            this.MouseLeaveChangeButtonStaus(this.Clean, ButtonStatus.NarrowHeight);
            this.MouseLeaveChangeButtonStaus(this.DeviceData, ButtonStatus.Normal);
        }

        private void Clean_MouseEnter(object sender, MouseEventArgs e)
        {
            this.MouseLeaveChangeButtonStaus(this.Recover, ButtonStatus.Normal);
            this.MouseLeaveChangeButtonStaus(this.Remove, ButtonStatus.Normal);
            this.MouseLeaveChangeButtonStaus(this.Bypass, ButtonStatus.Normal);
            this.MouseLeaveChangeButtonStaus(this.Extract, ButtonStatus.Normal);
            this.MouseLeaveChangeButtonStaus(this.Repair, ButtonStatus.NarrowHeight);
            this.MouseLeaveChangeButtonStaus(this.Reinstall, ButtonStatus.NarrowHeight);
            this.MouseEnterChangeButtonStaus(this.Clean, ButtonStatus.ExpandHeight);
            this.MouseLeaveChangeButtonStaus(this.DeviceData, ButtonStatus.Normal);
        }

        /// <summary>
        /// Moves the selection to the entered tile and plays its enter storyboard toward toStatus.
        /// The sender must be a HomeMainButton, or the cast throws InvalidCastException. The label
        /// effect is keyed on the element name "DeviceData", so renaming that tile in XAML drops
        /// the effect without any error.
        /// </summary>
        private void MouseEnterChangeButtonStaus(object sender, ButtonStatus toStatus)
        {
            // Clearing the previous tile first keeps a single tile selected. On the first call the
            // field is null and this step is skipped.
            if (this._lastOverButton != null)
                this._lastOverButton.IsSelected = false;
            HomeMainButton button = (HomeMainButton) sender;
            button.IsSelected = true;
            this._lastOverButton = button;
            button.MouseEnterStoryboard(toStatus);
            if (!(button.Name == "DeviceData"))
                return;
            // If either lookup does not return a SolidColorBrush, the as cast gives null and
            // reading Color throws NullReferenceException.
            SolidColorBrush foreground = ResourceManager.GetBrushValue("Brush_Background_ModuleEntry_Hover") as SolidColorBrush;
            SolidColorBrush background = ResourceManager.GetBrushValue("Brush_Background_New_Label") as SolidColorBrush;
            // On enter, the hover brush color becomes the label's text color; on leave, the same
            // color moves to its background, so the two states swap roles.
            this.CreateColorAnimation(foreground.Color, background.Color);
            this.LabelAnimation(1.0);
        }

        /// <summary>
        /// Plays the leave storyboard without touching selection, so a tile left this way keeps
        /// IsSelected until another tile is entered.
        /// </summary>
        private void MouseLeaveChangeButtonStaus(object sender, ButtonStatus toStatus)
        {
            ((HomeMainButton) sender).MouseLeaveStoryboard(toStatus);
            if (!(((HomeMainButton) sender).Name == "DeviceData"))
                return;
            SolidColorBrush foreground = ResourceManager.GetBrushValue("Brush_Foreground_White") as SolidColorBrush;
            SolidColorBrush background = ResourceManager.GetBrushValue("Brush_Background_ModuleEntry_Hover") as SolidColorBrush;
            this.CreateColorAnimation(foreground.Color, background.Color);
            // For example, hovering Recover narrows DeviceData, so the label shrinks to 0.75;
            // hovering Remove returns DeviceData to Normal and the label to 1.0.
            if (toStatus == ButtonStatus.NarrowHeight)
                this.LabelAnimation(0.75);
            else
                this.LabelAnimation(1.0);
        }

        /// <summary>
        /// Scales New on both axes to zoom in one storyboard. New's RenderTransform must be a
        /// ScaleTransform for the property paths to resolve when Begin runs.
        /// </summary>
        private void LabelAnimation(double zoom)
        {
            new Storyboard() { Children = { this.CreateImageXAnimation(this.New, zoom), this.CreateImageYAnimation(this.New, zoom) } }.Begin();
        }

        /// <summary>
        /// Each animation has only a To value, so it starts from the brush's current color and a
        /// new hover picks up midway through an unfinished fade. Both animations target
        /// SolidColorBrush.Color on New, so its Foreground and Background must be solid brushes.
        /// </summary>
        private void CreateColorAnimation(Color foreground, Color background)
        {
            Storyboard storyboard = new Storyboard();
            ColorAnimation colorAnimation1 = new ColorAnimation(foreground, new Duration(TimeSpan.FromSeconds(0.38)));
            colorAnimation1.EasingFunction = this.GetEasingFunction();
            Storyboard.SetTarget(colorAnimation1, this.New);
            Storyboard.SetTargetProperty(colorAnimation1, new PropertyPath("(TextBlock.Foreground).(SolidColorBrush.Color)"));
            ColorAnimation colorAnimation2 = new ColorAnimation(background, new Duration(TimeSpan.FromSeconds(0.38)));
            colorAnimation2.EasingFunction = this.GetEasingFunction();
            Storyboard.SetTarget(colorAnimation2, this.New);
            Storyboard.SetTargetProperty(colorAnimation2, new PropertyPath("(TextBlock.Background).(SolidColorBrush.Color)"));
            storyboard.Children.Add(colorAnimation1);
            storyboard.Children.Add(colorAnimation2);
            storyboard.Begin();
        }

        /// <summary>
        /// Builds the ScaleX track. With one key frame it runs from the current scale to tozoom
        /// over _time seconds.
        /// </summary>
        private DoubleAnimationUsingKeyFrames CreateImageXAnimation(FrameworkElement control, double tozoom)
        {
            DoubleAnimationUsingKeyFrames animationUsingKeyFrames = this.CreateDoubleAnimation(control, new PropertyPath("(UIElement.RenderTransform).(ScaleTransform.ScaleX)"));
            animationUsingKeyFrames.KeyFrames.Add(this.CreateKeyFarms(this._time, tozoom));
            return animationUsingKeyFrames;
        }

        /// <summary>
        /// Same as the X track but for ScaleY, so the label keeps its proportions.
        /// </summary>
        private DoubleAnimationUsingKeyFrames CreateImageYAnimation(FrameworkElement control, double tozoom)
        {
            DoubleAnimationUsingKeyFrames animationUsingKeyFrames = this.CreateDoubleAnimation(control, new PropertyPath("(UIElement.RenderTransform).(ScaleTransform.ScaleY)"));
            animationUsingKeyFrames.KeyFrames.Add(this.CreateKeyFarms(this._time, tozoom));
            return animationUsingKeyFrames;
        }

        /// <summary>
        /// Returns an empty key-frame timeline bound to element and propertyPath; callers add the
        /// key frames.
        /// </summary>
        private DoubleAnimationUsingKeyFrames CreateDoubleAnimation(FrameworkElement element, PropertyPath propertyPath)
        {
            DoubleAnimationUsingKeyFrames timeline = new DoubleAnimationUsingKeyFrames();
            Storyboard.SetTarget(timeline, element);
            Storyboard.SetTargetProperty(timeline, propertyPath);
            return timeline;
        }

        /// <summary>
        /// KeyTime is measured from the timeline start, so the single frame reaches toValue after
        /// time seconds, for example 0.38.
        /// </summary>
        private EasingDoubleKeyFrame CreateKeyFarms(double time, double toValue)
        {
            return new EasingDoubleKeyFrame() { KeyTime = TimeSpan.FromSeconds(time), Value = toValue, EasingFunction = this.GetEasingFunction() };
        }

        /// <summary>
        /// Returns a new SineEase on each call, easing both ends of every fade and scale.
        /// </summary>
        private EasingFunctionBase GetEasingFunction()
        {
            return new SineEase() { EasingMode = EasingMode.EaseInOut };
        }
    }
}
