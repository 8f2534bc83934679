/*
 * Captures a keyboard shortcut typed into a text box and shows it as readable text such as "Ctrl +
 * S" instead of inserting characters. Preview key-down records the held modifier flags and the
 * last non-modifier key, then formats them. Preview key-up reformats and, when a modifier is
 * released, arms a reset so the next press starts a new combination. Both handlers share
 * modifierKeys, pressedKey and reset. A dictionary gives display names for digits, punctuation,
 * numpad and lock keys, while other keys show their Key enum name.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Input;
using System.Windows.Controls;

namespace BelveNex.SMC.GUI.Utilities
{
    /// <summary>
    /// An improved version of the "HotkeyControl" made popular in previous versions of BelveNex
    /// Before simply taking the substring of the Key contained in the KeyEventOccurances. This
    /// class overrides the Key events for each of the keys on the keyboard and formats it correctly
    /// into the Textbox. It also supports numpad keys, Page Up / Page Down, Esc, and Begin.
    /// </summary>
    public class HotkeyTextbox : TextBox
    {        
        /// <summary>
        /// Modifier flags of the combination being built; replaced on every key down, so they
        /// reflect the modifiers held at the latest press.
        /// </summary>
        private ModifierKeys modifierKeys;
        /// <summary>
        /// Display text for keys whose enum names are not what the user should see; keys missing
        /// here are shown by Key.ToString(), e.g. Key.Home as "Home".
        /// </summary>
        private Dictionary<Key, string> m_KeyMappings;
        /// <summary>
        /// Last non-modifier key of the combination, or Key.None while only modifiers have been
        /// pressed.
        /// </summary>
        private Key pressedKey = Key.None;
        /// <summary>
        /// When true, the next key down clears pressedKey and modifierKeys first; it starts true so
        /// the first press begins from empty.
        /// </summary>
        private bool reset = true;

        public HotkeyTextbox()
        {
            InitKeyMappings();
        }

        /// <summary>
        /// Filled once per instance; Dictionary.Add throws on a duplicate key, so each Key may
        /// appear only once here.
        /// </summary>
        private void InitKeyMappings()
        {
            m_KeyMappings = new Dictionary<Key, string>();

            m_KeyMappings.Add(Key.D0, "0");
            m_KeyMappings.Add(Key.D1, "1");
            m_KeyMappings.Add(Key.D2, "2");
            m_KeyMappings.Add(Key.D3, "3");
            m_KeyMappings.Add(Key.D4, "4");
            m_KeyMappings.Add(Key.D5, "5");
            m_KeyMappings.Add(Key.D6, "6");
            m_KeyMappings.Add(Key.D7, "7");
            m_KeyMappings.Add(Key.D8, "8");
            m_KeyMappings.Add(Key.D9, "9");

            m_KeyMappings.Add(Key.OemComma, ",");
            m_KeyMappings.Add(Key.OemPeriod, ".");
            m_KeyMappings.Add(Key.Oem2, "/");
            m_KeyMappings.Add(Key.Oem1, ";");
            m_KeyMappings.Add(Key.Oem7, "'");
            m_KeyMappings.Add(Key.Oem4, "[");
            m_KeyMappings.Add(Key.Oem6, "]");
            m_KeyMappings.Add(Key.Oem5, "\\");
            m_KeyMappings.Add(Key.Oem3, "`");
            m_KeyMappings.Add(Key.OemMinus, "-");
            m_KeyMappings.Add(Key.OemPlus, "=");

            m_KeyMappings.Add(Key.NumPad0, "Num 0");
            m_KeyMappings.Add(Key.NumPad1, "Num 1");
            m_KeyMappings.Add(Key.NumPad2, "Num 2");
            m_KeyMappings.Add(Key.NumPad3, "Num 3");
            m_KeyMappings.Add(Key.NumPad4, "Num 4");
            m_KeyMappings.Add(Key.NumPad5, "Num 5");
            m_KeyMappings.Add(Key.NumPad6, "Num 6");
            m_KeyMappings.Add(Key.NumPad7, "Num 7");
            m_KeyMappings.Add(Key.NumPad8, "Num 8");
            m_KeyMappings.Add(Key.NumPad9, "Num 9");

            m_KeyMappings.Add(Key.Divide, "Num /");
            m_KeyMappings.Add(Key.Multiply, "Num *");
            m_KeyMappings.Add(Key.Subtract, "Num -");
            m_KeyMappings.Add(Key.Add, "Num +");
            m_KeyMappings.Add(Key.Decimal, "Num Del");

            m_KeyMappings.Add(Key.Next, "Page Down");
            m_KeyMappings.Add(Key.Prior, "Page Up");

            m_KeyMappings.Add(Key.Escape, "Esc");
            m_KeyMappings.Add(Key.Back, "Backspace");

            m_KeyMappings.Add(Key.NumLock, "Num Lock");
            m_KeyMappings.Add(Key.Scroll, "Scroll Lock");

            m_KeyMappings.Add(Key.Capital, "Caps Lock");
        }

        /// <summary>
        /// Builds the text while keys are going down: modifiers first, then the key. With only Ctrl
        /// held it shows "Ctrl + ", so the user sees the combination forming; an empty result shows
        /// "None".
        /// </summary>
        private void FormatHotkeyDown()
        {
            // Flag enum ToString gives comma-separated names, e.g. Control with Shift gives
            // "Control, Shift", and no flags gives "None", which the loop skips.
            string[] managedForms = modifierKeys.ToString().Split(',');
            StringBuilder builder = new StringBuilder();

            for (int i = 0; i < managedForms.Length; i++)
            {
                // Only the comparison is trimmed; the appended name keeps any leading space left
                // by the split.
                if (managedForms[i].Trim() == "Control")
                {
                    builder.Append("Ctrl + ");
                }
                else if(managedForms[i].Trim() != "None") 
                {
                    builder.Append(managedForms[i] + " + ");
                }
            }            

            // could be alt, ctrl, shift, windows key, delete, 
            // We do not want to format mod keys

            if (pressedKey != Key.None)
            {
                // Example: Ctrl held and NumPad5 pressed gives "Ctrl + " then "Num 5"; Key.A with
                // no modifiers gives just "A".
                if (m_KeyMappings.ContainsKey(pressedKey))
                    builder.Append(m_KeyMappings[pressedKey]);
                else
                    builder.Append(pressedKey.ToString());
            }

            if(builder.Length > 0)
                this.Text = builder.ToString();
            else
                this.Text = "None";            
        }

        /// <summary>
        /// Same formatting as FormatHotkeyDown, but the text is kept only when a non-modifier key
        /// has been recorded; modifiers alone, such as Ctrl pressed and released, fall back to
        /// "None".
        /// </summary>
        private void FormatHotkeyUp()
        {
            string[] managedForms = modifierKeys.ToString().Split(',');
            StringBuilder builder = new StringBuilder();

            for (int i = 0; i < managedForms.Length; i++)
            {
                if (managedForms[i].Trim() == "Control")
                {
                    builder.Append("Ctrl + ");
                }
                else if (managedForms[i].Trim() != "None")
                {
                    builder.Append(managedForms[i] + " + ");
                }
            } 

            // could be alt, ctrl, shift, windows key, delete, 
            // We do not want to format mod keys

            if (pressedKey != Key.None)
            {
                if (m_KeyMappings.ContainsKey(pressedKey))                
                    builder.Append(m_KeyMappings[pressedKey]);                
                else
                    builder.Append(pressedKey.ToString());

                this.Text = builder.ToString();                
            }
            else
            {
                this.Text = "None";
            }
        }

        /// <summary>
        /// Reformats on every release. Releasing a modifier, Windows or system key arms reset, so
        /// after Ctrl+S, releasing Ctrl and then pressing Shift shows "Shift + " rather than
        /// keeping S.
        /// </summary>
        protected override void OnPreviewKeyUp(KeyEventArgs e)
        {
            base.OnPreviewKeyUp(e);

            switch (e.Key)
            {
                case Key.None:
                case Key.LWin:
                case Key.RWin:
                case Key.LeftShift:
                case Key.RightShift:
                case Key.LeftCtrl:
                case Key.RightCtrl:
                case Key.LeftAlt:
                case Key.RightAlt:
                case Key.System:
                    reset = true;
                    break;
            }

            FormatHotkeyUp();

            // Marked handled so the release goes no further through the TextBox's own key
            // handling.
            e.Handled = true;
        }

        /// <summary>
        /// Order matters here: reset first clears stale state, then the modifiers are chosen, then
        /// the key, and only then is the text rebuilt.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            if (reset)
            {
                pressedKey = Key.None;
                modifierKeys = ModifierKeys.None;
                reset = false;
            }

            // Any held modifier wins, so the branch below, which decides modifiers from the key
            // itself, only runs for presses with no modifier held.
            if (e.KeyboardDevice.Modifiers != ModifierKeys.None)
            {
                // Capture all the Mod Keys
                modifierKeys = e.KeyboardDevice.Modifiers;
            }
            else
            {
                switch (e.Key)
                {
                    case Key.NumPad0:
                    case Key.NumPad1:
                    case Key.NumPad2:
                    case Key.NumPad3:
                    case Key.NumPad4:
                    case Key.NumPad5:
                    case Key.NumPad6:
                    case Key.NumPad7:
                    case Key.NumPad8:
                    case Key.NumPad9:
                    case Key.Multiply:
                    case Key.Add:
                    case Key.Subtract:
                    case Key.Decimal:
                    case Key.Divide:
                    case Key.F1:
                    case Key.F2:
                    case Key.F3:
                    case Key.F4:
                    case Key.F5:
                    case Key.F6:
                    case Key.F7:
                    case Key.F8:
                    case Key.F9:
                    case Key.F10:
                    case Key.F11:
                    case Key.F12:
                    case Key.F13:
                    case Key.F14:
                    case Key.F15:
                    case Key.F16:
                    case Key.F17:
                    case Key.F18:
                    case Key.F19:
                    case Key.F20:
                    case Key.F21:
                    case Key.F22:
                    case Key.F23:
                    case Key.F24:
                    case Key.NumLock:

                        // Numpad, function and Num Lock keys form a complete hotkey on their own:
                        // no modifiers, and reset is armed so a following modifier press starts
                        // empty instead of showing beside this key.
                        modifierKeys = ModifierKeys.None;
                        reset = true;
                        break;

                    // With no reported modifiers, a press arriving as a system key other than F10
                    // is treated as Alt; plain keys and F10, which arrives as a system key by
                    // itself, get no modifier.
                    default:

                        // Do this when Control, Alt, or Shift Keys pressed
                        // or if the system key is not F10

                        if (e.SystemKey == Key.F10 || e.SystemKey == Key.None)
                        {
                            modifierKeys = ModifierKeys.None;
                        }
                        else
                        {
                            // if system key is alt
                            modifierKeys = ModifierKeys.Alt;
                        }

                        break;
                }
            }
            // For system key events, e.Key is Key.System and the actual key is in SystemKey. Modifier
            // keys are not recorded from it.
            if (e.SystemKey != Key.None)
            {
                // Here the OS captured and modified the key event.
                switch (e.SystemKey)
                {
                    case Key.LWin:
                    case Key.RWin:
                    case Key.LeftShift:
                    case Key.RightShift:
                    case Key.LeftCtrl:
                    case Key.RightCtrl:
                    case Key.LeftAlt:
                    case Key.RightAlt:
                    case Key.System:
                        break;
                    default:
                        // Alt combinations and F10 deliver the real key in SystemKey, e.g. F10
                        // alone records F10 and displays "F10".
                        pressedKey = e.SystemKey;
                        break;
                }
            }
            else
            {
                switch (e.Key)
                {
                    // For OEM Handling please see 
                    // http://www.microsoft.com/resources/documentation/windows/xp/all/proddocs/en-us/xkeybd_layout_keyboard_keys.mspx?mfr=true
                    case Key.None:
                    case Key.LWin:
                    case Key.RWin:
                    case Key.LeftShift:
                    case Key.RightShift:
                    case Key.LeftCtrl:
                    case Key.RightCtrl:
                    case Key.LeftAlt:
                    case Key.RightAlt:
                    case Key.System:
                        // We do not want to set dependency property since the keys are modifier keys                        
                        break;
                    default:
                        // Modifier presses leave pressedKey unchanged, so pressing Shift while S
                        // is still recorded shows "Shift + S".
                        pressedKey = e.Key;
                        break;
                }
            }

            FormatHotkeyDown();
            // Handled so the key is not typed into the box as text, leaving Text as only the
            // formatted hotkey.
            e.Handled = true; 
        }        
    }
}
