/*
 * Contract for objects that say whether they match a filter string.
 */
namespace Pritarix.Standard.Models.Diagnostics
{
    public interface IFilteredObject
    {
        bool Filter(string strFilter);
    }
}
