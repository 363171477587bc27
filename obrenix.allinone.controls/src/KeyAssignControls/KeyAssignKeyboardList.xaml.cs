/*
 * Offers a WPF picker from which a user chooses a keyboard keystroke to assign, either from fixed
 * categories of keys or by typing a key with optional modifiers. The constructor builds the
 * category entries for FunctionComboBox and gives each list category its own ObservableCollection
 * filled from a static key table. Once the control has loaded, choosing a category sets IsList
 * and, for list categories, swaps that category's collection into the Items dependency property.
 * Clicking a list entry, or pressing Save with a key captured in KeyInput, raises OnItemClick with
 * an AssignmentItem whose Key, Modify and Function fields describe the keystroke. Category
 * captions are read again from LanguangeManager whenever it signals a language change.
 */
using obrenix.allinone.common;
using obrenix.allinone.common.Enum;
using obrenix.allinone.common.Utils;
using obrenix.allinone.interfaces.Controls;
using obrenix.allinone.model;
using obrenix.allinone.resources.Languange;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Xml.Linq;

namespace obrenix.allinone.controls.KeyAssignControls
{
    /// <summary>
    /// KeyAssignKeyboardList.xaml 的交互逻辑
    /// </summary>
    public partial class KeyAssignKeyboardList : UserControl, IKeyAssignFunctionList
    {
        /// <summary>
        /// These strings are passed as the second argument of each category entry and also serve as
        /// the resource keys looked up through LanguangeManager for that entry's caption, so
        /// renaming one changes which localized string is shown.
        /// </summary>
        private const string INPUT_KEY = "InputKey";
        private const string LETTER_NUMBER = "LetterNumber";
        private const string NUMBER_KEY = "NumberKey";
        private const string FUNCTION_KEY = "FunctionKey";
        private const string PUNCTUATION_SYMBOL = "PunctuationSymbol";
        private const string SPECIAL_KEY = "SpecialKey";
        private const string F_KEY = "FKey";

        /// <summary>
        /// Per-instance collections filled once in the constructor. The same collection object is
        /// handed to Items each time its category is chosen, so the list is never rebuilt on
        /// reselection.
        /// </summary>
        private ObservableCollection<AssignmentItem> _numberKey;
        private ObservableCollection<AssignmentItem> _letterNumber;
        private ObservableCollection<AssignmentItem> _functionKey;
        private ObservableCollection<AssignmentItem> _punctuationSymbol;
        private ObservableCollection<AssignmentItem> _fKey;

        /// <summary>
        /// Maps a category's index to its list: 1 letters and digits, 2 numeric keypad, 3 editing
        /// and control keys, 4 punctuation, 5 F1 to F24, and 6 an empty collection. Index 0 has no
        /// entry. The lookup in FunctionComboBox_SelectionChanged only avoids that index because
        /// the InputKey category has IsList false. Any category with IsList true needs a matching
        /// key here, or the lookup throws KeyNotFoundException.
        /// </summary>
        private Dictionary<int, ObservableCollection<AssignmentItem>> _functionListDic;

        /// <summary>
        /// Signature of OnItemClick. The sender is this control seen as IKeyAssignFunctionList, and
        /// the item is the chosen assignment, which is null when a clicked entry's DataContext is
        /// not an AssignmentItem.
        /// </summary>
        public delegate void KeyAssignFunctionItemClickHandler(IKeyAssignFunctionList sender, AssignmentItem item);

        /// <summary>
        /// Raised both for picks from the key lists and for Save with a captured key. When no
        /// handler is attached, the chosen item is simply dropped.
        /// </summary>
        public event KeyAssignFunctionItemClickHandler? OnItemClick;
        /// <summary>
        /// Category entries shown in FunctionComboBox. Instance_LanguageChangedNotiry addresses
        /// them by position, so their order must stay 0 to 5 as built in the constructor.
        /// </summary>
        public List<KeyboardFunctionItem> KeyboardFunctionData { get; set; }
        public KeyAssignKeyboardList()
        {
            // InitializeComponent runs first so that named XAML elements such as FunctionComboBox
            // and KeyInput exist before any handler touches them.
            InitializeComponent();

            // Each entry's first argument is the index used as the key into _functionListDic. Its
            // caption is resolved from the language that is current at construction time.
            KeyboardFunctionData = new List<KeyboardFunctionItem> {
                new KeyboardFunctionItem(0,INPUT_KEY,LanguangeManager.Instance.GetString(INPUT_KEY))
                {
                    // InputKey is the only category without a key list, so selecting it never
                    // reaches the dictionary lookup.
                    IsList=false
                },
                new KeyboardFunctionItem(1, LETTER_NUMBER,LanguangeManager.Instance.GetString(LETTER_NUMBER)){IsList=true},
                new KeyboardFunctionItem(2, NUMBER_KEY,LanguangeManager.Instance.GetString(NUMBER_KEY)){IsList=true},
                new KeyboardFunctionItem(3, FUNCTION_KEY,LanguangeManager.Instance.GetString(FUNCTION_KEY)){IsList=true},
                new KeyboardFunctionItem(4, PUNCTUATION_SYMBOL,LanguangeManager.Instance.GetString(PUNCTUATION_SYMBOL)){IsList=true},
                new KeyboardFunctionItem(5, F_KEY,LanguangeManager.Instance.GetString(F_KEY)){IsList=true},
            };

            // Wiring of the combo box waits for Loaded, where ItemsSource is assigned and the
            // first selection is made.
            this.Loaded += KeyAssignKeyboardList_Loaded;


            // ObservableCollection's constructor copies the element references into a new
            // collection, so adding or removing entries here leaves the static tables unchanged.
            // Because AssignmentItem is a reference type, the element objects themselves are the
            // static ones and are shared by every instance of this control.
            _numberKey = new ObservableCollection<AssignmentItem>(NumberKey());
            _letterNumber = new ObservableCollection<AssignmentItem>(LetterNumber());
            _functionKey = new ObservableCollection<AssignmentItem>(FunctionKey());
            _punctuationSymbol = new ObservableCollection<AssignmentItem>(PunctuationSymbol());
            _fKey = new ObservableCollection<AssignmentItem>(FKey());

            _functionListDic = new Dictionary<int, ObservableCollection<AssignmentItem>>()
            {
                {1,_letterNumber },{2,_numberKey },{3,_functionKey },{4,_punctuationSymbol},{5,_fKey},{6,new ObservableCollection<AssignmentItem>() }
            };
            // Removing the handler before adding it means it is attached at most once for this
            // instance. The handler is an instance method, so the singleton's event keeps a
            // reference to this control.
            LanguangeManager.Instance.LanguageChangedNotiry -= Instance_LanguageChangedNotiry;
            LanguangeManager.Instance.LanguageChangedNotiry += Instance_LanguageChangedNotiry;
        }

        /// <summary>
        /// Refreshes the category captions in place when the language changes, without rebuilding
        /// KeyboardFunctionData or touching the key lists.
        /// </summary>
        private void Instance_LanguageChangedNotiry()
        {
            // Captions are assigned by list position, so index 0 must be InputKey, 1 LetterNumber
            // and so on. Reordering KeyboardFunctionData without changing these lines would put
            // the wrong caption on each entry.
            KeyboardFunctionData[0].Text = LanguangeManager.Instance.GetString(INPUT_KEY);
            KeyboardFunctionData[1].Text = LanguangeManager.Instance.GetString(LETTER_NUMBER);
            KeyboardFunctionData[2].Text = LanguangeManager.Instance.GetString(NUMBER_KEY);
            KeyboardFunctionData[3].Text = LanguangeManager.Instance.GetString(FUNCTION_KEY);
            KeyboardFunctionData[4].Text = LanguangeManager.Instance.GetString(PUNCTUATION_SYMBOL);
            KeyboardFunctionData[5].Text = LanguangeManager.Instance.GetString(F_KEY);
        }

        /// <summary>
        /// Loaded can fire more than once, for example each time the control is added to a visual
        /// tree again, so every step in this handler is written to be repeatable.
        /// </summary>
        private void KeyAssignKeyboardList_Loaded(object sender, RoutedEventArgs e)
        {
            // ItemsSource is assigned before SelectionChanged is hooked, so a selection change
            // caused by the new source does not reach the handler.
            FunctionComboBox.ItemsSource = KeyboardFunctionData;

            // Detaching and then attaching keeps exactly one SelectionChanged subscription across
            // repeated Loaded events.
            FunctionComboBox.SelectionChanged -= FunctionComboBox_SelectionChanged;
            FunctionComboBox.SelectionChanged += FunctionComboBox_SelectionChanged;
            // Selecting index 0 after the handler is attached runs
            // FunctionComboBox_SelectionChanged for InputKey, which sets IsList to false. If index
            // 0 is already selected on a later load, no change event fires and the current state
            // is kept.
            FunctionComboBox.SelectedIndex = 0;
        }


        /// <summary>
        /// Turns the combo-box choice into control state: IsList always follows the chosen
        /// category, while Items is replaced only for list categories.
        /// </summary>
        private void FunctionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The as-cast yields null when nothing is selected or the selected object is another
            // type, and the handler then changes nothing.
            KeyboardFunctionItem item = FunctionComboBox.SelectedItem as KeyboardFunctionItem;
            if (item != null)
            {
                IsList = item.IsList;
                // For the InputKey category, Items is not cleared and still holds the last list
                // shown. For example, choosing the F keys and then InputKey leaves Items pointing
                // at the F1 to F24 collection while IsList is false.
                if (IsList)
                {
                    // Example: choosing the entry with index 4 makes Items the punctuation
                    // collection of 31 entries, and choosing index 2 makes it the 17-entry keypad
                    // collection.
                    Items = _functionListDic[item.Index];
                }
            }
        }
        /// <summary>
        /// Dependency property holding the collection currently offered for picking. It starts null
        /// and is first set when a list category is chosen. It is given the instance stored in
        /// _functionListDic, so bindings see the same object each time a category is revisited.
        /// </summary>
        public ObservableCollection<AssignmentItem> Items
        {
            get { return (ObservableCollection<AssignmentItem>)GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        // Using a DependencyProperty as the backing store for Items.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ItemsProperty =
            DependencyProperty.Register("Items", typeof(ObservableCollection<AssignmentItem>), typeof(KeyAssignKeyboardList), new PropertyMetadata(null));


        /// <summary>
        /// True while the selected category is a key list and false for InputKey. The default of
        /// false matches the category that Loaded selects first.
        /// </summary>
        public bool IsList
        {
            get { return (bool)GetValue(IsListProperty); }
            set { SetValue(IsListProperty, value); }
        }

        // Using a DependencyProperty as the backing store for IsList.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsListProperty =
            DependencyProperty.Register("IsList", typeof(bool), typeof(KeyAssignKeyboardList), new PropertyMetadata(false));


        /// <summary>
        /// Master switch for the modifiers. Save_OnClick ignores the Ctrl, Shift, Alt and Win flags
        /// unless this is true, so those boxes can stay checked with no effect while it is off.
        /// </summary>
        public bool IsModifyKeyChecked
        {
            get { return (bool)GetValue(IsModifyKeyCheckedProperty); }
            set { SetValue(IsModifyKeyCheckedProperty, value); }
        }

        // Using a DependencyProperty as the backing store for IsModifyKeyChecked.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsModifyKeyCheckedProperty =
            DependencyProperty.Register("IsModifyKeyChecked", typeof(bool), typeof(KeyAssignKeyboardList), new PropertyMetadata(false));

        /// <summary>
        /// When honoured, adds ModifyKeyValue.Shift to the saved mask and "Shift+" to the label,
        /// second in the label after Ctrl.
        /// </summary>
        public bool IsShiftKeyChecked
        {
            get { return (bool)GetValue(IsShiftKeyCheckedProperty); }
            set { SetValue(IsShiftKeyCheckedProperty, value); }
        }

        // Using a DependencyProperty as the backing store for IsShiftKeyChecked.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsShiftKeyCheckedProperty =
            DependencyProperty.Register("IsShiftKeyChecked", typeof(bool), typeof(KeyAssignKeyboardList), new PropertyMetadata(false));



        /// <summary>
        /// When honoured, adds ModifyKeyValue.Ctrl to the mask, and "Ctrl+" is always the first
        /// prefix in the saved label.
        /// </summary>
        public bool IsCtrlKeyChecked
        {
            get { return (bool)GetValue(IsCtrlKeyCheckedProperty); }
            set { SetValue(IsCtrlKeyCheckedProperty, value); }
        }

        // Using a DependencyProperty as the backing store for IsCtrlKeyChecked.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsCtrlKeyCheckedProperty =
            DependencyProperty.Register("IsCtrlKeyChecked", typeof(bool), typeof(KeyAssignKeyboardList), new PropertyMetadata(false));



        /// <summary>
        /// When honoured, adds ModifyKeyValue.Alt to the mask and "Alt+" as the third prefix in the
        /// label.
        /// </summary>
        public bool IsAltKeyChecked
        {
            get { return (bool)GetValue(IsAltKeyCheckedProperty); }
            set { SetValue(IsAltKeyCheckedProperty, value); }
        }

        // Using a DependencyProperty as the backing store for IsAltKeyChecked.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsAltKeyCheckedProperty =
            DependencyProperty.Register("IsAltKeyChecked", typeof(bool), typeof(KeyAssignKeyboardList), new PropertyMetadata(false));


        /// <summary>
        /// When honoured, adds ModifyKeyValue.Win to the mask and "Win+" as the last prefix, just
        /// before the key name.
        /// </summary>
        public bool IsWinKeyChecked
        {
            get { return (bool)GetValue(IsWinKeyCheckedProperty); }
            set { SetValue(IsWinKeyCheckedProperty, value); }
        }

        // Using a DependencyProperty as the backing store for IsWinKeyChecked.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsWinKeyCheckedProperty =
            DependencyProperty.Register("IsWinKeyChecked", typeof(bool), typeof(KeyAssignKeyboardList), new PropertyMetadata(false));



        /// <summary>
        /// Forwards a list entry's click. The listener receives the object held in Items itself,
        /// which is one of the shared static table entries, not a new item like the one
        /// Save_OnClick builds.
        /// </summary>
        private void KeyAssignFunctionItem_OnClick(KeyAssignFunctionItem sender)
        {
            OnItemClick?.Invoke(this, sender.DataContext as AssignmentItem);
        }




        /// <summary>
        /// Numeric keypad table of 17 entries using the keypad codes (key_num_*), so "1" here is a
        /// different key code from "1" in LetterNumbers. Like every table entry, these have
        /// IsEnable true and Function KeyBoardKey, and no Modify is set.
        /// </summary>
        private static List<AssignmentItem> NumberKeys = new List<AssignmentItem>
        {
            new AssignmentItem(0,"1","1") {Key=(byte)HidKey.key_num_1,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"2","2") {Key=(byte)HidKey.key_num_2,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"3","3") {Key=(byte)HidKey.key_num_3,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"4","4") {Key=(byte)HidKey.key_num_4,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"5","5") {Key=(byte)HidKey.key_num_5,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"6","6") {Key=(byte)HidKey.key_num_6,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"7","7") {Key=(byte)HidKey.key_num_7,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"8","8") {Key=(byte)HidKey.key_num_8,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"9","9") {Key=(byte)HidKey.key_num_9,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"0","0") {Key=(byte)HidKey.key_num_0,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"Num Lock","Num Lock") {Key=(byte)HidKey.key_num_lock,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"/","/") {Key=(byte)HidKey.key_num_div,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"*","*") {Key=(byte)HidKey.key_num_star,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"-","-") {Key=(byte)HidKey.key_num_neg,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"+","+") {Key=(byte)HidKey.key_num_plus,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,".",".") {Key=(byte)HidKey.key_num_dot,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"Enter","Enter") {Key=(byte)HidKey.key_num_enter,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
        };
        /// <summary>
        /// Main-block table of 37 entries: backtick, the top-row digits 1 to 0 and the letters A to
        /// Z, each sent as a single key with no Modify set.
        /// </summary>
        private static List<AssignmentItem> LetterNumbers = new List<AssignmentItem>
        {
            new AssignmentItem(0,"`","`") {Key=(byte)HidKey.key_tilde,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"1","1") {Key=(byte)HidKey.key_1,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"2","2") {Key=(byte)HidKey.key_2,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"3","3") {Key=(byte)HidKey.key_3,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"4","4") {Key=(byte)HidKey.key_4,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"5","5") {Key=(byte)HidKey.key_5,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"6","6") {Key=(byte)HidKey.key_6,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"7","7") {Key=(byte)HidKey.key_7,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"8","8") {Key=(byte)HidKey.key_8,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"9","9") {Key=(byte)HidKey.key_9,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"0","0") {Key=(byte)HidKey.key_0,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"A","A") {Key=(byte)HidKey.key_a,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"B","B") {Key=(byte)HidKey.key_b,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"C","C") {Key=(byte)HidKey.key_c,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"D","D") {Key=(byte)HidKey.key_d,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"E","E") {Key=(byte)HidKey.key_e,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"F","F") {Key=(byte)HidKey.key_f,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"G","G") {Key=(byte)HidKey.key_g,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"H","H") {Key=(byte)HidKey.key_h,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"I","I") {Key=(byte)HidKey.key_i,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"J","J") {Key=(byte)HidKey.key_j,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"K","K") {Key=(byte)HidKey.key_k,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"L","L") {Key=(byte)HidKey.key_l,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"M","M") {Key=(byte)HidKey.key_m,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"N","N") {Key=(byte)HidKey.key_n,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"O","O") {Key=(byte)HidKey.key_o,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"P","P") {Key=(byte)HidKey.key_p,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"Q","Q") {Key=(byte)HidKey.key_q,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"R","R") {Key=(byte)HidKey.key_r,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"S","S") {Key=(byte)HidKey.key_s,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"T","T") {Key=(byte)HidKey.key_t,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"U","U") {Key=(byte)HidKey.key_u,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"V","V") {Key=(byte)HidKey.key_v,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"W","W") {Key=(byte)HidKey.key_w,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"X","X") {Key=(byte)HidKey.key_x,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"Y","Y") {Key=(byte)HidKey.key_y,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"Z","Z") {Key=(byte)HidKey.key_z,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
        };
        /// <summary>
        /// 17 editing and control keys. Ctrl, Shift, Alt and Win use the left-hand key codes and
        /// are sent as ordinary keys through Key, with no Modify bits, unlike the modifier mask
        /// that Save_OnClick builds.
        /// </summary>
        private static List<AssignmentItem> FunctionKeys = new List<AssignmentItem>
        {
            new AssignmentItem(0,"Esc","Esc") {Key=(byte)HidKey.key_esc,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"Backspace","Backspace") {Key=(byte)HidKey.key_bs,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"Space","Space") {Key=(byte)HidKey.key_space,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"Print Screen","Print Screen") {Key=(byte)HidKey.key_print,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"Scroll Lock","Scroll Lock") {Key=(byte)HidKey.key_scroll,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"Pause Break","Pause Break") {Key=(byte)HidKey.key_pause,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"Insert","Insert") {Key=(byte)HidKey.key_insert,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"Home","Home") {Key=(byte)HidKey.key_home,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"Page Up","Page Up") {Key=(byte)HidKey.key_pgup,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"Page Down","Page Down") {Key=(byte)HidKey.key_pgdn,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"Delete","Delete") {Key=(byte)HidKey.key_del,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"End","End") {Key=(byte)HidKey.key_end,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"Ctrl","Ctrl") {Key=(byte)HidKey.key_l_ctrl,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"Shift","Shift") {Key=(byte)HidKey.key_l_shift,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"Alt","Alt") {Key=(byte)HidKey.key_l_alt,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"CapsLock","CapsLock") {Key=(byte)HidKey.key_cap,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"Win","Win") {Key=(byte)HidKey.key_l_win,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            };
        /// <summary>
        /// 31 punctuation entries. The first 21 produce a shifted symbol by pairing a base key code
        /// with Modify set to Shift. For example, "!" is key_1 plus Shift and "{" is key_l_brackets
        /// plus Shift, while "[" further down is key_l_brackets alone. Where the same key code
        /// appears twice in this table, only Modify and the label tell the entries apart.
        /// </summary>
        private static List<AssignmentItem> PunctuationSymbols = new List<AssignmentItem>
        {
            new AssignmentItem(0,"~","~") {Key=(byte)HidKey.key_tilde,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey,Modify=(byte)ModifyKeyValue.Shift},
            new AssignmentItem(0,"!","!") {Key=(byte)HidKey.key_1,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey,Modify=(byte)ModifyKeyValue.Shift},
            new AssignmentItem(0,"@","@") {Key=(byte)HidKey.key_2,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey,Modify=(byte)ModifyKeyValue.Shift},
            new AssignmentItem(0,"#","#") {Key=(byte)HidKey.key_3,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey,Modify=(byte)ModifyKeyValue.Shift},
            new AssignmentItem(0,"$","$") {Key=(byte)HidKey.key_4,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey,Modify=(byte)ModifyKeyValue.Shift},
            new AssignmentItem(0,"%","%") {Key=(byte)HidKey.key_5,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey,Modify=(byte)ModifyKeyValue.Shift},
            new AssignmentItem(0,"^","^") {Key=(byte)HidKey.key_6,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey,Modify=(byte)ModifyKeyValue.Shift},
            new AssignmentItem(0,"&","&") {Key=(byte)HidKey.key_7,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey,Modify=(byte)ModifyKeyValue.Shift},
            new AssignmentItem(0,"*","*") {Key=(byte)HidKey.key_8,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey,Modify=(byte)ModifyKeyValue.Shift},
            new AssignmentItem(0,"(","(") {Key=(byte)HidKey.key_9,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey,Modify=(byte)ModifyKeyValue.Shift},
            new AssignmentItem(0,")",")") {Key=(byte)HidKey.key_0,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey,Modify=(byte)ModifyKeyValue.Shift},
            new AssignmentItem(0,"_","_") {Key=(byte)HidKey.key_neg,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey,Modify=(byte)ModifyKeyValue.Shift},
            new AssignmentItem(0,"+","+") {Key=(byte)HidKey.key_equation,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey,Modify=(byte)ModifyKeyValue.Shift},
            new AssignmentItem(0,"{","{") {Key=(byte)HidKey.key_l_brackets,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey,Modify=(byte)ModifyKeyValue.Shift},
            new AssignmentItem(0,"}","}") {Key=(byte)HidKey.key_r_brackets,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey,Modify=(byte)ModifyKeyValue.Shift},
            new AssignmentItem(0,"|","|") {Key=(byte)HidKey.key_code29,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey,Modify=(byte)ModifyKeyValue.Shift},
            new AssignmentItem(0,":",":") {Key=(byte)HidKey.key_semicolon,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey,Modify=(byte)ModifyKeyValue.Shift},
            new AssignmentItem(0,"\"","\"") {Key=(byte)HidKey.key_apostrophe,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey,Modify=(byte)ModifyKeyValue.Shift},
            new AssignmentItem(0,"<","<") {Key=(byte)HidKey.key_comma,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey,Modify=(byte)ModifyKeyValue.Shift},
            new AssignmentItem(0,">",">") {Key=(byte)HidKey.key_dot,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey,Modify=(byte)ModifyKeyValue.Shift},
            new AssignmentItem(0,"?","?") {Key=(byte)HidKey.key_interrogation,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey,Modify=(byte)ModifyKeyValue.Shift},
            new AssignmentItem(0,"-","-") {Key=(byte)HidKey.key_neg,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"=","=") {Key=(byte)HidKey.key_equation,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"[","[") {Key=(byte)HidKey.key_l_brackets,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"]","]") {Key=(byte)HidKey.key_r_brackets,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"\\","\\") {Key=(byte)HidKey.key_code29,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,";",";") {Key=(byte)HidKey.key_semicolon,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"'","'") {Key=(byte)HidKey.key_apostrophe,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,",",",") {Key=(byte)HidKey.key_comma,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,".",".") {Key=(byte)HidKey.key_dot,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
            new AssignmentItem(0,"/","/") {Key=(byte)HidKey.key_interrogation,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
        };
        /// <summary>
        /// F1 to F24, 24 entries, each a single key with no Modify set.
        /// </summary>
        private static List<AssignmentItem> FKeys = new List<AssignmentItem>
        {
             new AssignmentItem(0,"F1","F1"){Key=(byte)HidKey.key_f1,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
             new AssignmentItem(0,"F2","F2"){Key=(byte)HidKey.key_f2,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
             new AssignmentItem(0,"F3","F3"){Key=(byte)HidKey.key_f3,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
             new AssignmentItem(0,"F4","F4"){Key=(byte)HidKey.key_f4,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
             new AssignmentItem(0,"F5","F5"){Key=(byte)HidKey.key_f5,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
             new AssignmentItem(0,"F6","F6"){Key=(byte)HidKey.key_f6,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
             new AssignmentItem(0,"F7","F7"){Key=(byte)HidKey.key_f7,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
             new AssignmentItem(0,"F8","F8"){Key=(byte)HidKey.key_f8,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
             new AssignmentItem(0,"F9","F9"){Key=(byte)HidKey.key_f9,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
             new AssignmentItem(0,"F10","F10"){Key=(byte)HidKey.key_f10,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
             new AssignmentItem(0,"F11","F11"){Key=(byte)HidKey.key_f11,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
             new AssignmentItem(0,"F12","F12"){Key=(byte)HidKey.key_f12,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
             new AssignmentItem(0,"F13","F13"){Key=(byte)HidKey.key_f13,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
             new AssignmentItem(0,"F14","F14"){Key=(byte)HidKey.key_f14,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
             new AssignmentItem(0,"F15","F15"){Key=(byte)HidKey.key_f15,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
             new AssignmentItem(0,"F16","F16"){Key=(byte)HidKey.key_f16,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
             new AssignmentItem(0,"F17","F17"){Key=(byte)HidKey.key_f17,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
             new AssignmentItem(0,"F18","F18"){Key=(byte)HidKey.key_f18,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
             new AssignmentItem(0,"F19","F19"){Key=(byte)HidKey.key_f19,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
             new AssignmentItem(0,"F20","F20"){Key=(byte)HidKey.key_f20,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
             new AssignmentItem(0,"F21","F21"){Key=(byte)HidKey.key_f21,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
             new AssignmentItem(0,"F22","F22"){Key=(byte)HidKey.key_f22,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
             new AssignmentItem(0,"F23","F23"){Key=(byte)HidKey.key_f23,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
             new AssignmentItem(0,"F24","F24"){Key=(byte)HidKey.key_f24,IsEnable=true,Function=(byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey},
        };





        /// <summary>
        /// Returns the static list itself rather than a copy. A caller that adds or removes entries
        /// therefore changes what every control constructed afterwards copies into its collection.
        /// </summary>
        public static List<AssignmentItem> NumberKey()
        {
            return NumberKeys;
        }
        /// <summary>
        /// Returns the shared LetterNumbers list itself. It feeds category index 1 through
        /// _letterNumber.
        /// </summary>
        public static List<AssignmentItem> LetterNumber()
        {
            return LetterNumbers;
        }

        /// <summary>
        /// Returns the shared FunctionKeys list itself. It feeds category index 3 through
        /// _functionKey.
        /// </summary>
        public static List<AssignmentItem> FunctionKey()
        {
            return FunctionKeys;
        }

        /// <summary>
        /// Returns the shared PunctuationSymbols list itself. It feeds category index 4 through
        /// _punctuationSymbol.
        /// </summary>
        public static List<AssignmentItem> PunctuationSymbol()
        {
            return PunctuationSymbols;
        }

        /// <summary>
        /// Returns the shared FKeys list itself. It feeds category index 5 through _fKey.
        /// </summary>
        public static List<AssignmentItem> FKey()
        {
            return FKeys;
        }

        /// <summary>
        /// Builds an assignment from the key captured in KeyInput plus any honoured modifiers,
        /// raises it through OnItemClick, then clears the capture. While KeyInput holds key_none,
        /// the method does nothing at all.
        /// </summary>
        private void Save_OnClick(CustomButton sender)
        {
            if (KeyInput.Key != HidKey.key_none)
            {
                // The label prefix and the modifier mask are built together, so the prefix order
                // Ctrl+, Shift+, Alt+, Win+ is fixed regardless of the order in which the boxes
                // were checked.
                string keyFunction = string.Empty;
                byte modify = 0;
                // With the master switch off, the mask stays 0 and the label is just the key name,
                // even if individual modifier boxes are checked.
                if (IsModifyKeyChecked)
                {
                    if (IsCtrlKeyChecked)
                    {
                        // Each checked modifier ORs its ModifyKeyValue into the same byte, so
                        // several modifiers combine into one mask.
                        modify |= (byte)ModifyKeyValue.Ctrl;
                        keyFunction += "Ctrl+";
                    }
                    if (IsShiftKeyChecked)
                    {
                        modify |= (byte)ModifyKeyValue.Shift;
                        keyFunction += "Shift+";
                    }
                    if (IsAltKeyChecked)
                    {
                        modify |= (byte)ModifyKeyValue.Alt;
                        keyFunction += "Alt+";
                    }
                    if (IsWinKeyChecked)
                    {
                        modify |= (byte)ModifyKeyValue.Win;
                        keyFunction += "Win+";
                    }
                }
                // Example: with the master switch, Ctrl and Alt checked and key A captured, Modify
                // becomes Ctrl | Alt, and both text arguments become "Ctrl+Alt+" followed by
                // EnumUtility.GetName of the captured key. Unlike the table entries, IsEnable is
                // not set in this initializer.
                AssignmentItem item = new AssignmentItem(0, keyFunction + EnumUtility.GetName(KeyInput.Key), keyFunction + EnumUtility.GetName(KeyInput.Key)) { Modify = modify, Function = (byte)obrenix.allinone.common.Enum.KeyFunction.KeyBoardKey, Key = (byte)KeyInput.Key };
                // A new object is built on each save, so a listener can keep it without affecting
                // the shared key tables.
                OnItemClick?.Invoke(this, item);
                // The capture is cleared only after OnItemClick returns, so handlers that read
                // KeyInput during the event still see the captured key.
                KeyInput.UnSelect();
            }
        }
    }
}
