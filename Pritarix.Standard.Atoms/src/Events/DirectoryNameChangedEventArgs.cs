/*
 * Carries a directory's name before and after a rename as two settable strings. The constructor
 * assigns both through the properties, and nothing checks for null or equal names.
 */
namespace Pritarix.Standard.Atoms.Events {
    public class DirectoryNameChangedEventArgs {
        #region vars

        private string _oldName;
        private string _newName;

        #endregion vars

        #region constructors

        public DirectoryNameChangedEventArgs(string oldName, string newName) {
            OldName = oldName;
            NewName = newName;
        }

        #endregion constructors

        #region properties

        public string OldName {
            get => _oldName; set => _oldName = value;
        }

        public string NewName {
            get => _newName; set => _newName = value;
        }

        #endregion properties
    }
}
