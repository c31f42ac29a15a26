using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TachiFox.GUI.View.UserControls
{
    public partial class SerialNumberTextBox : UserControl
    {
        MaskedTextProvider _mprovider = null;
        #region Dependency Properties
        private static readonly DependencyProperty SeparatorCharProperty = DependencyProperty.Register("SeparatorChar", typeof(char), typeof(SerialNumberTextBox));
        private static readonly DependencyProperty TextBoxPart1WidthProperty = DependencyProperty.Register("TextBoxPart1Width", typeof(double), typeof(SerialNumberTextBox));
        private static readonly DependencyProperty TextBoxPart2WidthProperty = DependencyProperty.Register("TextBoxPart2Width", typeof(double), typeof(SerialNumberTextBox));
        private static readonly DependencyProperty TextBoxPart3WidthProperty = DependencyProperty.Register("TextBoxPart3Width", typeof(double), typeof(SerialNumberTextBox));
        private static readonly DependencyProperty TextBoxPart4WidthProperty = DependencyProperty.Register("TextBoxPart4Width", typeof(double), typeof(SerialNumberTextBox));
        private static readonly DependencyProperty TrimSeparatorCharProperty = DependencyProperty.Register("TrimSeparatorChar", typeof(bool), typeof(SerialNumberTextBox));
        private static readonly DependencyProperty IsJumpToNextProperty = DependencyProperty.Register("IsJumpToNext", typeof(bool), typeof(SerialNumberTextBox));

        private static readonly DependencyProperty TextBoxPart1MaxLengthProperty = DependencyProperty.Register("TextBoxPart1MaxLength", typeof(int), typeof(SerialNumberTextBox));
        private static readonly DependencyProperty TextBoxPart2MaxLengthProperty = DependencyProperty.Register("TextBoxPart2MaxLength", typeof(int), typeof(SerialNumberTextBox));
        private static readonly DependencyProperty TextBoxPart3MaxLengthProperty = DependencyProperty.Register("TextBoxPart3MaxLength", typeof(int), typeof(SerialNumberTextBox));
        private static readonly DependencyProperty TextBoxPart4MaxLengthProperty = DependencyProperty.Register("TextBoxPart4MaxLength", typeof(int), typeof(SerialNumberTextBox));

        /// <summary>
        /// The dependency property is registered as "FullText" even though the field is named
        /// TextProperty; bindings and XAML must use "FullText".
        /// </summary>
        private static readonly DependencyProperty TextProperty = DependencyProperty.Register("FullText", typeof(string), typeof(SerialNumberTextBox), new PropertyMetadata(TextProperty_PropertyChanged));
        private static readonly DependencyProperty UpperCaseProperty = DependencyProperty.Register("IsUpperCase", typeof(bool), typeof(SerialNumberTextBox));
        #endregion
        #region Public Properties
        /// <summary>
        /// Get or set separata char (if trim sep char property is fals, the resultant box separate by this spesify char)
        /// </summary>
        public char SeparatorChar
        {
            get { return (char)GetValue(SeparatorCharProperty); }
            set
            {
                SetValue(SeparatorCharProperty, value);
            }
        }
        /// <summary>
        /// Get or Set textbox part 1 width property
        /// </summary>
        public double TextBoxPart1Width
        {
            get { return (double)GetValue(TextBoxPart1WidthProperty); }
            set { SetValue(TextBoxPart1WidthProperty, value); }
        }
        /// <summary>
        /// Get or Set textbox part 1 max length property
        /// </summary>
        public int TextBoxPart1MaxLength
        {
            get { return (int)GetValue(TextBoxPart1MaxLengthProperty); }
            set
            {
                SetValue(TextBoxPart1MaxLengthProperty, value);
            }
        }
        /// <summary>
        /// Get or Set textbox part 2 width property
        /// </summary>
        public double TextBoxPart2Width
        {
            get { return (double)GetValue(TextBoxPart2WidthProperty); }
            set { SetValue(TextBoxPart2WidthProperty, value); }
        }
        /// <summary>
        /// Get or Set textbox part 2 max length property
        /// </summary>
        public int TextBoxPart2MaxLength
        {
            get { return (int)GetValue(TextBoxPart2MaxLengthProperty); }
            set
            {
                SetValue(TextBoxPart2MaxLengthProperty, value);
            }
        }
        /// <summary>
        /// Get or Set textbox part 3 width property
        /// </summary>
        public double TextBoxPart3Width
        {
            get { return (double)GetValue(TextBoxPart3WidthProperty); }
            set { SetValue(TextBoxPart3WidthProperty, value); }
        }
        /// <summary>
        /// Get or Set textbox part 3 max length property
        /// </summary>
        public int TextBoxPart3MaxLength
        {
            get { return (int)GetValue(TextBoxPart3MaxLengthProperty); }
            set
            {
                SetValue(TextBoxPart3MaxLengthProperty, value);
            }
        }
        /// <summary>
        /// Get or Set textbox part 4 width property
        /// </summary>
        public double TextBoxPart4Width
        {
            get { return (double)GetValue(TextBoxPart4WidthProperty); }
            set { SetValue(TextBoxPart4WidthProperty, value); }
        }
        /// <summary>
        /// Get or Set textbox part 4 max length property
        /// </summary>
        public int TextBoxPart4MaxLength
        {
            get { return (int)GetValue(TextBoxPart4MaxLengthProperty); }
            set
            {
                SetValue(TextBoxPart4MaxLengthProperty, value);
            }
        }
        /// <summary>
        /// Get or set trim separator chars (true or false)
        /// </summary>
        public bool TrimSeparatorChar
        {
            get { return (bool)GetValue(TrimSeparatorCharProperty); }
            set
            {
                SetValue(TrimSeparatorCharProperty, value);
            }
        }
        /// <summary>
        /// Get or set jump to next textbox after reaching the max length true of false
        /// </summary>
        public bool IsJumpToNext
        {
            get { return (bool)GetValue(IsJumpToNextProperty); }
            set
            {
                SetValue(IsJumpToNextProperty, value);
            }
        }
        /// <summary>
        /// Get or Set full text property (united part1,part2,...,part4)
        /// </summary>
        public string FullText
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Get or Set whether the text is made upper case
        /// </summary>
        public bool IsUpperCase
        {
            get { return (bool)GetValue(UpperCaseProperty); }
            set
            {
                SetValue(UpperCaseProperty, value);
            }
        }
        /// <summary>
        /// Get or set mask input
        /// <para>example : CCC/DDDD/CC/AACCDD/DD</para>
        /// </summary>
        public string Mask
        {
            get
            {
                // An empty string here, meaning no mask has been set, turns off splitting in
                // TextProperty_PropertyChanged.
                if (_mprovider != null)
                    return _mprovider.Mask;
                else
                    return "";
            }
            set
            {
                // Each assignment replaces the provider; it is only read back for its Mask string.
                // Setting this to null or an invalid mask throws from the MaskedTextProvider
                // constructor.
                _mprovider = new MaskedTextProvider(value);
            }
        }
        #endregion
        /// <summary>
        /// The widths default to 50. The MaxLength properties default to 0, which means unlimited
        /// in the boxes.
        /// </summary>
        public SerialNumberTextBox()
        {
            InitializeComponent();
            TextBoxPart1Width = 50;
            TextBoxPart2Width = 50;
            TextBoxPart3Width = 50;
            TextBoxPart4Width = 50;
            IsJumpToNext = false;
        }

        /// <summary>
        /// Build full text from part 1 + separator + part 2 + separator + ... part 4
        /// separator depend on trim sepataor char property
        /// </summary>
        private void BuildFullText()
        {
            // With trimming on, the parts are joined with no separator, so FullText is just the
            // four texts in order.
            string separator = string.Empty;
            if (!TrimSeparatorChar)
            {
                separator = SeparatorChar.ToString();
            }
            // This runs on every keystroke in any part, so FullText always reflects all four
            // boxes.
            FullText = string.Format(@"{0}{1}{2}{3}{4}{5}{6}", tbxPart1.Text, separator, tbxPart2.Text, separator, tbxPart3.Text, separator, tbxPart4.Text);
        }

        /// <summary>
        /// Handle keyup event to handle jump to next textbox on if reachedmax length
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (IsJumpToNext)
            {
                Action<FocusNavigationDirection> action = (FocusNavigationDirection focusDirection) =>
                {
                    // The key up is marked handled only when a jump is actually made, since the
                    // action is only invoked then.
                    e.Handled = true;
                    // Create Traversal request
                    var tRequest = new TraversalRequest(focusDirection);
                    // Focus moves on from whichever element has keyboard focus, not from the
                    // sender, following the normal tab order.
                    UIElement keyboardFocus = Keyboard.FocusedElement as UIElement;
                    if (keyboardFocus != null)
                        keyboardFocus.MoveFocus(tRequest);
                };
                TextBox tb = sender as TextBox;
                // MaxLength 0 means unlimited in a TextBox, so a part without a max length never
                // jumps.
                if (tb != null && tb.MaxLength > 0 && tb.Text.Length >= tb.MaxLength)
                {
                    action(FocusNavigationDirection.Next);
                }
            }

        }

        /// <summary>
        /// Handler text changed event on every textbox so we can build full text
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbxPart_TextChanged(object sender, TextChangedEventArgs e)
        {
            BuildFullText();
        }
        /// <summary>
        /// handle keydown event for make text uppercase
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TbxPart_KeyDown(object sender, KeyEventArgs e)
        {
            // CharacterCasing affects only text typed after it is set, so this must run on key
            // down, before the character arrives. It only switches casing on and never turns it
            // off again.
            if (IsUpperCase)
            {
                tbxPart1.CharacterCasing = CharacterCasing.Upper;
                tbxPart2.CharacterCasing = CharacterCasing.Upper;
                tbxPart3.CharacterCasing = CharacterCasing.Upper;
                tbxPart4.CharacterCasing = CharacterCasing.Upper;
            }
        }

        /// <summary>
        /// Handle property changed full text so can devide to parts if the full text property is set for the first time
        /// </summary>
        /// <param name="property"></param>
        /// <param name="e"></param>
        private static void TextProperty_PropertyChanged(DependencyObject property, DependencyPropertyChangedEventArgs e)
        {
            // Only the first assignment is split into parts, while the old value is still null;
            // later changes to FullText, including those made by BuildFullText as the user types,
            // never rewrite the part boxes.
            if (e.OldValue != null) return;
            // When both values are null the parts are left untouched; e.NewValue.ToString() below
            // relies on the value being non-null.
            if (e.NewValue == e.OldValue) return;
            var current = property as SerialNumberTextBox;
            if (current != null)
            {
                string text = e.NewValue.ToString();
                if (!string.IsNullOrEmpty(text))
                {
                    if (!string.IsNullOrEmpty(current.Mask))
                    {
                        var mask = current.Mask;
                        // A kept separator takes one character between parts; with trimming on,
                        // the parts sit back to back, so the step is zero.
                        int sepCharLength = 1;
                        if (current.TrimSeparatorChar)
                        {
                            // With trimming on, the separator is removed from the mask too, so its
                            // length matches a text built without separators.
                            mask = mask.Replace(current.SeparatorChar.ToString(), "");
                            sepCharLength = 0;
                        }
                        var validator = new MaskedTextProvider(mask);
                        // The text must match the adjusted mask exactly in length and content; any
                        // other text is ignored and the parts keep their current values.
                        if (text.Length == mask.Length && validator.VerifyString(text))
                        {
                            // The part lengths come from the boxes' MaxLength values, not from the
                            // mask, so the split only lines up when the four MaxLength values plus
                            // separators add up to the mask length. For example, with lengths 3,
                            // 4, 2, 2 and one separator, the parts start at 0, 4, 9 and 12, for 14
                            // characters in total.
                            int index = 0;
                            int len1 = current.tbxPart1.MaxLength;
                            int len2 = current.tbxPart2.MaxLength;
                            int len3 = current.tbxPart3.MaxLength;
                            int len4 = current.tbxPart4.MaxLength;

                            // Setting each box's Text raises TextChanged, which rebuilds FullText.
                            // The old value is then non-null, so this handler returns early and
                            // does not recurse.
                            current.tbxPart1.Text = text.Substring(0, len1);
                            index = len1 + sepCharLength;
                            current.tbxPart2.Text = text.Substring(index, len2);
                            index = (index + len2) + sepCharLength;
                            current.tbxPart3.Text = text.Substring(index, current.tbxPart3.MaxLength);
                            index = (index + len3) + sepCharLength;
                            current.tbxPart4.Text = text.Substring(index, current.tbxPart4.MaxLength);
                        }
                    }
                }
            }
        }
    }
}
