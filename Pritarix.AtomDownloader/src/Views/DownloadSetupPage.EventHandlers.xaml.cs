/*
 * Code-behind for a page that collects download settings and hands the preset downloads to
 * DownloadLast30Days and DownloadAll. Three expanders raise status events that the page subscribes
 * to only while it is visible. The custom-download controls live in the custom expander's
 * template, so they are looked up again on every expand, and the values kept in the page's
 * properties are written back into them. Text handlers check the duration entries and store the
 * parsed numbers, using -1 for an empty field. The survey name drives the special-mode check and
 * the displayed data path.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Pritarix.Standard.Atoms;
using Pritarix.Standard.Models;
using Pritarix.Standard.Models.Diagnostics;
using Pritarix.XF.Models.Hardware;
using Pritarix.XF.UI;
using Pritarix.XF.UI.Controls;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pritarix.AtomDownloader.Views
{
    public partial class DownloadSetupPage : AtomContentPageExtended
    {
        private async void OnClickDownloadLast30Days(object sender, EventArgs e)
        {
            await DownloadLast30Days();
        }

        private async void OnClickDownloadAll(object sender, EventArgs e)
        {
            await DownloadAll();
        }

        /// <summary>
        /// Returning false lets Xamarin.Forms carry out the default back navigation.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return false;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Handlers are added here and removed in OnDisappearing, so each visit to the page
            // adds them only once.
            predefinedDownloadExpander.StatusChanged += OnPredefinedDownloadExpanderStatusChanged;
            pathExpander.StatusChanged += OnPathExpanderStatusChanged;
            customDownloadExpander.StatusChanged += OnCustomDownloadExpanderStatusChanged;
        }

        protected override void OnDisappearing()
        {
            predefinedDownloadExpander.StatusChanged -= OnPredefinedDownloadExpanderStatusChanged;
            pathExpander.StatusChanged -= OnPathExpanderStatusChanged;
            customDownloadExpander.StatusChanged -= OnCustomDownloadExpanderStatusChanged;
        }

        private void OnSurveyNameTextChanged(object sender, TextChangedEventArgs e)
        {
            // The special-mode check runs before the path is rebuilt from the same new text.
            CheckSpecialModeOfOperation(e.NewTextValue);
            UpdateAtomDataFullPathName(e.NewTextValue);
        }

        private void OnDurationDaysTextChanged(object sender, TextChangedEventArgs e)
        {
            // Resetting to -1 first means an empty or blank field leaves DurationDays at -1.
            DurationDays = -1;

            if (!string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                // char.IsDigit also accepts non-ASCII digits, so TryParse below may still reject
                // the text. It also rejects values too large for an int, such as "99999999999".
                if (e.NewTextValue.ToCharArray().All(x => char.IsDigit(x)))
                {
                    if (int.TryParse(e.NewTextValue, out int intValue))
                    {
                        // Range is arbitrary, but up to 100 years from now
                        if (intValue >= 0 && intValue < 36500)
                        {
                            ((ExtendedEntry)sender).Text = e.NewTextValue;
                            // Accepted range is 0 to 36499. If the user types "36500", the entry
                            // reverts to "3650". That Text assignment raises this handler again
                            // with the restored text, which parses it and sets DurationDays back
                            // to 3650.
                            DurationDays = intValue;
                        }
                        else
                            ((ExtendedEntry)sender).Text = e.OldTextValue;
                    }
                    else
                        ((ExtendedEntry)sender).Text = e.OldTextValue;
                }
                else
                    ((ExtendedEntry)sender).Text = e.OldTextValue;
            }
        }

        private void OnDurationHourTextChanged(object sender, TextChangedEventArgs e)
        {
            // Same scheme as the days field, but hours run from 0 to 23. For example, typing "24"
            // after "2" reverts the entry to "2", and the repeat event stores 2.
            DurationHours = -1;

            if (!string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                if (e.NewTextValue.ToCharArray().All(x => char.IsDigit(x)))
                {
                    if (int.TryParse(e.NewTextValue, out int intValue))
                    {
                        if (intValue >= 0 && intValue <= 23)
                        {
                            ((ExtendedEntry)sender).Text = e.NewTextValue;
                            DurationHours = intValue;
                        }
                        else
                            ((ExtendedEntry)sender).Text = e.OldTextValue;
                    }
                    else
                        ((ExtendedEntry)sender).Text = e.OldTextValue;
                }
                else
                    ((ExtendedEntry)sender).Text = e.OldTextValue;
            }
        }

        private void OnDurationMinutesTextChanged(object sender, TextChangedEventArgs e)
        {
            // Same scheme as the days field, but minutes run from 0 to 59.
            DurationMinutes = -1;

            if (!string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                if (e.NewTextValue.ToCharArray().All(x => char.IsDigit(x)))
                {
                    if (int.TryParse(e.NewTextValue, out int intValue))
                    {
                        if (intValue >= 0 && intValue <= 59)
                        {
                            ((ExtendedEntry)sender).Text = e.NewTextValue;
                            DurationMinutes = intValue;
                        }
                        else
                            ((ExtendedEntry)sender).Text = e.OldTextValue;
                    }
                    else
                        ((ExtendedEntry)sender).Text = e.OldTextValue;
                }
                else
                    ((ExtendedEntry)sender).Text = e.OldTextValue;
            }
        }

        private void OnDownloadDatePickerDateSelected(object sender, DateChangedEventArgs e)
        {
            // The selected date is copied into DownloadStartDate. It stays there across collapses
            // and is written back into the picker on the next expand.
            DownloadStartDate = downloadDatePicker.Date;
        }

        private void OnDownloadTimePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // TimePicker has no selection event, so the handler listens for changes to its Time
            // property and ignores the rest.
            if (e.PropertyName == nameof(TimePicker.Time))
                DownloadStartTime = downloadTimePicker.Time;
        }

        private async void OnPredefinedDownloadExpanderStatusChanged(object sender, ExpanderStatusChangedEventArgs e)
        {
            await ExpanderStatusChanged(arrow, e);
        }

        private async void OnPathExpanderStatusChanged(object sender, ExpanderStatusChangedEventArgs e)
        {
            await ExpanderStatusChanged(arrowPath, e);

            // The path is refreshed only on expand and only once the survey name entry exists.
            if (e.Status == ExpanderStatus.Expanded && surveyNameEntry != null)
                UpdateAtomDataFullPathName(surveyNameEntry.Text);
        }

        private async void OnCustomDownloadExpanderStatusChanged(object sender, ExpanderStatusChangedEventArgs e)
        {
            await ExpanderStatusChanged(arrowCustomDownload, e);

            if (e.Status == ExpanderStatus.Expanded)
            {
                // Each control is found by name inside the expander's secondary view. It can be
                // null if the template does not contain it, hence the checks below.
                downloadDatePicker = VisualTreeHelper.GetTemplateChild<DatePicker>(customDownloadExpander.SecondaryView, nameof(downloadDatePicker));
                downloadTimePicker = VisualTreeHelper.GetTemplateChild<TimePicker>(customDownloadExpander.SecondaryView, nameof(downloadTimePicker));
                durationDays = VisualTreeHelper.GetTemplateChild<ExtendedEntry>(customDownloadExpander.SecondaryView, nameof(durationDays));
                durationHours = VisualTreeHelper.GetTemplateChild<ExtendedEntry>(customDownloadExpander.SecondaryView, nameof(durationHours));
                durationMinutes = VisualTreeHelper.GetTemplateChild<ExtendedEntry>(customDownloadExpander.SecondaryView, nameof(durationMinutes));

                // These values come from the page's properties, so earlier choices show up again
                // after the view is rebuilt.
                if (downloadDatePicker != null)
                    downloadDatePicker.Date = DownloadStartDate;

                if (downloadTimePicker != null)
                    downloadTimePicker.Time = DownloadStartTime;

                if (durationDays != null)
                    durationDays.Text = DurationDays.ToString();

                if (durationHours != null)
                    durationHours.Text = DurationHours.ToString();

                if (durationMinutes != null)
                    durationMinutes.Text = DurationMinutes.ToString();

                // Filling the controls can change the content's height, so the expander is told to
                // measure again.
                customDownloadExpander.ForceUpdateSize();
            }
            else if (e.Status == ExpanderStatus.Collapsed)
                KeyboardHelper.Hide();
        }

        private async Task ExpanderStatusChanged(Image image, ExpanderStatusChangedEventArgs e)
        {
        }

        private void OnDurationDaysUnfocused(object sender, FocusEventArgs e)
        {
            Trace.WriteLine("OnDurationDaysUnfocused");

            // The keyboard is hidden only when the sender really is an ExtendedEntry.
            ExtendedEntry ee = sender as ExtendedEntry;

            if (ee != null)
                KeyboardHelper.Hide();
        }

        private void OnDemoEnableChanged(object sender, bool e)
        {
            // Turning demo mode off resets the additional groups count to 0 and clears its entry,
            // if that entry exists.
            if (e == false)
            {
                AdditionalAtomsGroupsBinding = 0;

                if (additionalAtomsGroupsEntry != null)
                    additionalAtomsGroupsEntry.Text = "";
            }
        }

        private void OnDebugEnableChanged(object sender, bool e)
        {
            if (e == true)
            {
                // Turning debug on sets up an XML log file in App.DebugLogDirectory and a log
                // list. The toolbar is refreshed in both branches, so its options follow the
                // switch.
                LogManager.CreateAndConfigureXmlLogFile(App.DebugLogDirectory, "AtomDownloader", "xml", 20, LogMessageType.All, LogMessageAttributes.All);
                LogManager.CreateAndConfigureLogList(default(List<LogMessage>));
                RefreshToolbarOptions();
            }
            else
                RefreshToolbarOptions();
        }
    }
}
