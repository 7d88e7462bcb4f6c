namespace Pritarix.Standard.Atoms.Services {
    public enum ErrorType {
        /// <summary>
        /// No error shown (default / no background real-time communication is needed to probe an atom)
        /// </summary>
        None,
        /// <summary>
        /// Atom related error
        /// </summary>
        AtomError,
        /// <summary>
        /// PC related error
        /// </summary>
        PCError,
    }
}
