namespace Pritarix.Standard.Atoms.Models {
    public enum SampleRatesChoice {
        /// <summary>
        /// This value identify that the setting is not defined
        /// </summary>
        UNDEFINED = -1,
        /// <summary>
        /// 250 micro s
        /// </summary>
        _250us = 0,
        _500us = 1,
        _1ms = 2,
        _2ms = 3,
        _4ms = 4,
        _10ms = 5
    }
}
