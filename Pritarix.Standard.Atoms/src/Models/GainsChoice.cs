namespace Pritarix.Standard.Atoms.Models {
    public enum GainsChoice {
        /// <summary>
        /// This value identify that the setting is not defined
        /// </summary>
        UNDEFINED = -1,
        _0db = 0,
        _6db = 1,
        _12db = 2,
        _18db = 3,
        _24db = 4,
        _30db = 5,
        _36db = 6,
    }
}
