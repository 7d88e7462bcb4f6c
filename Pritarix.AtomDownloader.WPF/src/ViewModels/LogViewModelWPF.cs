/*
 * Log view model for WPF that shows the message list it is given under a fixed title.
 */
using Pritarix.Standard.Models.Diagnostics;
using Pritarix.Standard.MVVM;
using System.Collections.Generic;

namespace Pritarix.AtomDownloader.WPF.ViewModels
{
    public class LogViewModelWPF : LogViewModel
    {
        public LogViewModelWPF(IList<LogMessage> logMessages) : base()
        {
            LogMessages = logMessages;
            ViewTitle = "Log Infos";
        }
    }
}
