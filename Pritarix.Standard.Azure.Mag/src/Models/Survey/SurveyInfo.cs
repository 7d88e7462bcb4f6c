/*
 * Describes one survey as stored in the cloud database: its name, local database file, group id
 * and three levels of survey type. JSON skips the three type objects, which are created on first
 * read. In the document they are replaced by numbers: a byte each for the type and subtype, and a
 * short for the specific type. Setting one of these numbers writes the Id of the matching object,
 * so the object and its number stay in step. The name and file name getters replace null with a
 * default.
 */
using System;
using Pritarix.Standard.Azure.Models;
using Pritarix.Standard.Models;
using Newtonsoft.Json;

namespace Pritarix.Standard.Azure.Mag.Models.Survey
{
    public class SurveyInfo : AzureObservableObject
    {

        #region private
        /// <summary>
        /// The _survey name.
        /// </summary>
        [JsonIgnore]
        private string _surveyName;


        /// <summary>
        /// The _local database survey file name.
        /// </summary>
        [JsonIgnore]
        private string _localDatabaseSurveyFileName;

        [JsonIgnore]
        private SurveyType _surveyType;

        [JsonIgnore]
        private SurveySubType _surveySubType;

        [JsonIgnore]
        private SurveySpecificType _surveySpecificType;

        #endregion

        #region properties
        /// <summary>
        /// Gets or sets the survey name.
        /// </summary>
        /// <value>The name of the survey.</value>
        [JsonProperty(PropertyName = "SurveyName")]
        public string SurveyName
        {
            get
            {
                // A null name, whether never set or set to null, reads as "No Name" and is kept,
                // so JSON also writes "No Name".
                if (_surveyName == null)
                {
                    _surveyName = "No Name";

                }
                return _surveyName;
            }
            set
            {
                _surveyName = value;
            }
        }
        /// <summary>
        /// Gets or sets the name of the local database survey file.
        /// </summary>
        /// <value>The name of the local database survey file.</value>
        [JsonProperty(PropertyName = "LocalDatabaseSurveyFileName")]
        public string LocalDatabaseSurveyFileName
        {
            get
            {
                if (_localDatabaseSurveyFileName == null)
                {
                    // Null reads as an empty string, and that empty string is what gets
                    // serialized.
                    _localDatabaseSurveyFileName = string.Empty;

                }
                return _localDatabaseSurveyFileName;
            }
            set
            {
                _localDatabaseSurveyFileName = value;
            }
        }

        /// <summary>
        /// Gets or sets the name of the local database survey.
        /// </summary>
        /// <example>"C:/documents/MyDocuments/Stable_MagApp_Projects/MagApp3/Database/SurveyDBs/SurveyDB_13403.db3"</example>
        /// <value>The name of the local database survey.</value>
        [JsonProperty(PropertyName = "LocalDatabaseSurveyFullPathFileName")]
        public string LocalDatabaseSurveyFullPathFileName
        {
            get; set;
        }

        [JsonProperty(PropertyName = "GroupId")]
        public string GroupId { get; set; }


        /// <summary>
        /// JSON skips this property, and its value travels as SurveyTypeByte. The getter creates a
        /// default instance when none is set, so it never returns null.
        /// </summary>
        [JsonIgnore]
        public SurveyType SurveyType
        {
            get
            {
                if (_surveyType == null)
                {
                    _surveyType = new SurveyType();
                }
                return _surveyType;
            }
            set
            {
                _surveyType = value;
            }
        }

        [JsonIgnore]
        public SurveySubType SurveySubType
        {
            get
            {
                if (_surveySubType == null)
                {
                    _surveySubType = new SurveySubType();
                }
                return _surveySubType;
            }
            set
            {
                _surveySubType = value;
            }
        }

        [JsonIgnore]
        public SurveySpecificType SurveySpecificType
        {
            get
            {
                if (_surveySpecificType == null)
                {
                    _surveySpecificType = new SurveySpecificType();
                }
                return _surveySpecificType;
            }
            set
            {
                _surveySpecificType = value;
            }
        }

        /// <summary>
        /// Written from ToValue and read back by casting the byte to SurveyType.Type. The setter
        /// goes through the getter, so the object exists before its Id is assigned, even on a
        /// freshly deserialized instance.
        /// </summary>
        [JsonProperty(PropertyName = "SurveyType")]
        public byte SurveyTypeByte
        {
            get
            {
                return SurveyType.ToValue();
            }
            set
            {
                SurveyType.Id = (SurveyType.Type)value;
            }
        }
        /// <summary>
        /// Works the same way as SurveyTypeByte, for the subtype.
        /// </summary>
        [JsonProperty(PropertyName = "SurveySubType")]
        public byte SurveySubTypeByte
        {
            get
            {
                return SurveySubType.ToValue();
            }
            set
            {
                SurveySubType.Id = (SurveySubType.Type)value;
            }
        }

        /// <summary>
        /// Kept as a short because the specific codes reach 0x7FFF. SurveySpecificType.ToValue
        /// would turn REFRACTION (0x1001) into the byte 1.
        /// </summary>
        [JsonProperty(PropertyName = "SurveySpecificType")]
        public short SurveySpecificTypeShort
        {
            get
            {
                return (short)SurveySpecificType.Id;
            }
            set
            {
                // The Id setter sends the value through the name table, so a short with no named
                // member, such as 5, reads back as 0 (UNDEFINED).
                SurveySpecificType.Id = (SurveySpecificType.Type)value;
            }
        }

        #endregion
    }
}
