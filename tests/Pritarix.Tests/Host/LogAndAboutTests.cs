using Pritarix.Standard.Models.Diagnostics;
using Pritarix.Standard.MVVM;
using Xunit;

namespace Pritarix.Tests.HostJobs
{
    [Collection("App host")]
    public class LogAndAboutTests
    {
        [Fact]
        public void BehindTheDebugGateTheLogPageListsTheMessagesAndAboutOpensItsFourDocuments()
        {
            // Started behind the gate: the debug flag and its log list, as App.Init makes them when
            // the saved special settings have debugging on.
            using (var rig = new HostRig(devices: 0, afterNewApp: () => { DebuggableObservableObject.DebugEnable = true; LogManager.CreateAndConfigureLogList(); }))
            {
                try
                {
                    rig.See("Data Survey Setup");
                    rig.Do("tap Log Info");
                    rig.See("(LogMessagesPage)");
                    rig.See("Application Started");
                    rig.Do("back");

                    rig.See("(MainSetupPage)");
                    rig.Do("tap About");
                    rig.See("(AboutPage)");
                    foreach (var (button, text) in new[] { ("Disclosures", "uses the device storage"), ("Privacy Policy", "collects no personal data"), ("End User License Agreement", "is licensed, not sold"), ("Third Party Library Licenses", "under the MIT License") })
                    {
                        rig.Do("tap " + button);
                        rig.See("=== " + button);
                        rig.See(text);
                        rig.Do("back");
                        rig.See("(AboutPage)");
                    }
                }
                finally
                {
                    DebuggableObservableObject.DebugEnable = false;
                }
            }
        }
    }
}
