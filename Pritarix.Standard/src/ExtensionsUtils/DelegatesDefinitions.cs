using System.Threading.Tasks;

namespace Pritarix.Standard.ExtensionsUtils
{
    /// <summary>
    /// Async callback taking an alert's title, message and cancel text.
    /// </summary>
    public delegate Task DisplayAlertMessage(string title, string message, string cancel);
}
