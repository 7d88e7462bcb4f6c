/*
 * Selects the span an operation covers: full, displayed, or markers.
 */
namespace Pritarix.Standard.Atoms.ViewModels {
    public enum OperationRange {
        FullRange,
        DisplayedRange,
        MarkersRange,
    }
}
