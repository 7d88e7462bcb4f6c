/*
 * Acquisition settings for one survey as stored in the cloud database: the mode, a cycle time in
 * microseconds and the id of the survey they belong to. JSON skips the mode object, which travels
 * as its English name, so reading the document parses the name back into a Mode.
 */
using Pritarix.Standard.Azure.Models;
using Pritarix.Standard.MVVM;
using Newtonsoft.Json;

namespace Pritarix.Standard.Azure.Mag.Models.Acquisition
{
    public class MagSurveyAcquisitionParameters : AzureObservableObject
    {

        public MagSurveyAcquisitionParameters()
        {
            // Reading AcquisitionMode here creates the object, so a new instance starts as
            // UNDEFINED with a cycle time of zero.
            AcquisitionMode.Id = Mode.UNDEFINED;
            CycleTimeInMicroSeconds = 0;
        }
        #region private

        [JsonIgnore]
        private AcquisitionMode _acquisitionMode;


        #endregion

        #region properties

        /// <summary>
        /// An unknown stored name, such as "Pulsed", reads back as Mode.UNDEFINED and is written
        /// out again as "Undefined".
        /// </summary>
        [JsonProperty(PropertyName = "AcquisitionMode")]
        public string AcquisitionModeString
        {
            get
            {
                return AcquisitionMode.EnglishName;
            }
            set
            {
                AcquisitionMode.EnglishName = value;
            }

        }
        [JsonIgnore]
        public AcquisitionMode AcquisitionMode
        {
            get
            {
                if (_acquisitionMode == null)
                {
                    _acquisitionMode = new AcquisitionMode();
                }
                return _acquisitionMode;
            }
            set
            {
                _acquisitionMode = value;
            }
        }

        [JsonProperty(PropertyName = "CycleTimeInMicroSeconds")]
        public int CycleTimeInMicroSeconds { get; set; }

        [JsonProperty(PropertyName = "SurveyInfoId")]
        public string SurveyInfoId { get; set; }


        #endregion
    }
}
