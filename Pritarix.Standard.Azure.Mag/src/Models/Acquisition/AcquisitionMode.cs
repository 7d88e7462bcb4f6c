/*
 * Names how readings are acquired, continuous or discrete, as a Mode code with an English name.
 * EnglishName is computed from Id when read and sets Id when written, so the two never disagree.
 * Name is a separate field that is not kept in step with either.
 */
namespace Pritarix.Standard.Azure.Mag.Models.Acquisition
{
    public enum Mode
    {
        /// <summary>
        /// The only value outside the two real modes. A getter with this Id returns "Undefined",
        /// and an unknown name given to the setter produces this Id.
        /// </summary>
        UNDEFINED = -1,
        CONTINUOUS = 0x00,//Continuous
        DISCRETE = 0x01//Discrete
    }
    public class AcquisitionMode
    {

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public Mode Id { get; set; }

        /// <summary>
        /// Gets or sets the name of the english.
        /// </summary>
        /// <value>The name of the english.</value>
        public string EnglishName
        {
            get
            {
                switch (Id)
                {
                    case Mode.CONTINUOUS:
                        return "Continuous";
                    case Mode.DISCRETE:
                        return "Discrete";
                    default:
                        return "Undefined";
                }
            }
            set
            {
                switch (value)
                {
                    case "Continuous":
                        Id = Mode.CONTINUOUS;
                        return;
                    case "Discrete":
                        Id = Mode.DISCRETE;
                        return;
                    // Any other text, including null or a different case such as "continuous",
                    // sets UNDEFINED, which reads back as "Undefined".
                    default:
                        Id = Mode.UNDEFINED;
                        break;
                }
            }
        }
    }
}
