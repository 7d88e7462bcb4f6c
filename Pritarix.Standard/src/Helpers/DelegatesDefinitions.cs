/*
 * Declares an async alert callback taking title, message and cancel text, plus a parameterless
 * bool callback.
 */
using System.Threading.Tasks;

namespace Pritarix.Standard.Helpers
{
    public delegate Task DisplayAlertMessage(string title, string message, string cancel);

    public delegate bool IsOnUIThread();
}
