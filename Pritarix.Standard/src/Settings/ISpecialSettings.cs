/*
 * Extends the base settings with four feature switches and a method that applies simple-mode
 * defaults.
 */
namespace Pritarix.Standard.Settings
{
    public interface ISpecialSettings : IBaseSettings
    {
        bool DebugEnable { get; set; }
        bool DemoEnable { get; set; }
        bool UserDiagnosticsEnable { get; set; }
        bool FakeDelete { get; set; }

        void SetDefaultSimpleMode();
    }
}
