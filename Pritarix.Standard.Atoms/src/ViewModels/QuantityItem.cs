/*
 * Holds a display name, a decimal size and an exploded flag for one item.
 */
namespace Pritarix.Standard.Atoms.ViewModels
{
	public class QuantityItem
	{
		public string DisplayName { get; set; }
		public decimal Size { get; set; }
		public bool IsExploded { get; set; }
	}
}
