/*
 * Model base whose Version override carries the Mobile Services client's [Version] attribute,
 * while keeping the same setter rule of rebuilding VersionString from the byte array on every
 * assignment.
 */
using Pritarix.Standard.Azure.Models;
using Pritarix.Standard.MVVM;

using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace Pritarix.Standard.Azure.Models
{
    public abstract class AzureObservableObject : AzureNonSyncObservableObject
    {             
        [Version] // represents checksum of item
        public override byte[] Version
        {
            get { return _version; }
            set
            {
                SetProperty(ref _version, value);
                if (_version != null)
                    VersionString = String.Join(", ", _version);
                else VersionString = "";
            }
        }

    }
}
