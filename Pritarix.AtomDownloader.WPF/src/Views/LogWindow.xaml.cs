/*
 * A window with the log messages control: either the program's live log list
 * (LogManager.LogMessages) or the messages of an XML log file read by LogManager.LoadXmlLogFile.
 * fullLogWindowEnable shows every message type and attribute. Closing the window disposes its view
 * model, which unsubscribes it from the shared debug switches.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using Pritarix.AtomDownloader.WPF.ViewModels;
using Pritarix.Standard.Models.Diagnostics;

namespace Pritarix.AtomDownloader.WPF.Views
{
    public partial class LogWindow : Window
    {
        public LogWindow(bool fullLogWindowEnable)
        {
            InitializeComponent();

            DataContext = new LogViewModelWPF(LogManager.LogMessages) { FullLogWindowEnable = fullLogWindowEnable };
        }

        public LogWindow(string path, bool fullLogWindowEnable)
        {
            InitializeComponent();

            LogManager.LoadXmlLogFile(path, out IList<LogMessage> logMessages, typeof(ObservableCollection<LogMessage>));

            DataContext = new LogViewModelWPF(logMessages) { FullLogWindowEnable = fullLogWindowEnable, ViewTitle = path };
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            (DataContext as LogViewModelWPF)?.Dispose();
        }
    }
}
