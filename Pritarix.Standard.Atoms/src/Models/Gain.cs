/*
 * Models a gain setting limited to seven steps from 0 to 36 dB in 6 dB increments, with
 * GainsChoice as the only state that decides the others. Setting InDB or EnglishName only
 * translates the input into a GainsChoice. The GainsChoice setter then writes the stored dB value
 * and the display Name through SetProperty. PendingUpdate appends a marker to that Name. Any input
 * outside the steps falls back to UNDEFINED, -1 dB and "---------".
 */
#region

using Pritarix.Standard.MVVM;

#endregion

namespace Pritarix.Standard.Atoms.Models
{
    public class Gain : ObservableObject
    {
        #region Property Fields

        /// <summary>
        /// -1 means no step is chosen. Only the GainsChoice setter writes this field, so it stays
        /// in line with the current choice.
        /// </summary>
        private float _inDB = -1.0f;
        private bool _pendingUpdate;
        /// <summary>
        /// Starting as UNDEFINED matches the -1 above and the "---------" labels below.
        /// </summary>
        private GainsChoice _gainsChoice = GainsChoice.UNDEFINED;


        #endregion


        #region Constructors

        /// <summary>
        /// Keeps the defaults: UNDEFINED, InDB of -1 and Name "---------".
        /// </summary>
        public Gain()
        {
        }

        public Gain(GainsChoice gainsChoice)
        {
            GainsChoice = gainsChoice;
        }

        public Gain(float gainInDB)
        {
            InDB = gainInDB;
        }

        /// <summary>
        /// Only exact labels such as "12 db" select a step. Any other string gives UNDEFINED.
        /// </summary>
        public Gain(string gain)
        {
            EnglishName = gain;
        }

        #endregion

        /// <summary>
        /// The label EnglishName returns for UNDEFINED or any other choice that has no case in its
        /// switch.
        /// </summary>
        private readonly string _englishName = "---------";
        private string _name = "---------";
        private bool _enable = true;
        private readonly string _pendingSymbol = "*";

        /// <summary>
        /// Direct writes last only until GainsChoice is next set or PendingUpdate changes, because
        /// both rebuild Name.
        /// </summary>
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value, nameof(Name));
        }

        public bool Enable
        {
            get => _enable;
            set => SetProperty(ref _enable, value, nameof(Enable));
        }

        /// <summary>
        /// marks the name as waiting for an update
        /// </summary>
        public bool PendingUpdate
        {
            get => _pendingUpdate;
            set
            {
                // Name is rebuilt only when the flag really changes. For example, switching it
                // from false to true on the 18 dB step gives "18 db*".
                if (SetProperty(ref _pendingUpdate, value, nameof(PendingUpdate)))
                {
                    if (value)
                        Name = $"{EnglishName}{_pendingSymbol}";
                    else Name = EnglishName;
                }
            }
        }


        public GainsChoice GainsChoice
        {
            get => _gainsChoice;
            set
            {
                // The result of SetProperty is ignored, so Name and the dB value are recomputed
                // even when the same choice is assigned again.
                SetProperty(ref _gainsChoice, value, nameof(GainsChoice));

                if (PendingUpdate)
                    Name = $"{EnglishName}{_pendingSymbol}";
                else Name = EnglishName;

                // Each step stores its own dB number. The default case covers UNDEFINED and any
                // other enum value.
                switch (_gainsChoice)
                {
                    case GainsChoice._0db:
                        SetProperty(ref _inDB, 0f, nameof(InDB)); break;
                    case GainsChoice._6db:
                        SetProperty(ref _inDB, 6f, nameof(InDB));  break;
                    case GainsChoice._12db:
                        SetProperty(ref _inDB, 12f, nameof(InDB)); break;
                    case GainsChoice._18db:
                        SetProperty(ref _inDB, 18f, nameof(InDB)); break;
                    case GainsChoice._24db:
                        SetProperty(ref _inDB, 24f, nameof(InDB)); break;
                    case GainsChoice._30db:
                        SetProperty(ref _inDB, 30f, nameof(InDB)); break;
                    case GainsChoice._36db:
                        SetProperty(ref _inDB, 36f, nameof(InDB)); break;
                    default:
                        SetProperty(ref _inDB, -1.0f, nameof(InDB)); // indicating not set
                        break;
                }
            }
        }


        public string EnglishName
        {
            get
            {
                // The label is derived from GainsChoice on every read, with no stored copy.
                switch (GainsChoice)
                {
                    case GainsChoice._0db:
                        return "0 db";
                    case GainsChoice._6db:
                        return "6 db";
                    case GainsChoice._12db:
                        return "12 db";
                    case GainsChoice._18db:
                        return "18 db";
                    case GainsChoice._24db:
                        return "24 db";
                    case GainsChoice._30db:
                        return "30 db";
                    case GainsChoice._36db:
                        return "36 db";
                    default:
                        return _englishName;
                }
            }
            set
            {

                // Matching is exact, including case and spacing, so "12dB" or "12 DB" fall to
                // UNDEFINED.
                switch (value)
                {
                    case "0 db":
                        GainsChoice = GainsChoice._0db; break;
                    case "6 db":
                        GainsChoice = GainsChoice._6db; break;
                    case "12 db":
                        GainsChoice = GainsChoice._12db; break;
                    case "18 db":
                        GainsChoice = GainsChoice._18db; break;
                    case "24 db":
                        GainsChoice = GainsChoice._24db; break;
                    case "30 db":
                        GainsChoice = GainsChoice._30db; break;
                    case "36 db":
                        GainsChoice = GainsChoice._36db; break;
                    default:
                        GainsChoice = GainsChoice.UNDEFINED; break;
                }
            }
        }


        /// <summary>
        /// in db format in value
        /// </summary>
        public float InDB
        {
            // Returns the value the GainsChoice setter stored, which can differ from the last
            // value written here.
            get => _inDB;
            set
            {
                // Matching uses exact float equality on the step values. InDB = 7f or 5.9999f
                // selects UNDEFINED, so reading InDB afterwards returns -1.
                switch (value)
                {
                    case 0.0f:
                        GainsChoice = GainsChoice._0db;
                        break;
                    case 6.0f:
                        GainsChoice = GainsChoice._6db;
                        break;
                    case 12.0f:
                        GainsChoice = GainsChoice._12db;
                        break;
                    case 18.0f:
                        GainsChoice = GainsChoice._18db;
                        break;
                    case 24.0f:
                        GainsChoice = GainsChoice._24db;
                        break;
                    case 30.0f:
                        GainsChoice = GainsChoice._30db;
                        break;
                    case 36.0f:
                        GainsChoice = GainsChoice._36db;
                        break;
                    default:
                        GainsChoice = GainsChoice.UNDEFINED;
                        break;
                }
            }
        }
    }
}
