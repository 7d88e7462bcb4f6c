/*
 * Holds the specific kind of a survey as an enum code together with its English display name, and
 * keeps the two in step. Two switch tables map codes to names and names back to codes. Setting
 * either Id or EnglishName runs through both tables and also refreshes Name. An unknown code and
 * an unknown name both end as UNDEFINED.
 */
using System;

namespace Pritarix.Standard.Azure.Mag.Models.Survey
{
    public class SurveySpecificType
    {
        /// <summary>
        /// Matches UNDEFINED, the default value of _id, so a new instance reads as "Undefined".
        /// Name stays null until Id or EnglishName is set.
        /// </summary>
        private string _englishName = "Undefined";
        public enum Type : short
        {
            UNDEFINED = 0x0000,//type is not defined
            SIMPLE_SURVEY = 0x0001,//Default type for all surveys for ease with Legacy. See DataType enum.
            MAPPED_SURVEY = 0x0002,//Default type for mapped survey
            BASE_STATION = 0x0003,
            REFRACTION = 0x1001,//Indicate refraction. When defined with DataType SIMPLE_SURVEY Not Mapped, the line data is a subsurface layering
            OTHER = 0x7FFF//Used when another format is expected, such as galssical, polarity, ...
        }
        public string ConvertTypeToEnglishName(Type id)
        {
            switch (id)
            {
                case Type.UNDEFINED:
                    return "Undefined";
                case Type.SIMPLE_SURVEY:
                    return "Simple Survey";
                case Type.MAPPED_SURVEY:
                    return "Mapped Survey";
                case Type.BASE_STATION:
                    return "Base Station";
                case Type.REFRACTION:
                    return "Refraction";
                case Type.OTHER:
                    return "Other";
                default:
                    return "Undefined";
            }
        }

        public Type ConvertEnglishNameToType(string EnglishName)
        {
            switch (EnglishName)
            {
                case "Undefined":
                    return Type.UNDEFINED;
                case "Simple Survey":
                    return Type.SIMPLE_SURVEY;
                case "Mapped Survey":
                    return Type.MAPPED_SURVEY;
                case "Base Station":
                    return Type.BASE_STATION;
                case "Refraction":
                    return Type.REFRACTION;
                case "Other":
                    return Type.OTHER;
                default:
                    return Type.UNDEFINED;
            }
        }
        public string Name { get; private set; }
        private Type _id;
        public Type Id
        {
            get
            {
                return _id;
            }
            set
            {

                _id = value;
                // Assigning EnglishName runs its setter, which sets _id again from the name. A
                // named code is left unchanged, but a code with no member, such as 5, maps to
                // "Undefined", so _id ends as UNDEFINED (0).
                EnglishName = ConvertTypeToEnglishName(_id);
                Name = EnglishName;
            }
        }
        /// <summary>
        /// Gets or sets the name of the english.
        /// </summary>
        /// <value>The name of the english.</value>
        public string EnglishName
        {
            get
            {
                return _englishName;
            }
            set
            {
                // Matching is exact and case-sensitive, so "refraction" or null both give
                // UNDEFINED, and the stored name becomes "Undefined".
                _id = ConvertEnglishNameToType(value);
                _englishName = ConvertTypeToEnglishName(_id);
                Name = EnglishName;
            }
        }

        public override string ToString()
        {
            return EnglishName;
        }

        /// <summary>
        /// Keeps only the low byte of the code: MAPPED_SURVEY gives 2, REFRACTION (0x1001) gives 1
        /// and OTHER (0x7FFF) gives 255.
        /// </summary>
        public byte ToValue()
        {
            return (byte)(short)Id;
        }
    }
}
