/*
 * Runs a promotional pop-up whose content comes from an ActivityModel passed in the dialog
 * parameters. DialogOpened hides the window's title and top buttons, reports the model's "opened"
 * tracking event, and fills the bound properties: background, title drawing, a body TextBlock with
 * one highlighted phrase, button texts and three gradient brushes. It then writes a setting under
 * the model's version to record whether the activity had started. Buy reports tracking and opens
 * the model's URL but leaves the dialog open. Close reports tracking and closes with true. Both
 * commands read the model stored on open, so they must not run before DialogOpened.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Core.Tracing;
using Module.Base.ViewModel.DialogWindow;
using Project.Enums.Control;
using Project.Shell.Utilities;
using Prism.Commands;
using Prism.Services.Dialogs;
using System;
using System.Diagnostics;

namespace Project.Shell.ViewModel.Window.Activity
{
    class ActivityViewModel : DialogWindowBase
    {
        /// <summary>
        /// Assigned only in DialogOpened. OnBuy, OnClose and the tracking calls dereference it, so
        /// it must be set before either command fires.
        /// </summary>
        private ActivityModel _christmas;

        private ImageSource bgImage;
        public ImageSource BgImage
        {
            get { return bgImage; }
            set
            {
                SetProperty(ref bgImage, value);
            }
        }

        private DrawingImage aTitle;
        public DrawingImage ATitle
        {
            get { return aTitle; }
            set { SetProperty(ref aTitle, value); }
        }

        private object aBody;
        public object ABody
        {
            get { return aBody; }
            set { SetProperty(ref aBody, value); }
        }

        private string buyContent;
        public string BuyContent
        {
            get { return buyContent; }
            set { SetProperty(ref buyContent, value); }
        }

        private Brush buyNormalBrush;
        public Brush BuyNormalBrush
        {
            get => buyNormalBrush;
            set
            {
                SetProperty(ref buyNormalBrush, value);
            }
        }

        private Brush buyHoverBrush;
        public Brush BuyHoverBrush
        {
            get => buyHoverBrush;
            set
            {
                SetProperty(ref buyHoverBrush, value);
            }
        }


        private Brush buyPressedBrush;
        public Brush BuyPressedBrush
        {
            get => buyPressedBrush;
            set
            {
                SetProperty(ref buyPressedBrush, value);
            }
        }

        private string cancelContent;
        public string CancelContent
        {
            get { return cancelContent; }
            set { SetProperty(ref cancelContent, value); }
        }

        public System.Windows.Input.ICommand CommandBuy { get; set; }

        public System.Windows.Input.ICommand CommandClose { get; set; }

        /// <summary>
        /// Fallback highlight colour. It is used for both stops when the model's highlight colour
        /// is empty or cannot be parsed, so the gradient shows as a single colour.
        /// </summary>
        private const string higtLightBrush = "#FFFEC802";

        public ActivityViewModel()
        {
            CommandBuy = new DelegateCommand(OnBuy);
            CommandClose = new DelegateCommand(OnClose);
        }

        public override void DialogOpened(IDialogParameters parameters)
        {
            base.DialogOpened(parameters);

            IsShowTitle = Visibility.Collapsed;
            VisibilityTopButton = Visibility.Collapsed;

            _christmas = parameters.GetValue<ActivityModel>(DialogWindowParameter.ActivityContent.ToString());
            SubmitTracking(_christmas.TrackOpened);

            CommandBuy = new DelegateCommand(OnBuy);
            CommandClose = new DelegateCommand(OnClose);
            InitContent(_christmas);

            // Exactly one flag is set: a started activity passes isClosePopup = true, and any
            // other activity passes isNotViewed = true. The other flag stays null.
            bool? isClosePopup = null;
            bool? isNotViewed = null;
            if (_christmas.IsActivityStart)
            {
                isClosePopup = true;
            }
            else
            {
                isNotViewed = true;
            }
            ActivityCheck.Instance.WriteSetting(_christmas.Version, isClosePopup, isNotViewed);
        }


        private void OnClose()
        {
            SubmitTracking(_christmas.TrackClickCancle);
            CloseDialog(true);
        }

        private void OnBuy()
        {
            SubmitTracking(_christmas.TrackClickBuy);
            // The dialog stays open after the page is opened, so only Close ends it.
            global::Utilities.TWeb.WebTool.OpenWebPage(_christmas.BuyUrl);
        }

        private void InitContent(ActivityModel christmas)
        {
           
            BgImage = christmas.BGImage;
            ATitle = christmas.TitleSVG;
            CreateBody(christmas);
            BuyContent = christmas.BuyContent;
            // Each button state gets its own left-to-right gradient. Empty model colours fall back
            // stop by stop to the constant pair for that state.
            BuyNormalBrush = CreateBrush(christmas.NormalBrush, buyNormalColor1, buyNormalColor2);
            BuyHoverBrush = CreateBrush(christmas.HoverBrush, buyHoverColor1, buyHoverColor2);
            BuyPressedBrush = CreateBrush(christmas.PressedBrush, buyPressedColor1, buyPressedColor2);
            CancelContent = christmas.CloseContent;
        }


        private void CreateBody(ActivityModel christmas)
        {
            // Splits the body around the highlight phrase. For example, Body "Save 50% today" with
            // HighlightText "50%" gives ["Save ", " today"], and the three runs rebuild "Save ",
            // "50%" (coloured) and " today". Only the first two pieces are placed around the
            // highlight.
            string[] bodySplit = christmas.Body.Split(new string[] { christmas.HighlightText }, StringSplitOptions.None);
            TextBlock tb = new TextBlock();
            tb.Foreground = Brushes.White;
            tb.TextWrapping = TextWrapping.Wrap;
            tb.TextAlignment = TextAlignment.Center;
            tb.FontSize = 18;

            // When the phrase does not occur, Split returns one element and the whole body is
            // shown as plain text.
            if (bodySplit.Length > 1)
            {
                var run = new System.Windows.Documents.Run();
                run.Text = bodySplit[0];
                tb.Inlines.Add(run);

                // Both stops use the model's highlight colour, so the highlighted run gets a solid
                // colour. An empty or unparsable value becomes the constant yellow.
                Brush highLightBrush = CreateBrush(
                    new ColorModel() { B1 = christmas.HighlightCorlor, B2 = christmas.HighlightCorlor },
                    higtLightBrush,
                    higtLightBrush);
                var run1 = new System.Windows.Documents.Run();
                run1.Text = christmas.HighlightText;
                run1.Foreground = highLightBrush;
                tb.Inlines.Add(run1);

                var run2 = new System.Windows.Documents.Run();
                run2.Text = bodySplit[1];
                tb.Inlines.Add(run2);
            }
            else
            {
                tb.Text = christmas.Body;
            }
            ABody = tb;
        }
        /// <summary>
        /// Any empty B1 or B2 is written back into the passed model as the default, so the model
        /// keeps the fallback afterwards. If either string fails to parse, both stops revert to the
        /// defaults, including one that was valid. For example, B1 "#FF0000" with B2 "abc" yields
        /// defaultC1 to defaultC2. The brush runs horizontally from the left middle (0,0.5) to the
        /// right middle (1,0.5).
        /// </summary>
        private Brush CreateBrush(ColorModel model, string defaultC1, string defaultC2)
        {
            if (string.IsNullOrEmpty(model.B1))
            {
                model.B1 = defaultC1;
            }
            if (string.IsNullOrEmpty(model.B2))
            {
                model.B2 = defaultC2;
            }
            Color color1;
            Color color2;
            try
            {
                color1 = (Color)ColorConverter.ConvertFromString(model.B1);
                color2 = (Color)ColorConverter.ConvertFromString(model.B2);
            }
            catch (Exception ex)
            {
                color1 = (Color)ColorConverter.ConvertFromString(defaultC1);
                color2 = (Color)ColorConverter.ConvertFromString(defaultC2);
            }
            var brush = new LinearGradientBrush()
            {
                StartPoint = new Point(0, 0.5),
                EndPoint = new Point(1, 0.5),
                GradientStops =
                {
                    new GradientStop()
                    {
                        Color = color1,
                        Offset = 0
                    },
                    new GradientStop()
                    {
                        Color = color2,
                        Offset = 1
                    }
                }
            };
            return brush;
        }

        /// <summary>
        /// Forwards the category, action and label carried by the model's TrackModel, so each
        /// event's identity comes entirely from the ActivityModel.
        /// </summary>
        private void SubmitTracking(TrackModel track)
        {
            TracingUserAction.Instance.SubmitAction(track.Category, track.Action, track.Lable);
        }


        /// <summary>
        /// Default gradient stops for the buy button. Hover uses the normal pair reversed, so the
        /// gradient flips direction under the mouse. Pressed uses darker shades.
        /// </summary>
        private const string buyNormalColor1 = "#FFE4312B";
        private const string buyNormalColor2 = "#FFFF8731";
        private const string buyHoverColor1 = "#FFFF8731";
        private const string buyHoverColor2 = "#FFE4312B";
        private const string buyPressedColor1 = "#FFE06B15";
        private const string buyPressedColor2 = "#FFBF1C16";

    }
}
