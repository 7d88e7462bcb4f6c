/*
 * Tracks which cultures one assembly's resource files support and applies a chosen culture to its
 * ResourceContainer. AddLanguage records a culture in both the original and the final lists, and a
 * coordinating manager may later replace the final list with a narrower one.
 * InitSupportedLanguages picks the culture to apply and reorders the final list so the chosen and
 * default cultures come first. It then sets ResourceContainer.UserSelectedCulture and returns the
 * culture's name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Pritarix.Standard.MVVM;


namespace Pritarix.Standard.Models.Cultures
{
    /// <summary>
    /// Cultures Manager: Provides an interface for managing a project's language / culture support.
    /// - Stores a global static copy of the ResourceContainer, which is propagated to all CulturesManager instances (each project defines its own manager, and one or more assemblies / projects may provide cultures shared-mvvm to the project)
    /// </summary>
    public class CulturesManager
    {
        /// <summary>
        /// InitSupportedLanguages assigns through this container, so it must be set before that
        /// call.
        /// </summary>
        private ResourceContainer _resourceContainer;

        private List<Culture> _originalCultureList;
        private List<Culture> _finalCultureList;

        /// <summary>
        /// Initializes a new instance of the <see cref="CulturesManager"/> class.
        /// </summary>
        public CulturesManager()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CulturesManager"/> class. Wraps a reference to a native ResourceContainer to allow for sharing with other projects
        /// </summary>
        /// <param name="resourceContainer">Resource container.</param>
        public CulturesManager(ResourceContainer resourceContainer)
        {
            ResourceContainer = resourceContainer;
        }

        /// <summary>
        /// Gets or sets the original culture list. Contains culture the project's resource files supports
        /// </summary>
        /// <value>The original culture list.</value>
        public List<Culture> OriginalCultureList
        {
            get
            {
                // Both lists are created empty on first read, so these getters never return null.
                // Assigning null only lasts until the next read.
                if (_originalCultureList == null)
                {
                    _originalCultureList = new List<Culture>();
                }
                return _originalCultureList;
            }

            set
            {
                _originalCultureList = value;
            }
        }

        /// <summary>
        /// Gets or sets the final culture list. Original culture list minus these cultures other project's resource files do not support
        /// </summary>
        /// <value>The final culture list.</value>
        public List<Culture> FinalCultureList
        {
            get
            {
                if (_finalCultureList == null)
                {
                    _finalCultureList = new List<Culture>();
                }
                return _finalCultureList;
            }

            set
            {
                _finalCultureList = value;
            }
        }

        /// <summary>
        /// Gets or sets the resource container. Settable for use in one shot, using pattern. It is NOT recommended to do this if messing with the current user updated Language
        /// </summary>
        /// <value>The resource container.</value>
        public ResourceContainer ResourceContainer
        {
            get
            {
                return _resourceContainer;
            }

            set
            {
                _resourceContainer = value;
            }
        }

        /// <summary>
        /// Adds the language to supported language list.
        /// </summary>
        /// <param name="cultureCode">Culture code.</param>
        public void AddLanguage(string cultureCode)
        {
            // The same Culture instance goes into both lists, so the final list starts out equal
            // to the original.
            var culture = new Culture(cultureCode);
            OriginalCultureList.Add(culture);
            FinalCultureList.Add(culture);
        }

        /// <summary>
        /// Initializes the supported languages for intergration in a project. Applies culture changes. 
        /// The culture must be already applied (for the current application state of the ResourceContainer or ILocale instance) for the localization to work.
        /// </summary>
        /// <param name="cultureName">Culture name.</param>
        public string InitSupportedLanguages(string cultureName)
        {


            // This throws before anything changes if cultureName is null or is not a culture name
            // the runtime accepts.
            var userSelectedCulture = new Culture(cultureName);

            bool hasCulture = false;
            bool hasDefault = false;

            if (userSelectedCulture != null)
            {
                // The match uses CultureName, the exact string each Culture was built from, with a
                // case-sensitive comparison, so "en-us" and "en-US" do not match.
                int index = FinalCultureList.FindIndex(x => x.CultureName == userSelectedCulture.CultureName);
                if (index >= 0)
                {
                    hasCulture = true;
                }
            }

            // This is the current culture from the static Locale. It is null when no Locale has
            // been set, which leaves hasDefault false.
            CultureInfo defaultCulture = ResourceContainer.GetDefaultCulture();
            Culture defaulftCulture = null;
            if (defaultCulture != null)
            {
                defaulftCulture = new Culture(defaultCulture);
            }
            if (defaulftCulture != null)
            {
                int index = FinalCultureList.FindIndex(x => x.CultureName == defaulftCulture.CultureName);
                if (index >= 0)
                {
                    hasDefault = true;
                }
            }

            if (FinalCultureList != null)
            {
                if (hasCulture)
                {
                    if (hasDefault)
                    {
                        // When both are found, the user's culture comes first, then the default,
                        // then the rest in label order. Ordering uses Culture.Name, the
                        // native-plus-English label, not the code. Example: user fr-FR and default
                        // en-US gives fr-FR, then en-US, then the others by label.
                        var cultures1 = FinalCultureList.Select(x => x).Where(x => x.Name == userSelectedCulture.Name || x.Name == defaulftCulture.Name).OrderByDescending(x => x.Name == userSelectedCulture.Name).ThenBy(x => x.Name);
                        var cultures2 = FinalCultureList.Select(x => x).Where(x => x.Name != userSelectedCulture.Name && x.Name != defaulftCulture.Name).OrderBy(x => x.Name);
                        FinalCultureList = cultures1.Concat(cultures2).ToList();
                    }
                    else
                    {
                        // When only the user's culture is supported, it comes first and the rest
                        // follow in label order.
                        var cultures = FinalCultureList.OrderByDescending(item => item.Name == userSelectedCulture.Name).ThenBy(item => item.Name);
                        FinalCultureList = cultures.ToList();
                    }
                }
                else if (hasDefault)
                {
                    var cultures = FinalCultureList.OrderByDescending(item => item.Name == defaulftCulture.Name).ThenBy(item => item.Name);
                    FinalCultureList = cultures.ToList();
                }
                else
                {
                    // When neither is supported, the list is in plain label order, and that order
                    // decides the fallback to the first entry below.
                    var cultures = FinalCultureList.OrderBy(item => item.Name);
                    FinalCultureList = cultures.ToList();
                }
            }


            CultureInfo resultCulture = null;

            // The choice order is: the user's culture, then the platform default, then en-US if it
            // is listed or the list is empty, and otherwise the first entry of the sorted list.
            // Example: a request for it-IT with no Locale and a list without en-US gives whichever
            // entry's label sorts first.
            if (hasCulture)
            {
                resultCulture = userSelectedCulture;
            }
            else if (hasDefault)
            {
                resultCulture = defaulftCulture;
            }
            else
            {
                var englishCulture = new Culture("en-US");
                if (englishCulture != null)
                {
                    int index = FinalCultureList.FindIndex(x => x.CultureName == englishCulture.CultureName);
                    if (index >= 0)
                    {
                        resultCulture = englishCulture;
                    }
                    else if (FinalCultureList.Count <= 0)
                    {
                        // An empty list still yields en-US, so this branch always picks a culture.
                        resultCulture = englishCulture;
                    }
                    else
                    {
                        resultCulture = FinalCultureList[0];
                    }
                }
                else if (FinalCultureList.Count > 0)
                {
                    resultCulture = FinalCultureList[0];
                }
            }

            // Setting this runs ResourceContainer's setter, which updates the static Locale and
            // the resource type's Culture property.
            this.ResourceContainer.UserSelectedCulture = resultCulture;

            if (resultCulture == null)
            {
                return null;
            }
            else
            {
                // resultCulture is typed as CultureInfo, so this returns the culture code, such as
                // "fr-FR", not the display label that Culture.Name would give.
                return resultCulture.Name;
            }

        }
    }
}
