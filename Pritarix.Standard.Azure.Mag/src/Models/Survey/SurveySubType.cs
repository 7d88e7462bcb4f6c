/*
 * Where a survey is run (written for the build: SurveyInfo keeps one and stores it as a byte). The
 * members follow the SurveySubType_* names in 010's LibResources.
 */
namespace Pritarix.Standard.Azure.Mag.Models.Survey
{
    public class SurveySubType
    {
        public enum Type : byte
        {
            UNDEFINED = 0x00,
            LAND = 0x01,
            MARINE = 0x02,
            AIR = 0x03,
            DOWN_HOLE = 0x04,
            MIXED = 0x05,
            OTHER = 0xFF
        }

        public Type Id { get; set; }

        public byte ToValue()
        {
            return (byte)Id;
        }
    }
}
