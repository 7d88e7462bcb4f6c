/*
 * Base for observable data models whose identity and bookkeeping fields map to fixed JSON keys,
 * with changes raised through the inherited SetProperty setters. A new instance starts with a
 * fresh GUID string as Id, which JSON deserialization can then overwrite. Version is kept out of
 * JSON here, and each assignment to it rebuilds VersionString, a comma-separated text form of the
 * bytes.
 */
using Pritarix.Standard.Azure.Models;
using Pritarix.Standard.MVVM;

using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace Pritarix.Standard.Azure.Models
{
    public abstract class AzureNonSyncObservableObject : ObservableObject
    {
        public AzureNonSyncObservableObject()
        {
            // Id is set through its setter rather than the field, so the base class sees the
            // change; Guid.ToString() gives the 36-character hyphenated form.
            Id = Guid.NewGuid().ToString();
        }

        private string _id;

        [JsonProperty(PropertyName = "Id")]
        public string Id { get { return _id; } set { SetProperty(ref _id, value); } }

        private DateTimeOffset _createdAt;

        [JsonProperty(PropertyName = "CreatedAt")]
        public DateTimeOffset CreatedAt { get { return _createdAt; } set { _createdAt = SetProperty(_createdAt, value); } }



        private DateTimeOffset? _updatedAt;

        [JsonProperty(PropertyName = "UpdatedAt")]
        public DateTimeOffset? UpdatedAt { get { return _updatedAt; } set { _updatedAt = SetProperty(_updatedAt, value); } }

        /// <summary>
        /// Protected so the override in AzureObservableObject can share this backing field.
        /// </summary>
        protected byte[] _version; // represents checksum of item
        [JsonIgnore]
        public virtual byte[] Version
        {
            get { return _version; }
            set
            {
                // The field is set first so the string below is built from the new value; e.g.
                // bytes {0, 16, 255} give "0, 16, 255", and null gives an empty string.
                SetProperty(ref _version, value);
                if (_version != null)
                    VersionString = String.Join(", ", _version);
                else VersionString = "";
            }
        }

        private string _versionString;
        [JsonIgnore]
        public string VersionString { get { return _versionString; } set { SetProperty(ref _versionString, value); } }

        private string _userId;
        [JsonIgnore]
        [JsonProperty(PropertyName = "UserId")]
        public string UserId { get { return _userId; } set { SetProperty(ref _userId, value); } }

        /// <summary>
        /// Nullable, so a payload without a Deleted key leaves it null rather than false.
        /// </summary>
        private bool? _deleted;
        [JsonProperty(PropertyName = "Deleted")]
        public bool? Deleted { get { return _deleted; } set { SetProperty(ref _deleted, value); } }



    }
}
