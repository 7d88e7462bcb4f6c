/*
 * Pairs a survey description with its acquisition settings. Both are optional in the constructor,
 * default to null, can be replaced later, and no link between them is checked.
 */
using Pritarix.Standard.Azure.Mag.Models.Acquisition;

namespace Pritarix.Standard.Azure.Mag.Models.Survey
{
    public class MagSurveyInfo
    {
        #region constructor
        public MagSurveyInfo(SurveyInfo surveyInfo = null, MagSurveyAcquisitionParameters magSurveyAcquisitionParameters = null)
        {
            SurveyInfo = surveyInfo;
            MagSurveyAcquisitionParameters = magSurveyAcquisitionParameters;
        }
        #endregion
        public SurveyInfo SurveyInfo { get; set; }
        public MagSurveyAcquisitionParameters MagSurveyAcquisitionParameters { get; set; }

    }
}
