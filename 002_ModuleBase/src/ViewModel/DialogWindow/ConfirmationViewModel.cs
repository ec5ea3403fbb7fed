/*
 * Drives a general confirmation dialog configured by one ConfirmWindowParameter. DialogOpened
 * copies the title, description, button texts, icon and button type into properties whose setters
 * also toggle visibility and alignment. SetContent then turns a plain-text description into a
 * styled TextBlock, hooks up embedded link buttons, and lets the button type override the button
 * texts and style. Yes closes with true, while No and any hooked link button close with false.
 * Button texts are stored as resource keys and resolved only when the view reads them.
 */
using Prism.Commands;
using Prism.Services.Dialogs;
using Project.Enums.Control;
using Project.Enums.Control.ConfirmWindow;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Utilities.WPF.UI;
using Utilities;
using Module.Base.Model.Parameter;
using Resource.Utilities;

namespace Module.Base.ViewModel.DialogWindow
{
    public class ConfirmationViewModel : DialogWindowBase
    {
        #region Privite Field

        /// <summary>
        /// Set from the parameter and read by SetContent for the style choice and the text switch.
        /// Without a parameter it keeps its previous value.
        /// </summary>
        private ConfirmWindowButtonType _buttonType;
        private string confirmTitle;
        private object confirmDescrption;
        private string yesButtonText;
        private string noButtonText;
        private bool isYesVisbility;
        private bool isNoVisibility;
        private bool isIconVisibility;
        private ImageSource imageIcon;
        private bool isTitleVisibility;
        private HorizontalAlignment descriptionHorizontalAlignment;
        private Style yesButtonStyle;

        #endregion

        #region Public Property

        /// <summary>
        /// An empty title hides the title area and centers the description; a non-empty one shows
        /// the title and left-aligns the description. The title is stored as given, not looked up
        /// in resources.
        /// </summary>
        public string ConfirmTitle
        {
            get
            {
                return confirmTitle;
            }

            set
            {
                confirmTitle = value;
                IsTitleVisibility = !string.IsNullOrEmpty(value);
                if (string.IsNullOrEmpty(value))
                {
                    DescriptionHorizontalAlignment = HorizontalAlignment.Center;
                }
                else
                {
                    DescriptionHorizontalAlignment = HorizontalAlignment.Left;
                }

                RaisePropertyChanged(nameof(ConfirmTitle));
            }
        }

        public object ConfirmDescrption
        {
            get
            {
                return confirmDescrption;
            }

            set
            {
                confirmDescrption = value;

                RaisePropertyChanged(nameof(ConfirmDescrption));
            }
        }

        /// <summary>
        /// Holds a resource key, not display text. The getter resolves it through GetResourceValue
        /// on every read, so "Button_Ok" comes back as its localized text. Setting a null or empty
        /// key hides the Yes button.
        /// </summary>
        public string YesButtonText
        {
            get
            {
                return base.GetResourceValue(yesButtonText);
            }

            set
            {
                yesButtonText = value;
                IsYesVisbility = !string.IsNullOrEmpty(value);
                RaisePropertyChanged(nameof(YesButtonText));
            }
        }

        /// <summary>
        /// Follows the same key-then-resolve rule as YesButtonText. A null or empty key hides the
        /// No button.
        /// </summary>
        public string NoButtonText
        {
            get
            {
                return base.GetResourceValue(noButtonText);
            }

            set
            {
                noButtonText = value;
                IsNoVisibility = !string.IsNullOrEmpty(value);
                RaisePropertyChanged(nameof(NoButtonText));
            }
        }

        public bool IsYesVisbility
        {
            get
            {
                return isYesVisbility;
            }

            set
            {
                isYesVisbility = value;
                RaisePropertyChanged(nameof(IsYesVisbility));
            }
        }

        public bool IsNoVisibility
        {
            get
            {
                return isNoVisibility;
            }

            set
            {
                isNoVisibility = value;
                RaisePropertyChanged(nameof(IsNoVisibility));
            }
        }

        public bool IsIconVisibility
        {
            get
            {
                return isIconVisibility;
            }

            set
            {
                isIconVisibility = value;
                RaisePropertyChanged(nameof(IsIconVisibility));
            }
        }
        /// <summary>
        /// Setting a non-null image shows the icon area; null hides it.
        /// </summary>
        public ImageSource ImageIcon
        {
            get
            {
                return imageIcon;
            }

            set
            {
                imageIcon = value;
                IsIconVisibility = imageIcon != null;
                RaisePropertyChanged(nameof(ImageIcon));
            }
        }

        public bool IsTitleVisibility
        {
            get
            {
                return isTitleVisibility;
            }

            set
            {
                isTitleVisibility = value;
                RaisePropertyChanged(nameof(IsTitleVisibility));
            }
        }

        public HorizontalAlignment DescriptionHorizontalAlignment
        {
            get
            {
                return descriptionHorizontalAlignment;
            }

            set
            {
                descriptionHorizontalAlignment = value;
                RaisePropertyChanged(nameof(DescriptionHorizontalAlignment));
            }
        }

        /// <summary>
        /// Chosen in SetContent: the upgrade style for UpgradeNow, otherwise the normal OK style.
        /// </summary>
        public Style YesButtonStyle
        {
            get
            {
                return yesButtonStyle;
            }

            set
            {
                SetProperty(ref yesButtonStyle, value);
            }
        }

        #endregion

        #region Command
        public DelegateCommand YesCommand { get; set; }
        public DelegateCommand NoCommand { get; set; }
        #endregion

        #region Constructor

        public ConfirmationViewModel()
        {
            YesCommand = new DelegateCommand(YesCommandExcute);
            NoCommand = new DelegateCommand(NoCommandExcute);
            // Gives this dialog a 1-unit border, set once at construction.
            WindowBorderThickness = new Thickness(1);
        }

        private void NoCommandExcute()
        {
            this.CloseDialog(false);
        }

        private void YesCommandExcute()
        {
            this.CloseDialog(true);
        }
        #endregion


        public override void DialogOpened(IDialogParameters parameters)
        {
            // A missing or null parameter skips all the assignments below. Every property then
            // keeps its current value, and SetContent works on those values.
            var str = GetDialogParameterValue<ConfirmWindowParameter>(parameters, DialogWindowParameter.ConfirmMessage);
            if (str != null)
            {
                ConfirmTitle = str.tile;
                ConfirmDescrption = str.description;
                _buttonType = str.buttonType;
                YesButtonText = str.yesButtonContent;
                NoButtonText = str.noButtonContent;
                ImageIcon = str.icon;
            }

            // Must run after the assignments above, because it reads the description, title and
            // button type they set.
            SetContent();

        }

        private void SetContent()
        {
            // A string description becomes a wrapping 14-point TextBlock. It is centered when
            // there is no title and left-aligned otherwise, matching the alignment chosen in the
            // ConfirmTitle setter.
            if (ConfirmDescrption is string text)
            {
                TextBlock block = UITool.CreateTextBlock(text, ResourceManager.GetBrushValue(ResourceBrush.BrushForegroundExplian), true);
                block.TextWrapping = TextWrapping.Wrap;
                block.FontSize = 14;
                if (string.IsNullOrEmpty(ConfirmTitle))
                {
                    block.TextAlignment = TextAlignment.Center;
                }
                else
                {
                    block.TextAlignment = TextAlignment.Left;
                }

                ConfirmDescrption = block;
            }

            // For a TextBlock description, each Button inside an InlineUIContainer that has a
            // Command also closes the dialog with false when clicked, so following an embedded
            // link dismisses the confirmation. Only top-level inlines are scanned, and buttons
            // without a Command are left alone.
            if (ConfirmDescrption is TextBlock textBlock)
            {
                if (textBlock.Inlines.Count > 0)
                {
                    foreach (Inline item in textBlock.Inlines)
                    {
                        if (item is InlineUIContainer inlineUI)
                        {
                            if (inlineUI.Child is Button button)
                            {
                                if (button.Command != null)
                                {
                                    button.Click += (object s, RoutedEventArgs e) =>
                                    {
                                        this.NoCommandExcute();
                                    };
                                }
                            }
                        }
                    }
                }
            }

            if (_buttonType == ConfirmWindowButtonType.UpgradeNow)
            {
                YesButtonStyle = (Style)GetResourceObject("StyleUpgradeNow");
            }
            else
            {
                YesButtonStyle = (Style)GetResourceObject("StyleOK");
            }

            // The button type overrides the texts after the caller's values are applied. OK sets
            // the Yes key to "Button_Ok" and hides No even if the caller passed a No text. Cancel
            // sets only the No key, so the Yes button stays as the caller left it. Types not
            // listed keep the caller's texts.
            switch (_buttonType)
            {
                case ConfirmWindowButtonType.OK:

                    YesButtonText = "Button_Ok";
                    IsNoVisibility = false;
                    break;
                case ConfirmWindowButtonType.Cancel:

                    NoButtonText = "Button_Cancel";
                    break;
                case ConfirmWindowButtonType.OKCancel:

                    YesButtonText = "Button_Ok";
                    NoButtonText = "Button_Cancel";
                    break;
                case ConfirmWindowButtonType.Yes:
                    YesButtonText = "Button_Yes";
                    IsNoVisibility = false;
                    break;
                case ConfirmWindowButtonType.No:
                    NoButtonText = "Button_No";
                    break;
                case ConfirmWindowButtonType.YesNo:

                    YesButtonText = "Button_Yes";
                    NoButtonText = "Button_No";
                    break;

                // UpgradeNow pairs the upgrade style chosen above with the "feature_upgrade" text
                // and hides the No button.
                case ConfirmWindowButtonType.UpgradeNow:

                    YesButtonText = "feature_upgrade";
                    IsNoVisibility = false;
                    break;
                default:
                    break;
            }
        }
    }

}
