/*
 * Implements a templated WPF button that resizes itself and shows or hides parts of its template
 * with keyframe storyboards. A caller picks a ButtonStatus and calls MouseEnterStoryboard or
 * MouseLeaveStoryboard. Each call builds a new Storyboard, lets four helpers add height, tip,
 * content and image timelines to it, and starts it. The helpers look up named template parts
 * through GetElement, so the template must be applied first. Target sizes and offsets come from
 * dependency properties, and every keyframe uses the same sine easing. A separate path keeps the
 * template's Unlock button bound to UnlockCommand.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Project.Shell.Controls
{
    /// <summary>
    /// home button button
    /// </summary>
    public class HomeMainButton : Button
    {

        #region 字段

        /// <summary>
        /// Cached from the template in OnApplyTemplate; it stays null if the template has no Button
        /// named Unlock, and SetHelp then does nothing.
        /// </summary>
        private Button _UnlockBtn;

        /// <summary>
        /// Key time in seconds for the height, margin and image-scale keyframes, so each of those
        /// timelines reaches its target 0.38 s after it starts.
        /// </summary>
        private double _time = 0.38;

        //动画处理

        /// <summary>
        /// 内容扩展时间
        /// </summary>
        private double _contentExpandTime = 0.35;
        /// <summary>
        /// Key time used by CreateOpacityAnimation, so the tip and content panels fade over 0.35 s
        /// while their height moves over 0.38 s; _contentExpandTime does the same job for each
        /// child of ExpandedContent.
        /// </summary>
        private double _TitleHidetime = 0.35;

        #endregion

        #region 视图外观可依赖属性


            public static readonly DependencyProperty UnlockvisibilityProperty =
            DependencyProperty.Register("Unlockvisibility", typeof(Visibility), typeof(HomeMainButton), new PropertyMetadata(Visibility.Visible));


        public static readonly DependencyProperty ImageSourceProperty =
       DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(HomeMainButton),
           new PropertyMetadata(null));

        public static readonly DependencyProperty ImageDockProperty =
            DependencyProperty.Register("ImageDock", typeof(Dock), typeof(HomeMainButton),
                new PropertyMetadata(Dock.Left));

        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(HomeMainButton),
        new PropertyMetadata(""));

        public static readonly DependencyProperty TipProperty =
            DependencyProperty.Register("Tip", typeof(string), typeof(HomeMainButton),
        new PropertyMetadata(""));

        /// <summary>
        /// Typed as StackPanel so that CreateExpandContentAnimation can walk its Children; every
        /// child must be a FrameworkElement or the cast there throws.
        /// </summary>
        public static readonly DependencyProperty ExpandedContentProperty =
           DependencyProperty.Register("ExpandedContent", typeof(StackPanel), typeof(HomeMainButton),
               new PropertyMetadata(null));

        public static readonly DependencyProperty TextAlignmentTipProperty =
            DependencyProperty.Register("TextAlignmentTip", typeof(TextAlignment), typeof(HomeMainButton),
                new PropertyMetadata(TextAlignment.Left));

        public static readonly DependencyProperty VisibilityUnlockProperty =
            DependencyProperty.Register("VisibilityUnlock", typeof(Visibility), typeof(HomeMainButton),
                new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty ToY1Property =
            DependencyProperty.Register("ToY1", typeof(double), typeof(HomeMainButton),
                new PropertyMetadata(0.0));

        public static readonly DependencyProperty ToY2Property =
            DependencyProperty.Register("ToY2", typeof(double), typeof(HomeMainButton),
                new PropertyMetadata(0.0));

        /// <summary>
        /// FromY and ToY are the TranslateTransform.Y targets for every child of ExpandedContent:
        /// ToY when a storyboard expands the content, FromY when it collapses it.
        /// </summary>
        public static readonly DependencyProperty FromYProperty =
            DependencyProperty.Register("FromY", typeof(double), typeof(HomeMainButton),
                new PropertyMetadata(0.0));

        public static readonly DependencyProperty ToYProperty =
            DependencyProperty.Register("ToY", typeof(double), typeof(HomeMainButton),
                new PropertyMetadata(0.0));

        /// <summary>
        /// 标题位置
        /// </summary>
        public static readonly DependencyProperty TitleToYProperty =
         DependencyProperty.Register("TitleToY", typeof(double), typeof(HomeMainButton),
             new PropertyMetadata(0.0));

        /// <summary>
        /// 扩展内容的外边距
        /// </summary>
        public static readonly DependencyProperty ContentMarginProperty =
        DependencyProperty.Register("ContentMargin", typeof(Thickness), typeof(HomeMainButton),
            new PropertyMetadata(new Thickness()));

        /// <summary>
        /// 图片在上方
        /// </summary>
        public static readonly DependencyProperty IsTopImageProperty =
        DependencyProperty.Register("IsTopImage", typeof(bool), typeof(HomeMainButton),
            new PropertyMetadata(false));


        #endregion

        #region 视图尺寸可依赖属性

        /// <summary>
        /// 正常视图高度
        /// </summary>
        public static readonly DependencyProperty NormalHeightProperty =
            DependencyProperty.Register("NormalHeight", typeof(double), typeof(HomeMainButton),
                new PropertyMetadata(0.0));


        /// <summary>
        /// 正常视图宽度
        /// </summary>
        public static readonly DependencyProperty NormalWidthProperty =
            DependencyProperty.Register("NormalWidth", typeof(double), typeof(HomeMainButton),
                new PropertyMetadata(0.0));

        /// <summary>
        /// 中等视图高度
        /// </summary>
        public static readonly DependencyProperty MediumHeightProperty =
           DependencyProperty.Register("MediumHeight", typeof(double), typeof(HomeMainButton),
               new PropertyMetadata(0.0));

        /// <summary>
        /// Together with NormalHeight, MediumHeight and ToMinHeight, these are the height targets
        /// CrateChangeSizeAnimation chooses from; with the default 0.0 the button animates to zero
        /// height unless a style or caller sets them.
        /// </summary>
        public static readonly DependencyProperty ToMaxHeightProperty =
            DependencyProperty.Register("ToMaxHeight", typeof(double), typeof(HomeMainButton),
                new PropertyMetadata(0.0));

        public static readonly DependencyProperty ToMinHeightProperty =
            DependencyProperty.Register("ToMinHeight", typeof(double), typeof(HomeMainButton),
                new PropertyMetadata(0.0));

        public static readonly DependencyProperty ToMaxWidthProperty =
            DependencyProperty.Register("ToMaxWidth", typeof(double), typeof(HomeMainButton),
                new PropertyMetadata(0.0));

        public static readonly DependencyProperty ToMinWidthProperty =
            DependencyProperty.Register("ToMinWidth", typeof(double), typeof(HomeMainButton),
                new PropertyMetadata(0.0));

        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(HomeMainButton),
                new PropertyMetadata(false));

        /// <summary>
        /// Gates CreateTipAnimation and CreateImageAnimation: while it is false, which is the
        /// default, both return before adding anything, so only the size and content timelines run.
        /// </summary>
        public static readonly DependencyProperty IsHideTipProperty =
            DependencyProperty.Register("IsHideTip", typeof(bool), typeof(HomeMainButton),
                new PropertyMetadata(false));

        public static readonly DependencyProperty IsAnimationTipProperty =
           DependencyProperty.Register("IsAnimationTip", typeof(bool), typeof(HomeMainButton),
               new PropertyMetadata(true));




        #endregion

        #region 按钮命令属性

        /// <summary>
        /// The change callback sends every new value to the cached Unlock button, which covers a
        /// command assigned after the template was applied.
        /// </summary>
        public static readonly DependencyProperty UnlockCommandProperty =
            DependencyProperty.Register( "UnlockCommand", typeof( ICommand ), typeof( HomeMainButton ),
                                         new FrameworkPropertyMetadata( null, FrameworkPropertyMetadataOptions.AffectsRender, UnlockCommandChange ) );

        #endregion

        #region 构造器

        /// <summary>
        /// Points DefaultStyleKey at this type so WPF looks up the theme style and template keyed
        /// by HomeMainButton instead of the plain Button style.
        /// </summary>
        static HomeMainButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(HomeMainButton), 
                new FrameworkPropertyMetadata( typeof(HomeMainButton)));
        }

        #endregion

        #region 方法重写

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // FindName returns null when no element named Unlock exists, and the as cast gives
            // null for a non-Button, so both cases leave _UnlockBtn null.
            _UnlockBtn = Template.FindName( "Unlock", this ) as Button;
            if (_UnlockBtn != null)
            {
                // Handles a command set before the template was applied; UnlockCommandChange
                // handles one set afterwards.
                _UnlockBtn.Command = UnlockCommand;
            }
        }



        #endregion

        #region 属性

        /// <summary>
        /// 设置未解锁状态
        /// </summary>
        public Visibility Unlockvisibility
        {
            get { return (Visibility)GetValue(UnlockvisibilityProperty); }
            set { SetValue(UnlockvisibilityProperty, value); }
        }

        /// <summary>
        /// 按钮图片
        /// </summary>
        public ImageSource ImageSource
        {
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        /// <summary>
        /// 指定图片位置
        /// </summary>
        public Dock ImageDock
        {
            get { return (Dock)GetValue(ImageDockProperty); }
            set { SetValue(ImageDockProperty, value); }
        }

        /// <summary>
        /// 按钮标题
        /// </summary>
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// 按钮提示
        /// </summary>
        public string Tip
        {
            get { return (string)GetValue(TipProperty); }
            set { SetValue(TipProperty, value); }
        }

        /// <summary>
        /// 指定扩展内容
        /// </summary>
        public StackPanel ExpandedContent
        {
            get { return (StackPanel)GetValue(ExpandedContentProperty); }
            set { SetValue(ExpandedContentProperty, value); }
        }

        /// <summary>
        /// tip的对齐方式
        /// </summary>
        public TextAlignment TextAlignmentTip
        {
            get { return (TextAlignment)GetValue(TextAlignmentTipProperty); }
            set { SetValue(TextAlignmentTipProperty, value); }
        }

        /// <summary>
        /// 未解锁下方提示
        /// </summary>
        public Visibility VisibilityUnlock
        {
            get { return (Visibility)GetValue(VisibilityUnlockProperty); }
            set { SetValue(VisibilityUnlockProperty, value); }
        }

        /// <summary>
        /// 第一层容器偏移量
        /// </summary>
        public double ToY1
        {
            get { return (double)GetValue(ToY1Property); }
            set { SetValue(ToY1Property, value); }
        }

        /// <summary>
        /// 第二层容器偏移量
        /// </summary>
        public double ToY2
        {
            get { return (double)GetValue(ToY2Property); }
            set { SetValue(ToY2Property, value); }
        }

        /// <summary>
        /// 初始偏移量
        /// </summary>
        public double FromY
        {
            get { return (double)GetValue(FromYProperty); }
            set { SetValue(FromYProperty, value); }
        }

        /// <summary>
        /// 结束偏移量
        /// </summary>
        public double ToY
        {
            get { return (double)GetValue(ToYProperty); }
            set { SetValue(ToYProperty, value); }
        }

        /// <summary>
        /// 标题下移
        /// </summary>
        public double TitleToY
        {
            get { return (double)GetValue(TitleToYProperty); }
            set { SetValue(TitleToYProperty, value); }
        }

        /// <summary>
        /// 扩展内容的外边距
        /// </summary>
        public Thickness ContentMargin
        {
            get { return (Thickness)GetValue(ContentMarginProperty); }
            set { SetValue(ContentMarginProperty, value); }
        }

        /// <summary>
        /// 图写在上方
        /// </summary>
        public bool IsTopImage
        {
            get { return (bool)GetValue(IsTopImageProperty); }
            set { SetValue(IsTopImageProperty, value); }
        }

        /// <summary>
        /// 视图正常高度
        /// </summary>
        public double NormalHeight
        {
            get { return (double)GetValue(NormalHeightProperty); }
            set { SetValue(NormalHeightProperty, value); }
        }

        /// <summary>
        /// 视图正常宽度
        /// </summary>
        public double NormalWidth
        {
            get { return (double)GetValue(NormalWidthProperty); }
            set { SetValue(NormalWidthProperty, value); }
        }

        /// <summary>
        /// 中等高度
        /// </summary>
        public double MediumHeight
        {
            get { return (double)GetValue(MediumHeightProperty); }
            set { SetValue(MediumHeightProperty, value); }
        }

        /// <summary>
        /// 动画结束高度
        /// </summary>
        public double ToMaxHeight
        {
            get { return (double)GetValue(ToMaxHeightProperty); }
            set { SetValue(ToMaxHeightProperty, value); }
        }

        /// <summary>
        /// 动画变小高度
        /// </summary>
        public double ToMinHeight
        {
            get { return (double)GetValue(ToMinHeightProperty); }
            set { SetValue(ToMinHeightProperty, value); }
        }

        /// <summary>
        /// 动画结束宽度
        /// </summary>
        public double ToMaxWidth
        {
            get { return (double)GetValue(ToMaxWidthProperty); }
            set { SetValue(ToMaxWidthProperty, value); }
        }

        /// <summary>
        /// 动画变小宽度
        /// </summary>
        public double ToMinWidth
        {
            get { return (double)GetValue(ToMinWidthProperty); }
            set { SetValue(ToMinWidthProperty, value); }
        }

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        /// <summary>
        /// 是否隐藏Tip文本或者图片
        /// </summary>
        public bool IsHideTip
        {
            get { return (bool)GetValue(IsHideTipProperty); }
            set { SetValue(IsHideTipProperty, value); }
        }

        /// <summary>
        /// 是否动画
        /// </summary>
        public bool IsAnimationTip
        {
            get { return (bool)GetValue(IsAnimationTipProperty); }
            set { SetValue(IsAnimationTipProperty, value); }
        }

        #endregion

        #region 公开的函数

        /// <summary>
        /// 播放鼠标进入的故事板
        /// </summary>
        /// <param name="toStatus">目标状态</param>
        public void MouseEnterStoryboard(ButtonStatus toStatus)
        {
            // A new Storyboard on every call. Begin uses SnapshotAndReplace handoff by default, so
            // if an earlier storyboard is still animating the same properties, this one continues
            // from their current animated values without a jump.
            var storyboard = new Storyboard();
            // The helpers only append timelines that all start together at Begin. Call this only
            // after the template is applied, because CreateContentAnimation always looks up
            // template parts through GetElement, which reads Template.
            CrateChangeSizeAnimation(storyboard, toStatus);
            CreateTipAnimation(storyboard, toStatus);
            CreateContentAnimation(storyboard, toStatus);
            CreateImageAnimation(storyboard, toStatus);
            storyboard.Begin();
        }

        /// <summary>
        /// 播放鼠标移出的故事板
        /// </summary>
        /// <param name="toStatus">目标状态</param>
        public void MouseLeaveStoryboard(ButtonStatus toStatus)
        {
            // Builds exactly the same timelines as MouseEnterStoryboard; only the toStatus
            // argument decides the result.
            var storyboard = new Storyboard();
            CrateChangeSizeAnimation(storyboard, toStatus);
            CreateTipAnimation(storyboard, toStatus);
            CreateContentAnimation(storyboard, toStatus);
            CreateImageAnimation(storyboard, toStatus);
            storyboard.Begin();
        }


        #endregion

        #region 函数处理

        /// <summary>
        /// 按钮变化动画
        /// </summary>
        /// <param name="storyboard">故事板</param>
        /// <param name="tostatus">动画状态</param>
        private void CrateChangeSizeAnimation(Storyboard storyboard, ButtonStatus tostatus)
        {
            // 更改宽度and高度
            var toWidth = 0.0;
            var toHeigth = 0.0;
            // Each status picks a height. Normal and the width-only statuses use NormalHeight,
            // Expand and ExpandHeight use ToMaxHeight, Narrow and NarrowHeight use ToMinHeight,
            // and MediumHeight uses MediumHeight. Any other value reaches default and leaves 0.0,
            // which animates the button to zero height.
            switch (tostatus)
            {
                case ButtonStatus.Normal:
                    toWidth = NormalWidth;
                    toHeigth = NormalHeight;
                    break;
                case ButtonStatus.Expand:
                    toWidth = ToMaxWidth;
                    toHeigth = ToMaxHeight;
                    break;
                case ButtonStatus.ExpandWidth:
                    toWidth = ToMaxWidth;
                    toHeigth = NormalHeight;
                    break;
                case ButtonStatus.ExpandHeight:
                    toWidth = NormalWidth;
                    toHeigth = ToMaxHeight;
                    break;
                case ButtonStatus.Narrow: 
                    toWidth = ToMinWidth;
                    toHeigth = ToMinHeight;
                    break;
                case ButtonStatus.NarrowWidth:
                    toWidth = ToMinWidth;
                    toHeigth = NormalHeight;
                    break;
                case ButtonStatus.NarrowHeight:
                    toWidth = NormalWidth;
                    toHeigth = ToMinHeight;
                    break;
                case ButtonStatus.MediumHeight:
                    toHeigth = MediumHeight;
                    toWidth = NormalWidth;
                    break;
                default:
                    break;
            }

            // Only one height timeline, aimed at this button, goes into the storyboard; for
            // example, Expand with ToMaxHeight 200 moves Height to 200 over 0.38 s.
            storyboard.Children.Add(CreateHeightAnimation(this, toHeigth));

        }



        /// <summary>
        /// 图片、Tip动画
        /// </summary>
        /// <param name="storyboard"></param>
        /// <param name="tostatus"></param>
        private void CreateTipAnimation(Storyboard storyboard, ButtonStatus tostatus)
        {
            // Returns with nothing added while IsHideTip is false, leaving PART_TipPanel at
            // whatever height and opacity it already has.
            if (!IsHideTip) return;
            var control = GetElement("PART_TipPanel");//获得控件

            //动画高度
            var height = 0.0;

            //缩小 透明度=0
            bool isVisibility = true;
            // Statuses that keep the tip animate the panel to the tip's measured height. Narrow
            // and NarrowHeight keep height 0 and fade the panel out. Unlisted values keep height 0
            // but stay opaque.
            switch (tostatus)
            {   
                case ButtonStatus.Normal:
                case ButtonStatus.Expand:
                case ButtonStatus.ExpandWidth:
                case ButtonStatus.ExpandHeight:
                case ButtonStatus.NarrowWidth:
                case ButtonStatus.MediumHeight:
                    {
                        // The height comes from PART_Tip's ActualHeight, so it reflects the last
                        // layout pass; an element never laid out reports 0.
                        var control2 = GetElement("PART_Tip");//获得控件

                        var ocontrol = control2 as ContentControl;
                        if (ocontrol != null)
                        {
                            // A ContentControl tip must hold a StackPanel, or this cast throws.
                            height = ((StackPanel)ocontrol.Content).ActualHeight;
                        }
                        else
                        {
                            var otextblock = control2 as TextBlock;

                            // If the tip is neither a ContentControl nor a TextBlock, height stays
                            // 0 and the panel collapses while staying opaque.
                            if (otextblock != null)
                            {
                                height = otextblock.ActualHeight;
                            }
                        }
                       break;
                    }
                case ButtonStatus.Narrow:
                    isVisibility = false;
                    break;
                case ButtonStatus.NarrowHeight:
                    isVisibility = false;
                    break;
                default:
                    break;
            }
            // Height, opacity and margin timelines all target PART_TipPanel; PART_Tip is only
            // measured.
            storyboard.Children.Add(CreateHeightAnimation(control, height));
            storyboard.Children.Add(CreateOpacityAnimation(control, isVisibility));
            // A shown tip gets an 8-pixel top margin and a hidden one gets none, so the gap closes
            // along with the panel.
            storyboard.Children.Add(CreateThicknessAnimation(control, isVisibility ? new Thickness(0, 8, 0, 0) : new Thickness()));
        }

        /// <summary>
        /// 内容初始状态
        /// </summary>
        /// <param name="storyboard"></param>
        /// <param name="tostatus"></param>
        private void CreateContentAnimation(Storyboard storyboard, ButtonStatus tostatus)
        {
            // Unlike the tip and image parts, PART_ContentPanel is looked up whatever IsHideTip
            // holds.
            var control = GetElement("PART_ContentPanel");//获得控件

            //动画高度
            var height = 0.0;

            //缩小 透明度=0
            bool isVisibility = false;

            //动画内容显示
            bool isexpand = false;
            // Only the three Expand statuses show content. Every other status, including
            // MediumHeight and default, leaves height 0, opacity 0 and isexpand false, which
            // collapses the panel.
            switch (tostatus)
            {
                case ButtonStatus.Expand:
                case ButtonStatus.ExpandWidth:
                case ButtonStatus.ExpandHeight:
                    var ocontrol = (ContentControl)GetElement("PART_C2");
                    // PART_C2 must be a ContentControl holding a StackPanel, or these casts throw;
                    // its ActualHeight from the last layout gives the open height.
                    height = ((StackPanel)ocontrol.Content).ActualHeight;
                    isVisibility = true;
                    isexpand = true;
                    // Sets a negative bottom margin equal to the content height; for example, 120
                    // gives Thickness(0,0,0,-120). It is assigned only here, so collapsing
                    // statuses leave the last value in place.
                    ContentMargin = new Thickness(0,0,0,-height);
                    break;
                case ButtonStatus.Normal:
                    break;
                case ButtonStatus.Narrow:
                    break;
                case ButtonStatus.NarrowWidth:
                    break;
                case ButtonStatus.NarrowHeight:
                    break;
                default:
                    break;
            }
            storyboard.Children.Add(CreateHeightAnimation(control, height));
            storyboard.Children.Add(CreateOpacityAnimation(control, isVisibility));

            // The children of ExpandedContent go into the same storyboard: toward ToY and opacity
            // 1 when isexpand is true, otherwise toward FromY and opacity 0.
            CreateExpandContentAnimation(storyboard, isexpand);
        }

        /// <summary>
        /// 图片动画
        /// </summary>
        /// <param name="storyboard"></param>
        /// <param name="tostatus"></param>
        private void CreateImageAnimation(Storyboard storyboard, ButtonStatus tostatus)
        {
            // Same gate as CreateTipAnimation: nothing is scaled while IsHideTip is false.
            if (!IsHideTip) return;

            var control = GetElement("IMG2");//获得控件

            // The ScaleX and ScaleY property paths below resolve only against a ScaleTransform, so
            // any other RenderTransform on IMG2 is replaced with a fresh identity scale.
            if (!(control.RenderTransform is ScaleTransform))
            {

                var scaletransform = new ScaleTransform();


                control.RenderTransform = scaletransform;
            }

            Console.WriteLine(control.RenderTransform.ToString());

            // NarrowHeight shrinks the image to 70% on both axes; every other status scales it
            // back to 100%.
            if (tostatus == ButtonStatus.NarrowHeight)
            {
                storyboard.Children.Add(CreateImageXAnimation(control, 0.7));
                storyboard.Children.Add(CreateImageYAnimation(control, 0.7));
            }
            else
            {
                storyboard.Children.Add(CreateImageXAnimation(control, 1));
                storyboard.Children.Add(CreateImageYAnimation(control, 1));
            }
        }

        /// <summary>
        /// 创建X轴动画
        /// </summary>
        /// <param name="control"></param>
        /// <returns></returns>
        private DoubleAnimationUsingKeyFrames CreateImageXAnimation(FrameworkElement control, double tozoom)
        {
            var animation = CreateDoubleAnimation(control,
                new PropertyPath("(UIElement.RenderTransform).(ScaleTransform.ScaleX)"));
            // A single keyframe, so ScaleX moves from its current value to tozoom over _time.
            animation.KeyFrames.Add(CreateKeyFarms(_time, tozoom));
            return animation;
        }

        /// <summary>
        /// 创建Y轴动画
        /// </summary>
        /// <param name="control"></param>
        /// <returns></returns>
        private DoubleAnimationUsingKeyFrames CreateImageYAnimation(FrameworkElement control, double tozoom)
        {
            var animation = CreateDoubleAnimation(control,
                new PropertyPath("(UIElement.RenderTransform).(ScaleTransform.ScaleY)"));
            animation.KeyFrames.Add(CreateKeyFarms(_time, tozoom));
            return animation;
        }

        /// <summary>
        /// 创建外边距
        /// </summary>
        /// <param name="control"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        private ThicknessAnimationUsingKeyFrames CreateThicknessAnimation(FrameworkElement control, Thickness to)
        {
            // Built directly instead of through CreateDoubleAnimation because Margin is a
            // Thickness, but it uses the same key time and easing as the double timelines.
            var animation = new ThicknessAnimationUsingKeyFrames();
            Storyboard.SetTarget(animation, control);
            Storyboard.SetTargetProperty(animation, new PropertyPath(MarginProperty));
            var keyFrame = new EasingThicknessKeyFrame
            {
                KeyTime = TimeSpan.FromSeconds(_time),
                Value = to,
                EasingFunction = GetEasingFunction()
            };
            animation.KeyFrames.Add(keyFrame);
            return animation;
        }


        /// <summary>
        /// 创建高度动画
        /// </summary>
        /// <param name="control"></param>
        /// <param name="toHeight"></param>
        /// <returns></returns>
        private DoubleAnimationUsingKeyFrames CreateHeightAnimation(FrameworkElement control, double toHeight)
        {
            // The storyboard's default HoldEnd fill keeps the target height after the timeline
            // ends, until a later storyboard replaces it.
            var animation = CreateDoubleAnimation(control, new PropertyPath(HeightProperty));
            animation.KeyFrames.Add(CreateKeyFarms(_time, toHeight));
            return animation;
        }

        /// <summary>
        /// 创建宽度动画
        /// </summary>
        /// <param name="control"></param>
        /// <param name="toWidth"></param>
        /// <returns></returns>
        private DoubleAnimationUsingKeyFrames CreateWidthAnimation(FrameworkElement control, double toWidth)
        {
            var animation = CreateDoubleAnimation(control, new PropertyPath(WidthProperty));
            animation.KeyFrames.Add(CreateKeyFarms(_time, toWidth));
            return animation;
        }

        /// <summary>
        /// 创建透明度动画
        /// </summary>
        /// <param name="control"></param>
        /// <param name="isVisible"></param>
        /// <returns></returns>
        private DoubleAnimationUsingKeyFrames CreateOpacityAnimation(FrameworkElement control, bool isVisible)
        {
            var animation = CreateDoubleAnimation(control, new PropertyPath(OpacityProperty));
            // Ends at 1 when visible and 0 otherwise, using the 0.35 s key time instead of _time.
            animation.KeyFrames.Add(CreateKeyFarms(_TitleHidetime, isVisible ? 1 : 0));
            return animation;
        }


        /// <summary>
        /// 创建扩展内容的动画
        /// </summary>
        /// <param name="storyboard"></param>
        /// <param name="isExpand"></param>
        private void CreateExpandContentAnimation(Storyboard storyboard, bool isExpand)
        {
            // Without ExpandedContent there are no children to stagger, so nothing is added.
            if (ExpandedContent == null)
            {
                return;
            }
            var timeOffset = 0.0;
            // Each child starts 0.03 s after the one before. With four children the begin times
            // are 0, 0.03, 0.06 and 0.09 s, and the last one finishes at 0.09 + 0.35 = 0.44 s.
            foreach (var item in ExpandedContent.Children)
            {
                
                // The cast needs every child to be a FrameworkElement.
                var animaY = CreateAnimationY((FrameworkElement)item, isExpand ? ToY : FromY, _contentExpandTime);
                animaY.BeginTime = TimeSpan.FromSeconds(timeOffset);
                storyboard.Children.Add(animaY);
                var animatioOpacity = CreateAnimationOpacity((FrameworkElement)item, isExpand ? 1 : 0,
                                                             _contentExpandTime);
                animatioOpacity.BeginTime = TimeSpan.FromSeconds(timeOffset);
                storyboard.Children.Add(animatioOpacity);
                timeOffset += 0.03;
            }
        }

        /// <summary>
        /// 创建Y方向动画
        /// </summary>
        /// <param name="element"></param>
        /// <param name="toValue"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        private DoubleAnimationUsingKeyFrames CreateAnimationY(FrameworkElement element, double toValue, double time)
        {
            // RenderTransform.Y resolves only against a TranslateTransform, so any other transform
            // on the child is replaced with a zero-offset one before the path is used.
            if (!(element.RenderTransform is TranslateTransform))
            {
                element.RenderTransform = new TranslateTransform();
            }
            var animation = CreateDoubleAnimation(element, new PropertyPath("RenderTransform.Y"));
            animation.KeyFrames.Add(CreateKeyFarms(time, toValue));
            return animation;
        }


        /// <summary>
        /// Works like CreateOpacityAnimation but takes a numeric target and a key time from the
        /// caller; it is used for the staggered children.
        /// </summary>
        private DoubleAnimationUsingKeyFrames CreateAnimationOpacity(FrameworkElement element, double toValue, double time)
        {
            var animation = CreateDoubleAnimation(element, new PropertyPath(OpacityProperty));
            animation.KeyFrames.Add(CreateKeyFarms(time, toValue));
            return animation;
        }
        /// <summary>
        /// 创建基本动画
        /// </summary>
        /// <param name="element"></param>
        /// <param name="propertyPath"></param>
        /// <returns></returns>
        private DoubleAnimationUsingKeyFrames CreateDoubleAnimation(FrameworkElement element, PropertyPath propertyPath)
        {
            // Target and property are attached to the timeline itself, so the storyboard can drive
            // elements inside the template without a name scope.
            var animation = new DoubleAnimationUsingKeyFrames();
            Storyboard.SetTarget(animation, element);
            Storyboard.SetTargetProperty(animation, propertyPath);
            return animation;
        }

        /// <summary>
        /// 创建关键帧
        /// </summary>
        /// <param name="time"></param>
        /// <param name="toValue"></param>
        /// <returns></returns>
        private EasingDoubleKeyFrame CreateKeyFarms(double time, double toValue)
        {
            // With one keyframe the timeline interpolates from the property's current value to
            // toValue and reaches it after time seconds.
            return new EasingDoubleKeyFrame
            {
                KeyTime = TimeSpan.FromSeconds(time),
                Value = toValue,
                EasingFunction = GetEasingFunction()
            };
        }

        /// <summary>
        /// 获得动画效果类
        /// </summary>
        /// <returns></returns>
        private EasingFunctionBase GetEasingFunction()
        {
            // A new SineEase for each keyframe; EaseInOut makes each move start and end slowly.
            return new SineEase { EasingMode = EasingMode.EaseInOut };
        }

        /// <summary>
        /// 获得元素
        /// </summary>
        /// <param name="elementName">元素名</param>
        /// <returns></returns>
        private FrameworkElement GetElement(string elementName)
        {
            // FindName returns null for a missing name, and this cast passes the null through,
            // while a match that is not a FrameworkElement throws. Template must already be set,
            // as it is after OnApplyTemplate.
            return (FrameworkElement)Template.FindName(elementName, this);
        }




        #endregion

        /// <summary>
        /// 解锁按钮点击--带有特殊格式的命令
        /// </summary>
        public ICommand UnlockCommand
        {
            get { return (ICommand)GetValue(UnlockCommandProperty); }
            set { SetValue(UnlockCommandProperty, value); }
        }

        /// <summary>
        /// Static property-changed callback that forwards to the instance so the new command
        /// reaches the Unlock button.
        /// </summary>
        private static void UnlockCommandChange( DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs )
        {
            ( (HomeMainButton)dependencyObject ).SetHelp();
        }

        /// <summary>
        /// 设置附属按钮的命令
        /// </summary>
        private void SetHelp()
        {
            // Before OnApplyTemplate runs, _UnlockBtn is null and the assignment is skipped;
            // OnApplyTemplate then copies the current command itself.
            if( _UnlockBtn != null )
            {
                _UnlockBtn.Command = UnlockCommand;
            }
        }

    }
}
