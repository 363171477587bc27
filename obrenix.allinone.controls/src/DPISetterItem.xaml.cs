/*
 * Edits one DPI level: a selectable row whose EffectBorder is driven by a SelectEffect, with X and
 * Y values typed into text boxes. Selection and clicks come in from the SelectEffect and go out
 * through OnSelected and OnClick. Any change of X, Y or the XY-axis mode raises OnDpiValueChanged
 * with the DataContext. Edits are tracked by IsValueSaved and a private snapshot of X, Y and the
 * mode. The snapshot is taken when a DpiSettingItem becomes the DataContext and again at the first
 * edit after the item was last marked saved, and RollbackValue restores it.
 */
using obrenix.allinone.interfaces;
using obrenix.allinone.interfaces.Controls;
using obrenix.allinone.interfaces.controls;
using obrenix.allinone.model;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ColorConverter = System.Windows.Media.ColorConverter;

namespace obrenix.allinone.controls
{
    /// <summary>
    /// DPISetterItem.xaml 的交互逻辑
    /// </summary>
    public partial class DPISetterItem : UserControl, ISelectableControl, IHoverableControl
    {

        private readonly SelectEffect _effect;

        public DPISetterItem()
        {
            InitializeComponent();

            // The SelectEffect reports border selection to Select, which copies it into
            // IsSelected; the IsSelected callback writes back to the border only when the two
            // differ, so they do not loop.
            _effect = new SelectEffect(EffectBorder);
            _effect.OnSelected += Select;
            _effect.OnClick += Click;
            this.DataContextChanged += DPISetterItem_DataContextChanged;

        }


        private void DPISetterItem_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any other DataContext leaves the snapshot as it was; the values come from the model,
            // so RollbackValue returns to what the model held.
            if (e.NewValue is DpiSettingItem item)
            {
                _savedX = item.Value.X;
                _savedY = item.Value.Y;
                _savedIsEnableXYAxis = item.IsEnableXYAxis;
            }
        }

        [SuppressMessage("Usage", "CA2211:Non-constant fields should not be visible")]
        public event SelectEffect.SelectEffectSelectedHandler OnSelected;
        [SuppressMessage("Usage", "CA2211:Non-constant fields should not be visible")]
        public event SelectEffect.SelectEffectOnClickHandler OnClick;
        public delegate void DpiValueChangedHandler(object dataContext);
        [SuppressMessage("Usage", "CA2211:Non-constant fields should not be visible")]
        public event DpiValueChangedHandler OnDpiValueChanged;
        public delegate void IsValueSavedStatusChangedHandler(object dataContext);
        [SuppressMessage("Usage", "CA2211:Non-constant fields should not be visible")]
        public event IsValueSavedStatusChangedHandler OnIsValueSavedChanged;
        

        /// <summary>
        /// Resolved from application resources when the type is first used, so Application.Current
        /// must exist and hold these keys by then; FindResource throws when a key is missing.
        /// HoverTextColor and SelectedTextColor start as the same brush.
        /// </summary>
        private static readonly SolidColorBrush DEFAULT_TEXT_BRUSH = (SolidColorBrush)Application.Current.FindResource("AppTextColor");
        private static readonly SolidColorBrush SELECTED_TEXT_BRUSH = (SolidColorBrush)Application.Current.FindResource("AppTextSelectColor");
        private static readonly SolidColorBrush HOVER_TEXT_BRUSH = (SolidColorBrush)Application.Current.FindResource("AppTextSelectColor");
        
        /// <summary>
        /// Plain property with no change notification; only SetHover writes it.
        /// </summary>
        public bool IsHover { get; set; }

        /// <summary>
        /// Row position, 0-based; DPISetter turns it into the 1-based level by adding one.
        /// </summary>
        public int Index
        {
            get => (int)GetValue(IndexProperty);
            set => SetValue(IndexProperty, value);
        }


        public static readonly DependencyProperty IndexProperty = DependencyProperty.Register(nameof(Index)
            , typeof(int), typeof(DPISetterItem), new PropertyMetadata(0));

        public int X
        {
            get => (int)GetValue(XProperty);
            set => SetValue(XProperty, value);
        }


        /// <summary>
        /// X and Y share OnDpiValueChangedCallback, which runs only when the value really changes,
        /// whether from typing, rollback or the XY-mode switch.
        /// </summary>
        public static readonly DependencyProperty XProperty = DependencyProperty.Register(nameof(X)
            , typeof(int), typeof(DPISetterItem), new PropertyMetadata(0, OnDpiValueChangedCallback));

        public int Y
        {
            get => (int)GetValue(YProperty);
            set => SetValue(YProperty, value);
        }


        public static readonly DependencyProperty YProperty = DependencyProperty.Register(nameof(Y)
            , typeof(int), typeof(DPISetterItem), new PropertyMetadata(0, OnDpiValueChangedCallback));

        public bool IsEnableXYAxis
        {
            get => (bool)GetValue(IsEnableXYAxisProperty);
            set => SetValue(IsEnableXYAxisProperty, value);
        }


        public static readonly DependencyProperty IsEnableXYAxisProperty = DependencyProperty.Register(nameof(IsEnableXYAxis),
            typeof(bool), typeof(DPISetterItem), new PropertyMetadata(false, OnIsEnableXYAxisChangedCallback));

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }


        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(nameof(IsSelected)
            , typeof(bool), typeof(DPISetterItem), new PropertyMetadata(false, OnSelectedStatusChangedCallback));

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }


        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text),
            typeof(string), typeof(DPISetterItem), new PropertyMetadata(string.Empty));

        public SolidColorBrush TextColor
        {
            get => (SolidColorBrush)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }


        public static readonly DependencyProperty TextColorProperty = DependencyProperty.Register(nameof(TextColor),
            typeof(SolidColorBrush), typeof(DPISetterItem), new PropertyMetadata(DEFAULT_TEXT_BRUSH));

        public SolidColorBrush DefaultTextColor
        {
            get => (SolidColorBrush)GetValue(DefaultTextColorProperty);
            set => SetValue(DefaultTextColorProperty, value);
        }

        public static readonly DependencyProperty DefaultTextColorProperty = DependencyProperty.Register(nameof(DefaultTextColor),
            typeof(SolidColorBrush), typeof(DPISetterItem), new PropertyMetadata(DEFAULT_TEXT_BRUSH));

        public SolidColorBrush HoverTextColor
        {
            get => (SolidColorBrush)GetValue(HoverTextColorProperty);
            set => SetValue(HoverTextColorProperty, value);
        }


        public static readonly DependencyProperty HoverTextColorProperty = DependencyProperty.Register(nameof(HoverTextColor),
            typeof(SolidColorBrush), typeof(DPISetterItem), new PropertyMetadata(HOVER_TEXT_BRUSH));

        public SolidColorBrush SelectedTextColor
        {
            get => (SolidColorBrush)GetValue(SelectedTextColorProperty);
            set => SetValue(SelectedTextColorProperty, value);
        }


        public static readonly DependencyProperty SelectedTextColorProperty = DependencyProperty.Register(nameof(SelectedTextColor),
            typeof(SolidColorBrush), typeof(DPISetterItem), new PropertyMetadata(SELECTED_TEXT_BRUSH));

        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }


        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(nameof(IsReadOnly),
            typeof(bool), typeof(DPISetterItem), new PropertyMetadata(false));

        public int MinDpi
        {
            get => (int)GetValue(MinDpiProperty);
            set => SetValue(MinDpiProperty, value);
        }


        public static readonly DependencyProperty MinDpiProperty = DependencyProperty.Register(nameof(MinDpi),
            typeof(int), typeof(DPISetterItem), new PropertyMetadata(200));

        public int MaxDpi
        {
            get => (int)GetValue(MaxDpiProperty);
            set => SetValue(MaxDpiProperty, value);
        }


        /// <summary>
        /// Default 26000; the text handlers replace any larger typed value with MaxDpi.
        /// </summary>
        public static readonly DependencyProperty MaxDpiProperty = DependencyProperty.Register(nameof(MaxDpi),
            typeof(int), typeof(DPISetterItem), new PropertyMetadata(26000));

        public Color DpiColor
        {
            get => (Color)GetValue(DpiColorProperty);
            set => SetValue(DpiColorProperty, value);
        }


        private static readonly Color DEFAULT_DPI_COLOR_BRUSH = Color.FromRgb(0, 0, 0);
        public static readonly DependencyProperty DpiColorProperty = DependencyProperty.Register(nameof(DpiColor),
            typeof(Color), typeof(DPISetterItem), new PropertyMetadata(DEFAULT_DPI_COLOR_BRUSH));


        public bool IsValueSaved
        {
            get => (bool)GetValue(IsValueSavedProperty);
            set => SetValue(IsValueSavedProperty, value);
        }


        /// <summary>
        /// Starts true, so a new item counts as saved; each change raises OnIsValueSavedChanged
        /// with the DataContext.
        /// </summary>
        public static readonly DependencyProperty IsValueSavedProperty = DependencyProperty.Register(nameof(IsValueSaved),
            typeof(bool), typeof(DPISetterItem), new PropertyMetadata(true, OnIsValueSavedStatusChangedCallback));

        #region 实现接口方法

        private void Select(SelectEffectBorder sender)
        {
            IsSelected = sender.IsSelected;
        }

        /// <summary>
        /// Raised with this control as sender; DPISetter's click handler uses that to reach the
        /// DataContext.
        /// </summary>
        private void Click(SelectEffectBorder sender)
        {
            OnClick?.Invoke(this);
        }

        #endregion

        #region 实现依赖属性方法

        private static void OnSelectedStatusChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DPISetterItem item = (DPISetterItem)d;

            // OnSelected is raised before the text color and border are updated, so its handlers
            // run while those still show the old state.
            item.OnSelected?.Invoke(item);
            // A selected item keeps SelectedTextColor whatever its hover state.
            item.TextColor = item.IsSelected ? item.SelectedTextColor : item.DefaultTextColor;

            if (item.EffectBorder.IsSelected != item.IsSelected)
            {
                item.EffectBorder.IsSelected = item.IsSelected;
            }

        }

        private static void OnDpiValueChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DPISetterItem item = (DPISetterItem)d;
            item.OnDpiValueChanged?.Invoke(item.DataContext);
        }

        /// <summary>
        /// The snapshot is taken with the old mode before Y is overwritten, so the previous Y is
        /// kept for rollback. Switching mode always copies X into Y, e.g. 800/1600 becomes 800/800.
        /// A switch on a shown item is an edit: it marks the item unsaved, so it is reported and
        /// RollbackValue can undo it.
        /// </summary>
        private static void OnIsEnableXYAxisChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DPISetterItem item = (DPISetterItem)d;
            // Snapshots only while saved, so during a run of edits the values from before the
            // first edit are kept; e.OldValue is passed because the property already holds the new
            // mode.
            if (item.IsValueSaved)
            {
                item.TempValueSave((bool)e.OldValue);
            }
            // If X and Y already match, Y does not change and stays silent; otherwise listeners
            // get OnDpiValueChanged twice, once from Y and once below.
            item.Y = item.X;
            // Before Loaded, as when values arrive with the first binding, a mode change is not
            // counted as an edit.
            if (item.IsLoaded)
            {
                item.IsValueSaved = false;
            }
            item.OnDpiValueChanged?.Invoke(item.DataContext);
        }

        private static void OnIsValueSavedStatusChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DPISetterItem item = (DPISetterItem)d;
            item.OnIsValueSavedChanged?.Invoke(item.DataContext);
        }

        #endregion

        #region 公开方法
        public void SetHover(bool flag)
        {
            if (IsEnabled)
            {
                // Selected state wins over hover; a disabled item keeps both its color and IsHover
                // unchanged.
                TextColor = IsSelected ? SelectedTextColor : flag ? HoverTextColor : DefaultTextColor;
                IsHover = flag;
            }
        }

        private int _savedX = 0;
        private int _savedY = 0;
        private bool _savedIsEnableXYAxis = false;
        private bool _isTextBoxChange;

        /// <summary>
        /// Acts only on unsaved edits: it restores the snapshot, then marks the values saved again.
        /// The mode goes first, because its change copies X into Y.
        /// </summary>
        public void RollbackValue()
        {
            if (!IsValueSaved)
            {
                IsEnableXYAxis = this._savedIsEnableXYAxis;
                X = this._savedX;
                Y = this._savedY;
                // Each restored X or Y that differs raises OnDpiValueChanged, and this line raises
                // OnIsValueSavedChanged.
                IsValueSaved = true;
            }
        }

        /// <summary>
        /// Takes the mode as a parameter because the mode-change callback must store the old mode,
        /// while the text handlers pass the current one.
        /// </summary>
        public void TempValueSave(bool isEnableXYAxis)
        {
            _savedX = X;
            _savedY = Y;
            _savedIsEnableXYAxis = isEnableXYAxis;
        }
        #endregion



        private void X_TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var textBox = sender as TextBox;
            if (textBox != null)
            {
                // SetCurrentValue below raises TextChanged again; this check drops that re-entry
                // and any text that already shows X.
                if (textBox.Text != this.X.ToString())
                {
                    if (int.TryParse(textBox.Text, out int iResult))
                    {

                        // Snapshot before X changes, and only while still saved, so a series of
                        // keystrokes keeps the value from before the first one: with X saved at
                        // 800, deleting a digit snapshots 800, sets X to 80 and marks the item
                        // unsaved.
                        if (this.IsValueSaved)
                        {
                            this.TempValueSave(this.IsEnableXYAxis);
                        }

                        // Typing 30000 with MaxDpi 26000 sets X to 26000 and rewrites the text to
                        // match.
                        if (iResult > MaxDpi)
                        {
                            X = MaxDpi;
                            textBox.SetCurrentValue(TextBox.TextProperty, X.ToString());
                        }
                        else
                        {
                            X = iResult;
                        }

                        if (this.IsValueSaved)
                        {
                            // An edit that leaves X equal to the snapshot keeps the item saved.
                            // Once unsaved, typing the old value back does not mark it saved
                            // again; only RollbackValue or another write to IsValueSaved does.
                            if (_savedX != this.X)
                            {
                                this.IsValueSaved = false;
                            }
                        }

                    }
                    else
                    {
                        // Text that is not an int, such as an empty box, letters or a number
                        // beyond int range, is replaced at once by the current X.
                        textBox.SetCurrentValue(TextBox.TextProperty, X.ToString());
                    }
                }
            }
            // Marks the routed TextChanged handled so handlers further up the tree skip it.
            e.Handled = true;
        }

        private void Y_TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var textBox = sender as TextBox;
            if (textBox != null)
            {
                // Same flow as the X handler, applied to Y and compared with the saved Y.
                if (textBox.Text != this.Y.ToString())
                {
                    if (int.TryParse(textBox.Text, out int iResult))
                    {

                        if (this.IsValueSaved)
                        {
                            this.TempValueSave(this.IsEnableXYAxis);
                        }

                        if (iResult > MaxDpi)
                        {
                            Y = MaxDpi;
                            textBox.SetCurrentValue(TextBox.TextProperty, Y.ToString());
                        }
                        else
                        {
                            Y = iResult;
                        }

                        if (this.IsValueSaved)
                        {
                            if (_savedY != this.Y)
                            {
                                this.IsValueSaved = false;
                            }
                        }

                    }
                    else
                    {
                        textBox.SetCurrentValue(TextBox.TextProperty, Y.ToString());
                    }
                }
            }
            e.Handled = true;
        }
    }
}
