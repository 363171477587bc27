using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using obrenix.allinone.interfaces;
using obrenix.allinone.interfaces.controls;
using obrenix.allinone.interfaces.Model;
using SelectEffect = obrenix.allinone.interfaces.controls.SelectEffect;
using UserControl = System.Windows.Controls.UserControl;

namespace obrenix.allinone.controls
{
    public partial class ProfileCard : UserControl, ISelectableControl, IHoverableControl
    {
        /// <summary>
        /// Brushes are looked up in the application resources when the type is first used. Those
        /// keys must already be in Application.Current's resources by then. FindResource throws if
        /// a key is missing, and the cast throws if the resource is not a SolidColorBrush.
        /// </summary>
        private static readonly SolidColorBrush DEFAULT_TEXT_BRUSH =
            (SolidColorBrush)Application.Current.FindResource("AppTextColor");

        private static readonly SolidColorBrush HOVER_TEXT_BRUSH =
            (SolidColorBrush)Application.Current.FindResource("AppTextSelectColor");

        private static readonly SolidColorBrush DEFAULT_MODEL_NAME_BRUSH =
            (SolidColorBrush)Application.Current.FindResource("AppCardColor");

        /// <summary>
        /// Static field initializers run in the order they are written. The brush fields above must
        /// stay above the registrations that use them as defaults, or those defaults become null.
        /// The path constants are compile-time constants, so their position below does not matter.
        /// </summary>
        public static readonly DependencyProperty OnBoardImagePathProperty =
            DependencyProperty.Register(nameof(OnBoardImagePath),
                typeof(string), typeof(ProfileCard),
                new PropertyMetadata(ONBOARD_DEFAULT_IMAGE_PATH));

        public static readonly DependencyProperty LinkedImagePathProperty =
            DependencyProperty.Register(nameof(LinkedImagePath),
                typeof(string), typeof(ProfileCard),
                new PropertyMetadata(LINKED_DEFAULT_IMAGE_PATH));

        public static readonly DependencyProperty ProfileImageProperty =
            DependencyProperty.Register(nameof(ProfileImage),
                typeof(ImageSource), typeof(ProfileCard),
                new PropertyMetadata(null));

        public static readonly DependencyProperty ExportImagePathProperty =
            DependencyProperty.Register(nameof(ExportImagePath),
                typeof(string), typeof(ProfileCard),
                new PropertyMetadata(EXPORT_DEFAULT_IMAGE_PATH));

        public static readonly DependencyProperty ProfileNameBackgroundProperty =
            DependencyProperty.Register(nameof(ProfileNameBackground),
                typeof(SolidColorBrush), typeof(ProfileCard),
                new PropertyMetadata(DEFAULT_MODEL_NAME_BRUSH));

        public static readonly DependencyProperty UnSelectBackgroundProperty =
            DependencyProperty.Register(nameof(UnSelectBackground),
                typeof(SolidColorBrush), typeof(ProfileCard),
                new PropertyMetadata(null));

        public static readonly DependencyProperty SelectBackgroundProperty =
            DependencyProperty.Register(nameof(SelectBackground),
                typeof(SolidColorBrush), typeof(ProfileCard),
                new PropertyMetadata(null));

        public static readonly DependencyProperty CardBorderBrushProperty =
            DependencyProperty.Register(nameof(CardBorderBrush),
                typeof(SolidColorBrush),
                typeof(ProfileCard),
                new PropertyMetadata(null));

        public static readonly DependencyProperty UnHoverBackgroundProperty =
            DependencyProperty.Register(nameof(UnHoverBorderBrush),
                typeof(SolidColorBrush),
                typeof(ProfileCard),
                new PropertyMetadata(null));

        public static readonly DependencyProperty HoverBackgroundProperty =
            DependencyProperty.Register(nameof(HoverBorderBrush),
                typeof(SolidColorBrush),
                typeof(ProfileCard),
                new PropertyMetadata(null));

        /// <summary>
        /// Turning edit mode on copies the current Text into ProfileName. TextChanged uses that
        /// copy to decide whether a rejected rename can be rolled back.
        /// </summary>
        public static readonly DependencyProperty IsEditModeProperty =
            DependencyProperty.Register(nameof(IsEditMode),
                typeof(bool),
                typeof(ProfileCard),
                new PropertyMetadata(false, EditModeChanged));

        public static readonly DependencyProperty OnBoardProfilesProperty =
            DependencyProperty.Register(nameof(OnBoardProfiles),
                typeof(ObservableCollection<IProfileModelItem>), typeof(ProfileCard),
                new PropertyMetadata(null));

        public static readonly DependencyProperty IsPopupProperty =
            DependencyProperty.Register(nameof(IsPopup), typeof(bool), typeof(ProfileCard),
                new PropertyMetadata(false));

        public static readonly DependencyProperty IsSelectableProperty =
            DependencyProperty.Register(nameof(IsSelectable), typeof(bool), typeof(ProfileCard),
                new PropertyMetadata(true));

        public static readonly DependencyProperty IsHoverProperty =
            DependencyProperty.Register(nameof(IsHover), typeof(bool), typeof(ProfileCard),
                new PropertyMetadata(false, OnHoverStatusChanged));

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register(nameof(Text), typeof(string), typeof(ProfileCard),
                new PropertyMetadata(string.Empty, TextChanged));

        public static readonly DependencyProperty TextColorProperty =
            DependencyProperty.Register(nameof(TextColor), typeof(SolidColorBrush), typeof(ProfileCard),
                new PropertyMetadata(DEFAULT_TEXT_BRUSH));

        public static readonly DependencyProperty DefaultTextColorProperty =
            DependencyProperty.Register(nameof(DefaultTextColor), typeof(SolidColorBrush), typeof(ProfileCard),
                new PropertyMetadata(DEFAULT_TEXT_BRUSH));

        public static readonly DependencyProperty HoverTextColorProperty =
            DependencyProperty.Register(nameof(HoverTextColor), typeof(SolidColorBrush), typeof(ProfileCard),
                new PropertyMetadata(HOVER_TEXT_BRUSH));

        public static readonly DependencyProperty IsEditableProperty =
            DependencyProperty.Register(nameof(IsEditable), typeof(bool), typeof(ProfileCard),
                new PropertyMetadata(true));

        public static readonly DependencyProperty SelectedTextColorProperty =
            DependencyProperty.Register(nameof(SelectedTextColor),
                typeof(SolidColorBrush), typeof(ProfileCard),
                new PropertyMetadata(null));

        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register(nameof(IsSelected),
                typeof(bool), typeof(ProfileCard),
                new PropertyMetadata(false,
                    OnSelectedStatusChanged));

        /// <summary>
        /// Both tooltip properties share one callback, which rewrites both tooltip texts every time
        /// either one changes.
        /// </summary>
        public static readonly DependencyProperty ExportTipTextProperty =
            DependencyProperty.Register(nameof(ExportTipText),
                typeof(string),
                typeof(ProfileCard),
                new PropertyMetadata(string.Empty, TipTextChanged));

        public static readonly DependencyProperty OnboardTipTextProperty =
            DependencyProperty.Register(nameof(OnboardTipText),
                typeof(string),
                typeof(ProfileCard),
                new PropertyMetadata(string.Empty, TipTextChanged));

        public static readonly DependencyProperty IsLinkedProperty =
            DependencyProperty.Register(nameof(IsLinked),
                typeof(bool), typeof(ProfileCard), new PropertyMetadata(true));

        private const string NONE_IMAGE_PATH = "pack://application:,,,/obrenix.allinone.resources;component/Image/None.png";
        private const string ONBOARD_DEFAULT_IMAGE_PATH = "pack://application:,,,/obrenix.allinone.resources;component/Image/ProfileOnBoard_Default.png";
        private const string ONBOARD_SELECTED_IMAGE_PATH = "pack://application:,,,/obrenix.allinone.resources;component/Image/ProfileOnBoard_Selected.png";

        private const string LINKED_DEFAULT_IMAGE_PATH = "pack://application:,,,/obrenix.allinone.resources;component/Image/ProfileLink_Default.png";
        private const string LINKED_SELECTED_IMAGE_PATH = "pack://application:,,,/obrenix.allinone.resources;component/Image/ProfileLink_Default.png";

        private const string EXPORT_DEFAULT_IMAGE_PATH = "pack://application:,,,/obrenix.allinone.resources;component/Image/ProfileExport_Default2.png";
        private const string EXPORT_SELECTED_IMAGE_PATH = "pack://application:,,,/obrenix.allinone.resources;component/Image/ProfileExport_Selected.png";

        public delegate void OnBoardProfileClickHandler(object profile, object boardProfile);

        /// <summary>
        /// Returning false rejects the rename. The old name is restored only if it equals
        /// ProfileName, the text saved when editing began. With several subscribers, Invoke returns
        /// only the last one's result.
        /// </summary>
        public delegate bool OnTextChangedHandler(ProfileCard sender, string oldValue);

        public delegate void OnExportClickHandler(object profile);

        public event OnTextChangedHandler? OnTextChanged;

        public event OnBoardProfileClickHandler? OnBoardProfileClick;

        public event OnExportClickHandler? OnExportClick;

        /// <summary>
        /// This is a plain property, not a dependency property. EditModeChanged fills it when
        /// editing starts, and TextChanged reads it.
        /// </summary>
        public string ProfileName { get; set; }
        public ProfileCard()
        {
            InitializeComponent();
            // Selection visuals are reapplied on Loaded. The IsSelected callback runs only when
            // the value changes, so a card that stays unselected would otherwise keep the default
            // name background instead of UnSelectBackground. A card selected before its brushes
            // were set would also show stale colours. Loaded can fire more than once, and
            // reapplying gives the same result.
            Loaded += ProfileCard_Loaded;
        }

        private void ProfileCard_Loaded(object sender, RoutedEventArgs e)
        {
            TextColor = IsSelected ? HoverTextColor : DefaultTextColor;
            Foreground = TextColor;
            ProfileNameBackground = IsSelected ? SelectBackground : UnSelectBackground;
            OnBoardImagePath = IsSelected ? ONBOARD_SELECTED_IMAGE_PATH : ONBOARD_DEFAULT_IMAGE_PATH;
            LinkedImagePath = IsSelected ? LINKED_DEFAULT_IMAGE_PATH : LINKED_DEFAULT_IMAGE_PATH;
        }

        // ReSharper disable once InconsistentNaming
        public string OnBoardImagePath
        {
            get => (string)GetValue(OnBoardImagePathProperty);
            set => SetValue(OnBoardImagePathProperty, value);
        }

        // ReSharper disable once InconsistentNaming
        public string LinkedImagePath
        {
            get => (string)GetValue(LinkedImagePathProperty);
            set => SetValue(LinkedImagePathProperty, value);
        }

        public ImageSource ProfileImage
        {
            get => (ImageSource)GetValue(ProfileImageProperty);
            set => SetValue(ProfileImageProperty, value);
        }

        public string ExportImagePath
        {
            get => (string)GetValue(ExportImagePathProperty);
            set => SetValue(ExportImagePathProperty, value);
        }

        public SolidColorBrush ProfileNameBackground
        {
            get => (SolidColorBrush)GetValue(ProfileNameBackgroundProperty);
            set => SetValue(ProfileNameBackgroundProperty, value);
        }

        public SolidColorBrush UnSelectBackground
        {
            get => (SolidColorBrush)GetValue(UnSelectBackgroundProperty);
            set => SetValue(UnSelectBackgroundProperty, value);
        }

        public SolidColorBrush SelectBackground
        {
            get => (SolidColorBrush)GetValue(SelectBackgroundProperty);
            set => SetValue(SelectBackgroundProperty, value);
        }

        public SolidColorBrush CardBorderBrush
        {
            get => (SolidColorBrush)GetValue(CardBorderBrushProperty);
            set => SetValue(CardBorderBrushProperty, value);
        }

        // ReSharper disable once InconsistentNaming
        public SolidColorBrush UnHoverBorderBrush
        {
            get => (SolidColorBrush)GetValue(UnHoverBackgroundProperty);
            set => SetValue(UnHoverBackgroundProperty, value);
        }

        // ReSharper disable once InconsistentNaming
        public SolidColorBrush HoverBorderBrush
        {
            get => (SolidColorBrush)GetValue(HoverBackgroundProperty);
            set => SetValue(HoverBackgroundProperty, value);
        }

        public bool IsEditMode
        {
            get => (bool)GetValue(IsEditModeProperty);
            set => SetValue(IsEditModeProperty, value);
        }

        public ObservableCollection<IProfileModelItem> OnBoardProfiles
        {
            get => (ObservableCollection<IProfileModelItem>)GetValue(OnBoardProfilesProperty);
            set => SetValue(OnBoardProfilesProperty, value);
        }

        public bool IsPopup
        {
            get => (bool)GetValue(IsPopupProperty);
            set => SetValue(IsPopupProperty, value);
        }

        public bool IsSelectable
        {
            get => (bool)GetValue(IsSelectableProperty);
            set => SetValue(IsSelectableProperty, value);
        }

        public bool IsHover
        {
            get => (bool)GetValue(IsHoverProperty);
            set => SetValue(IsHoverProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public SolidColorBrush TextColor
        {
            get => (SolidColorBrush)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public SolidColorBrush DefaultTextColor
        {
            get => (SolidColorBrush)GetValue(DefaultTextColorProperty);
            set => SetValue(DefaultTextColorProperty, value);
        }

        public SolidColorBrush HoverTextColor
        {
            get => (SolidColorBrush)GetValue(HoverTextColorProperty);
            set => SetValue(HoverTextColorProperty, value);
        }

        public bool IsEditable
        {
            get => (bool)GetValue(IsEditableProperty);
            set => SetValue(IsEditableProperty, value);
        }

        /// <summary>
        /// This only works while the control is enabled. TextColor is set before IsHover so that
        /// OnHoverStatusChanged copies the new colour into Foreground.
        /// </summary>
        public void SetHover(bool flag)
        {
            if (IsEnabled)
            {
                TextColor = flag ? HoverTextColor : DefaultTextColor;
                IsHover = flag;
            }
        }

        /// <summary>
        /// Forwards the interface member to FrameworkElement.DataContext, so both refer to the same
        /// value.
        /// </summary>
        object IHoverableControl.DataContext
        {
            get => DataContext;
            set => DataContext = value;
        }

        public event SelectEffect.SelectEffectSelectedHandler OnSelected;
        public event SelectEffect.SelectEffectOnClickHandler OnClick;

        public SolidColorBrush SelectedTextColor
        {
            get => (SolidColorBrush)GetValue(SelectedTextColorProperty);
            set => SetValue(SelectedTextColorProperty, value);
        }

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        public string ExportTipText
        {
            get => (string)GetValue(ExportTipTextProperty);
            set => SetValue(ExportTipTextProperty, value);
        }

        public string OnboardTipText
        {
            get => (string)GetValue(OnboardTipTextProperty);
            set => SetValue(OnboardTipTextProperty, value);
        }

        public bool IsLinked
        {
            get => (bool)GetValue(IsLinkedProperty);
            set => SetValue(IsLinkedProperty, value);
        }

        /// <summary>
        /// Hover styling applies only to selectable cards. TextColor must change before IsHover for
        /// the same reason as in SetHover. If IsHover is already true, its callback does not run
        /// and Foreground is not refreshed.
        /// </summary>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            if (IsSelectable)
            {
                TextColor = HoverTextColor;
                OnBoardImagePath = ONBOARD_SELECTED_IMAGE_PATH;
                LinkedImagePath = LINKED_DEFAULT_IMAGE_PATH;
                ExportImagePath = EXPORT_SELECTED_IMAGE_PATH;
                IsHover = true;
            }
        }

        /// <summary>
        /// On leave, the visuals fall back to the selected or unselected look, not always to the
        /// default.
        /// </summary>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            if (IsSelectable)
            {
                TextColor = IsSelected ? HoverTextColor : DefaultTextColor;
                OnBoardImagePath = IsSelected ? ONBOARD_SELECTED_IMAGE_PATH : ONBOARD_DEFAULT_IMAGE_PATH;
                LinkedImagePath = IsSelected ? LINKED_DEFAULT_IMAGE_PATH : LINKED_DEFAULT_IMAGE_PATH;
                ExportImagePath = IsSelected ? EXPORT_SELECTED_IMAGE_PATH : EXPORT_DEFAULT_IMAGE_PATH;
                IsHover = false;
            }
        }

        protected override void OnTouchEnter(TouchEventArgs e)
        {
            base.OnTouchEnter(e);
            if (IsSelectable)
            {
                TextColor = HoverTextColor;
                OnBoardImagePath = ONBOARD_SELECTED_IMAGE_PATH;
                LinkedImagePath = LINKED_DEFAULT_IMAGE_PATH;
                ExportImagePath = EXPORT_SELECTED_IMAGE_PATH;
                IsHover = true;
            }
        }

        protected override void OnTouchLeave(TouchEventArgs e)
        {
            base.OnTouchLeave(e);
            if (IsSelectable)
            {
                TextColor = IsSelected ? HoverTextColor : DefaultTextColor;
                OnBoardImagePath = IsSelected ? ONBOARD_SELECTED_IMAGE_PATH : ONBOARD_DEFAULT_IMAGE_PATH;
                LinkedImagePath = IsSelected ? LINKED_DEFAULT_IMAGE_PATH : LINKED_DEFAULT_IMAGE_PATH;
                ExportImagePath = IsSelected ? EXPORT_SELECTED_IMAGE_PATH : EXPORT_DEFAULT_IMAGE_PATH;
                IsHover = false;
            }
        }

        /// <summary>
        /// A click on the name text or its editor does not select the card, so clicking the name to
        /// rename it leaves selection alone. A click on a card that is already selected does
        /// nothing and raises no OnClick. The card never clears its own selection, so IsSelected =
        /// false must come from outside.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            if (IsSelectable && !IsSelected
                             && e.OriginalSource is not ClickableText
                             && e.OriginalSource is not EditModeTextBox)
            {
                // IsSelected is set before OnClick is raised, so handlers already see the card as
                // selected.
                IsSelected = true;
                TextColor = HoverTextColor;
                OnClick?.Invoke(this);
            }
        }

        protected override void OnTouchDown(TouchEventArgs e)
        {
            base.OnTouchDown(e);
            if (IsSelectable && !IsSelected
                             && e.OriginalSource is not ClickableText
                             && e.OriginalSource is not EditModeTextBox)
            {
                IsSelected = true;
                TextColor = HoverTextColor;
                OnClick?.Invoke(this);
            }
        }

        /// <summary>
        /// Foreground takes whatever TextColor holds right now, so callers must update TextColor
        /// first.
        /// </summary>
        private static void OnHoverStatusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ProfileCard control = (ProfileCard)d;
            control.Foreground = control.TextColor;
            control.CardBorderBrush = control.IsHover ? control.HoverBorderBrush : control.UnHoverBorderBrush;
        }

        /// <summary>
        /// Rebuilds every selection-dependent visual from the new IsSelected value.
        /// </summary>
        private static void OnSelectedStatusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ProfileCard control = (ProfileCard)d;
            control.TextColor = control.IsSelected ? control.HoverTextColor : control.DefaultTextColor;
            control.Foreground = control.TextColor;
            control.ProfileNameBackground = control.IsSelected ? control.SelectBackground : control.UnSelectBackground;
            control.OnBoardImagePath = control.IsSelected ? ONBOARD_SELECTED_IMAGE_PATH : ONBOARD_DEFAULT_IMAGE_PATH;
            control.LinkedImagePath = control.IsSelected ? LINKED_DEFAULT_IMAGE_PATH : LINKED_DEFAULT_IMAGE_PATH;
            control.ExportImagePath = control.IsSelected ? EXPORT_SELECTED_IMAGE_PATH : EXPORT_DEFAULT_IMAGE_PATH;
        }

        /// <summary>
        /// The editor's binding uses the LostFocus trigger, so Text is pushed to the card only when
        /// the editor loses focus. Enter only leaves edit mode.
        /// </summary>
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                IsEditMode = false;
            }
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            IsEditMode = false;
        }

        /// <summary>
        /// The editor gets focus so that clicking elsewhere raises LostFocus, which ends edit mode.
        /// </summary>
        private void ClickableText_OnClick(ClickableText sender)
        {
            if (IsEditable)
            {
                IsEditMode = true;
                NameEditor.Focus();
            }
        }

        private void ClickableText_MouseEnter(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.IBeam;
        }

        private void ClickableText_MouseLeave(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.Arrow;
        }

        private void UpdateTipText()
        {
            ExportTip.Text = ExportTipText;
            OnboardTip.Text = OnboardTipText;
        }

        private static void TipTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ProfileCard control = (ProfileCard)d;
            control.UpdateTipText();
        }

        private static void EditModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ProfileCard control = (ProfileCard)d;
            // Nothing is done when edit mode ends. The rename check happens in TextChanged.
            if (control.IsEditMode == true)
            {
                control.ProfileName = control.Text;
            }
        }

        private static void TextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ProfileCard control = (ProfileCard)d;
            // A change from an empty value is not reported. This keeps the first assignment over
            // the empty default from counting as a rename.
            if (e.OldValue is string oldText && !string.IsNullOrEmpty(oldText))
            {
                if (control.OnTextChanged!= null)
                {
                    var accepted = control.OnTextChanged.Invoke(control, oldText);
                    if (accepted == false)
                    {
                        // Rolling back sets Text again, which runs this callback once more with
                        // the rejected name as the old value. Example: editing starts with
                        // ProfileName "A" and the user types "B". The handler gets "A" and returns
                        // false, so Text goes back to "A". The callback then runs again and the
                        // handler gets "B". If it returns false again, "B" does not equal "A", so
                        // nothing more is restored and the recursion stops.
                        if (oldText == control.ProfileName)
                        {
                            control.Text = oldText;
                        }
                    }
                }
            }
        }

        private void OnBoardImg_OnClick(ClickEffectGrid sender)
        {
            // The popup uses StaysOpen="False" with a TwoWay binding. A click outside closes it
            // and writes false back, so the next toggle opens it again.
            IsPopup = !IsPopup;
        }

        private void OnboardProfile_OnClick(ClickableText sender)
        {
            // The first argument is the card's DataContext. The second is the clicked list item,
            // which the template sets as that text's DataContext.
            OnBoardProfileClick?.Invoke(DataContext, sender.DataContext);
        }

        private void ExportImg_OnClick(ClickEffectGrid sender)
        {
            // The card's DataContext is passed, not the card itself.
            OnExportClick?.Invoke(DataContext);
        }
    }
}
