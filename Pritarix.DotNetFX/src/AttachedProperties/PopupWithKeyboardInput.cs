/*
 * Gives a Popup keyboard focus while its content is shown and returns focus to the previous
 * element when the popup closes. Setting the attached flag to true on a Popup wires three
 * handlers. On Loaded the child is made focusable and watched for visibility. When the child
 * becomes visible, the focused element is recorded and focus moves to the child, and on Closed the
 * recorded element is focused again. The recorded element is held in a variable shared by those
 * handlers, with one such variable per enabling call.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Pritarix.DotNetFX.AttachedProperties
{
    /// <summary>
    /// Enables a Popup to receive keyboard input, and restore keyboard focus to the original element when it is dismiss
    /// </summary>
    public class PopupWithKeyboardInput
    {
        #region IsEnable

        /// <summary>
        /// Indentifies <see cref="IsEnabled"/> attached property
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(PopupWithKeyboardInput),
                new PropertyMetadata(false, IsEnabledChanged));

        private static readonly DependencyProperty UnhookProperty =
            DependencyProperty.RegisterAttached("Unhook", typeof(Action), typeof(PopupWithKeyboardInput));

        /// <summary>
        /// Gets the value of the <see cref="IsEnabled"/> attached property
        /// </summary>
        /// <param name="obj">Target object the attached property value is read from</param>
        public static bool GetIsEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsEnabledProperty);
        }

        /// <summary>
        /// Sets the value of the <see cref="IsEnabled"/> attached property
        /// </summary>
        /// <param name="obj">Target object the attached property value is written to</param>
        /// <param name="value">Value to set the attached property to</param>
        public static void SetIsEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(IsEnabledProperty, value);
        }

        /// <summary>
        /// <see cref="IsEnabledProperty"/> property changed callback
        /// </summary>
        private static void IsEnabledChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // The sender is cast straight to Popup, so setting the flag on any other element
            // throws InvalidCastException.
            EnableKeyboardInput((Popup)sender, (bool)e.NewValue);
        }

        /// <summary>
        /// Enables or disables the Popup to receive keyboard input, and restores keyboard focus to the original element when it is dismissed
        /// </summary>
        /// <param name="popup">Popup to enable/disable keyboard input for</param>
        /// <param name="enable">Whether to enable keyboard input</param>
        private static void EnableKeyboardInput(Popup popup, bool enable)
        {
            // Setting the flag to false removes the handlers added by an earlier true.
            if (!enable && popup != null)
            {
                var unhook = (Action)popup.GetValue(UnhookProperty);
                popup.ClearValue(UnhookProperty);
                if (unhook != null)
                {
                    unhook();
                }
            }

            if (enable && popup != null)
            {
                IInputElement elementWithFocus = null;
                UIElement hookedChild = null;

                DependencyPropertyChangedEventHandler visibleChanged = (o, ea) =>
                                                                    {
                                                                        // Only the change to visible acts here; returning
                                                                        // focus is left to the Closed handler.
                                                                        if (popup.Child.IsVisible)
                                                                        {
                                                                            // child visible, remember who has focus and move focus to popup child
                                                                            elementWithFocus = Keyboard.FocusedElement;
                                                                            Keyboard.Focus(popup.Child);
                                                                        }
                                                                    };

                RoutedEventHandler loaded = (sender, args) =>
                                    {
                                        // The child is looked up when the popup loads; a popup
                                        // with no child at that point gets no focus handling,
                                        // although the Closed handler still runs.
                                        if (popup.Child != null)
                                        {
                                            // Keyboard.Focus only moves focus to a focusable
                                            // element, so without this the child could not take
                                            // focus.
                                            popup.Child.Focusable = true;

                                            // Loaded comes again after each unload; hook the child once.
                                            if (hookedChild != null)
                                            {
                                                hookedChild.IsVisibleChanged -= visibleChanged;
                                            }
                                            hookedChild = popup.Child;
                                            popup.Child.IsVisibleChanged += visibleChanged;
                                        }
                                    };

                EventHandler closed = (sender, args) =>
                                    {
                                        // If the child never became visible, no element was
                                        // recorded and focus is left where it is.
                                        if (elementWithFocus != null)
                                        {
                                            // restore focus when popup is closed
                                            Keyboard.Focus(elementWithFocus);
                                        }
                                    };

                popup.Loaded += loaded;
                popup.Closed += closed;

                popup.SetValue(UnhookProperty, (Action)(() =>
                                    {
                                        popup.Loaded -= loaded;
                                        popup.Closed -= closed;
                                        if (hookedChild != null)
                                        {
                                            hookedChild.IsVisibleChanged -= visibleChanged;
                                        }
                                    }));
            }
        }

        #endregion
    }
}
