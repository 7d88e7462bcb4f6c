/*
 * Raises a command when the user changes a ComboBox selection, not when code changes it. Setting
 * Command on a ComboBox hooks SelectionChanged, DropDownOpened, DropDownClosed and
 * IsKeyboardFocusedChanged. Opening the drop-down sets UserChangingSelection and records the
 * index; SelectionChanged runs the command with SelectedItem only while that flag is true; closing
 * runs the command for an unchanged selection and then clears the flag. Gaining keyboard focus
 * opens the drop-down. The recorded index, the open flag and the handler are static, so every
 * combo box using this behaviour shares them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Pritarix.DotNetFX.AttachedProperties
{
    public class SelectionChangedBehaviour : DependencyObject
    {
        private static readonly int _handlerCount = 0;
        private static int _selectedIndex;
        private static bool _opened = false;
        private static SelectionChangedEventHandler _selectionChangedEventHandler;

        public static readonly DependencyProperty CommandProperty =
                    DependencyProperty.RegisterAttached("Command",
                                                        typeof(ICommand),
                                                        typeof(SelectionChangedBehaviour),
                                                        new PropertyMetadata(CommandChangedCallback));

        /// <summary>
        /// Registered without metadata, so it defaults to false and selection changes are ignored
        /// until a drop-down opens.
        /// </summary>
        public static readonly DependencyProperty UserChangingSelectionProperty =
                    DependencyProperty.RegisterAttached("UserChangingSelection",
                                                        typeof(bool), typeof(SelectionChangedBehaviour));

        /// <summary>
        /// Gets the Command.
        /// </summary>
        /// <param name="obj">The object.</param>
        public static ICommand GetCommand(object obj)
        {
            // Works only for Selector instances; other objects give null here, and SetCommand
            // ignores them.
            var targetComboBox = obj as Selector;
            if (targetComboBox != null && targetComboBox.GetValue(CommandProperty) is ICommand)
                return (ICommand)targetComboBox.GetValue(CommandProperty);
            return null;
        }

        /// <summary>
        /// Sets the Command.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="command">The command.</param>
        public static void SetCommand(object obj, ICommand command)
        {
            var targetComboBox = obj as Selector;
            if (targetComboBox != null)
                targetComboBox.SetValue(CommandProperty, command);
        }

        /// <summary>
        /// Reads the flag on this behaviour object itself, not on any combo box; the event handlers
        /// use the static accessors instead.
        /// </summary>
        public bool UserChangingSelection
        {
            get { return (bool)GetValue(UserChangingSelectionProperty); }
            set { SetValue(UserChangingSelectionProperty, value); }
        }

        public static bool GetUserChangingSelection(UIElement element)
        {
            return (bool)element.GetValue(UserChangingSelectionProperty);
        }

        public static void SetUserChangingSelection(UIElement element,
            bool userChangingSelection)
        {
            element.SetValue(UserChangingSelectionProperty, userChangingSelection);
        }

        public static void CommandChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // Only ComboBox targets are wired; another Selector stores the command, but nothing
            // here runs it.
            var comboBox = obj as ComboBox;
            if (comboBox != null)
            {
                // When a command is replaced, the handlers are unhooked first so they are not
                // attached twice.
                if (args.OldValue != null)
                {
                    comboBox.DropDownClosed -= OnComboBoxDropDownClosed;
                    comboBox.DropDownOpened -= OnComboBoxDropDownOpened;
                    comboBox.IsKeyboardFocusedChanged -= OnComboBoxIsKeyboardFocusedChanged;

                    if (_selectionChangedEventHandler != null)
                    {
                        comboBox.SelectionChanged -= _selectionChangedEventHandler;
                    }
                }
                if (args.NewValue != null)
                {
                    // The stored delegate is always the same OnSelectionChanged method, so it can
                    // later remove that handler from any combo box.
                    _selectionChangedEventHandler = OnSelectionChanged;
                    comboBox.SelectionChanged += _selectionChangedEventHandler;

                    comboBox.DropDownClosed += OnComboBoxDropDownClosed;
                    comboBox.DropDownOpened += OnComboBoxDropDownOpened;
                    comboBox.IsKeyboardFocusedChanged += OnComboBoxIsKeyboardFocusedChanged;
                }
            }
        }

        private static void OnComboBoxIsKeyboardFocusedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var comboBox = sender as ComboBox;
            if (comboBox != null)
            {
                // if the combobox gets keyboard focus and it is not the focus
                // comboBox because the user clicked the dropdown  button
                // (see OnComboBoxDropDownOpened because it sets this var)
                // then we want to show the dropdown list. This basically
                // gives keyboard focus behaviour similar to Windows.
                if (comboBox.IsKeyboardFocused && !_opened && !comboBox.IsDropDownOpen)
                {
                    comboBox.IsDropDownOpen = true;
                }
            }
        }

        private static void OnComboBoxDropDownClosed(object sender, System.EventArgs e)
        {
            var comboBox = sender as ComboBox;
            if (comboBox != null)
            {
                _opened = false;

                // this is important because we need to know if the user
                // changed selection using the mouse or up/down/ page up/down
                // keys
                if (comboBox.SelectedIndex == _selectedIndex)
                {
                    // If the drop-down opened at index 2 and item 2 is picked again,
                    // SelectionChanged never fires, so this call runs the command with item 2. If
                    // item 4 is picked, the command already ran during SelectionChanged, and since
                    // 4 differs from 2 it does not run again.
                    OnSelectionChanged(comboBox, null);
                }
                // This must follow the call above, which runs the command only while the flag is
                // still true.
                SetUserChangingSelection(comboBox, false);
            }
        }

        private static void OnComboBoxDropDownOpened(object sender, System.EventArgs e)
        {
            var comboBox = sender as ComboBox;
            if (comboBox != null)
            {
                _opened = true;

                // this is important because we need to know if the user
                // changed selection using the mouse or up/down/ page up/down
                // keys
                SetUserChangingSelection(comboBox, true);

                // save the selectedIndex here because if the user clicks on the ComboBox and the
                // ComboBox is dropped down then we don't want to raise the command. But if the user
                // changes the selection using up/down/pgup/pgdown and the ComboBox is NOT dropped down
                // then the user has changed the ComboBox selection and we do want to raise the command.
                // this way can tell the difference
                _selectedIndex = comboBox.SelectedIndex;
            }
        }

        private static void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A non-Selector sender throws InvalidCastException here; the null args passed by the
            // close handler are never read.
            var comboBox = (Selector)sender;
            if (comboBox != null)
            {
                var command = comboBox.GetValue(CommandProperty) as ICommand;

                // The flag is true only between DropDownOpened and DropDownClosed, so any
                // selection change while the drop-down is closed leaves the command unrun.
                if (command != null && GetUserChangingSelection(sender as ComboBox))
                    command.Execute(comboBox.SelectedItem);
            }
        }
    }
}
