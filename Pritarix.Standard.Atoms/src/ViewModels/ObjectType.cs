/*
 * Chooses whether an operation targets files or directories.
 */
namespace Pritarix.Standard.Atoms.ViewModels {
    public enum ObjectType {
        File,
        Directory,
    }
}
