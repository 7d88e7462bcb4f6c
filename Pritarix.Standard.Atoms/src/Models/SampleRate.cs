/*
 * Holds one sample-rate choice and keeps three views of it in step: the SampleRatesChoice enum, a
 * display label and the period in milliseconds. Every constructor that takes an argument routes
 * through a setter that ends in the SampleRatesChoice setter, which rebuilds Name and
 * InMilliSeconds from the enum. This makes the enum the single source of truth. Unknown labels or
 * periods fall back to UNDEFINED, the dash placeholder label and 0 ms, and PendingUpdate marks the
 * label with a trailing asterisk.
 */
using Pritarix.Standard.MVVM;

namespace Pritarix.Standard.Atoms.Models
{
    public class SampleRate : ObservableObject
    {
        public SampleRate()
        {
        }

        public SampleRate(SampleRatesChoice sampleRatesChoice)
        {
            SampleRatesChoice = sampleRatesChoice;
        }

        public SampleRate(float sampleRateInMilliSeconds)
        {
            InMilliSeconds = sampleRateInMilliSeconds;
        }

        public SampleRate(string sampleRate)
        {
            EnglishName = sampleRate;
        }

        // properties
        // ----------------------------------------------------------------
        private float _inMilliSeconds;
        /// <summary>
        /// EnglishName returns this fallback label for UNDEFINED or any unmapped choice; it matches
        /// Name's initial text.
        /// </summary>
        private readonly string _englishName = "---------";
        private bool _pendingUpdate;
        private string _name = "---------";
        private SampleRatesChoice _sampleRatesChoice = SampleRatesChoice.UNDEFINED;
        private bool _enable = true;
        private readonly string _pendingSymbol = "*";

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public bool Enable
        {
            get => _enable;
            set => SetProperty(ref _enable, value);
        }

        public bool PendingUpdate
        {
            get => _pendingUpdate;
            set
            {
                // Name is rebuilt only when SetProperty reports that the flag actually changed.
                if (SetProperty(ref _pendingUpdate, value))
                {
                    if (value)
                        Name = EnglishName + _pendingSymbol;
                    else
                        Name = EnglishName;
                }
            }
        }

        public SampleRatesChoice SampleRatesChoice
        {
            get => _sampleRatesChoice;
            set
            {
                // Assigned directly rather than through SetProperty. Name is rebuilt first, then
                // the period. For example, _2ms with PendingUpdate true gives Name "2 ms*" and
                // InMilliSeconds 2.
                _sampleRatesChoice = value;
                if (PendingUpdate)
                    Name = EnglishName + _pendingSymbol;
                else
                    Name = EnglishName;

                switch (_sampleRatesChoice)
                {
                    case SampleRatesChoice._250us:
                        SetProperty(ref _inMilliSeconds, 0.25f);
                        break;
                    case SampleRatesChoice._500us:
                        SetProperty(ref _inMilliSeconds, 0.5f);
                        break;
                    case SampleRatesChoice._1ms:
                        SetProperty(ref _inMilliSeconds, 1f);
                        break;
                    case SampleRatesChoice._2ms:
                        SetProperty(ref _inMilliSeconds, 2f);
                        break;
                    case SampleRatesChoice._4ms:
                        SetProperty(ref _inMilliSeconds, 4f);
                        break;
                    case SampleRatesChoice._10ms:
                        SetProperty(ref _inMilliSeconds, 10f);
                        break;
                    // Any other choice, including UNDEFINED, sets the period to 0 ms.
                    default:
                        SetProperty(ref _inMilliSeconds, 0);
                        break;
                }
            }
        }

        public string EnglishName
        {
            get
            {
                switch (SampleRatesChoice)
                {
                    case SampleRatesChoice._250us:
                        return ("250 us");
                    case SampleRatesChoice._500us:
                        return ("500 us");
                    case SampleRatesChoice._1ms:
                        return ("1 ms");
                    case SampleRatesChoice._2ms:
                        return ("2 ms");
                    case SampleRatesChoice._4ms:
                        return ("4 ms");
                    case SampleRatesChoice._10ms:
                        return ("10 ms");
                    default:
                        return (_englishName);
                }
            }
            set
            {
                // Only an exact match is accepted. A label carrying the pending asterisk, such as
                // "2 ms*", or different spacing maps to UNDEFINED.
                switch (value)
                {
                    case "250 us":
                        SampleRatesChoice = SampleRatesChoice._250us;
                        break;
                    case "500 us":
                        SampleRatesChoice = SampleRatesChoice._500us;
                        break;
                    case "1 ms":
                        SampleRatesChoice = SampleRatesChoice._1ms;
                        break;
                    case "2 ms":
                        SampleRatesChoice = SampleRatesChoice._2ms;
                        break;
                    case "4 ms":
                        SampleRatesChoice = SampleRatesChoice._4ms;
                        break;
                    case "10 ms":
                        SampleRatesChoice = SampleRatesChoice._10ms;
                        break;
                    default:
                        SampleRatesChoice = SampleRatesChoice.UNDEFINED;
                        break;
                }
            }
        }

        public float InMilliSeconds
        {
            get => _inMilliSeconds;
            set
            {
                // The float case labels compare exactly. 0.25 and 0.5 are exactly representable,
                // so they match, but 3f or a computed value off by rounding falls to UNDEFINED,
                // and the getter then returns 0.
                switch (value)
                {
                    case 0.25f:
                        SampleRatesChoice = SampleRatesChoice._250us;
                        break;
                    case 0.50f:
                        SampleRatesChoice = SampleRatesChoice._500us;
                        break;
                    case 1.00f:
                        SampleRatesChoice = SampleRatesChoice._1ms;
                        break;
                    case 2.00f:
                        SampleRatesChoice = SampleRatesChoice._2ms;
                        break;
                    case 4.00f:
                        SampleRatesChoice = SampleRatesChoice._4ms;
                        break;
                    case 10.00f:
                        SampleRatesChoice = SampleRatesChoice._10ms;
                        break;
                    default:
                        SampleRatesChoice = SampleRatesChoice.UNDEFINED;
                        break;
                }
            }
        }
    }
}
