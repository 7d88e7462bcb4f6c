/*
 * The kind of a survey by its method (written for the build: SurveyInfo keeps one and stores it as a
 * byte). The members follow the SurveyType_* names in 010's LibResources.
 */
namespace Pritarix.Standard.Azure.Mag.Models.Survey
{
    public class SurveyType
    {
        public enum Type : byte
        {
            UNDEFINED = 0x00,
            MAG = 0x01,
            EM = 0x02,
            SEISMIC = 0x03,
            MIXED = 0x04,
            OTHER = 0xFF
        }

        public Type Id { get; set; }

        public byte ToValue()
        {
            return (byte)Id;
        }
    }
}
