/*
 * Coordinates several CulturesManager instances, one per resource assembly, so that they agree on
 * one language list and one selected culture. ChangeCulture first narrows FinalCultureList to the
 * cultures that every manager's OriginalCultureList contains. It then passes that list to each
 * manager's InitSupportedLanguages in turn. The first manager's result becomes
 * SelectedCulturesName and the name passed to the other managers, and its reordered list becomes
 * the shared FinalCultureList.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace Pritarix.Standard.Models.Cultures
{
    public class CulturesAssembliesManager
    {
        /// <summary>
        /// Created on first read, so AddCulturesManager always has a list to add to.
        /// </summary>
        private List<CulturesManager> _librariesCulturesList;
        private List<Culture> _finalCultureList;
        private string _selectedCulturesName;

        public List<Culture> FinalCultureList
        {
            get
            {
                return _finalCultureList;
            }
            set
            {
                _finalCultureList = value;
            }
        }

        public List<CulturesManager> LibrariesCulturesList
        {
            get
            {
                if (_librariesCulturesList == null)
                {
                    _librariesCulturesList = new List<CulturesManager>();
                }
                return _librariesCulturesList;
            }
            set
            {
                _librariesCulturesList = value;
            }
        }

        public string SelectedCulturesName
        {
            get
            {
                return _selectedCulturesName;
            }
            set
            {
                _selectedCulturesName = value;
            }
        }

        public void AddCulturesManager(CulturesManager culturesManager)
        {
            LibrariesCulturesList.Add(culturesManager);
        }


        /// <summary>
        /// Change Culture. Each CulturesManager maintains a new list of currently shared langauges which are supported.
        /// On Android, a global context is shared, and all local to that context resource files are impacted.
        /// On iOS, a global context is NOT shared. There are individual local contexts per CulturesManager that apply to the resource files.. The new list current supported languages only applies to the molde layer assembly
        /// </summary>
        /// <param name="cultureName">Culture name.</param>
        /// <param name="operation">The operation to perform. INTERSECT or UNION.</param>
        public void ChangeCulture(string cultureName, CulturesOperation operation = CulturesOperation.INTERSECT)
        {
            // For INTERSECT, the list starts from the first manager's originals when it is null or
            // empty, then keeps only the cultures, matched by CultureName, that each manager also
            // lists. Example: en-US, fr-FR and de-DE checked against a manager with en-US and
            // de-DE leaves en-US and de-DE. Any other operation leaves FinalCultureList as it was.
            if (operation == CulturesOperation.INTERSECT)/* Intersection - Resource Files Culture list plus the Shared Cultures list, may not match exactly*/
            {

                foreach (var culturesManagerForResourceFilesTask in LibrariesCulturesList)
                {
                    if (culturesManagerForResourceFilesTask != null)
                    {
                        if (FinalCultureList == null || FinalCultureList.Count <= 0)
                        {
                            // This assigns the manager's OriginalCultureList itself. The filter on
                            // the next lines then replaces it with a new list, so the originals
                            // are not altered.
                            FinalCultureList = culturesManagerForResourceFilesTask.OriginalCultureList;
                        }
                        IEnumerable<string> culturesNames = culturesManagerForResourceFilesTask.OriginalCultureList.Select(item => item.CultureName);
                        FinalCultureList = FinalCultureList.Where(item => culturesNames.Contains(item.CultureName)).ToList();
                    }
                }
            }

            //Resource Files Cultures and Shared Cultures must match up for a successful translation with resources files
            string resultCultureName = cultureName;
            string temporaryCulture = cultureName;
            bool first = true;

            foreach (var culturesManagerForResourceFilesTask in LibrariesCulturesList)
            {
                if (culturesManagerForResourceFilesTask != null)
                {
                    // Every manager receives the same list instance before its call.
                    // InitSupportedLanguages then replaces its own FinalCultureList with a
                    // reordered copy.
                    culturesManagerForResourceFilesTask.FinalCultureList = FinalCultureList;
                    // The first manager gets the requested name. Every later manager gets the name
                    // the first one settled on, not the raw request.
                    temporaryCulture = culturesManagerForResourceFilesTask.InitSupportedLanguages(resultCultureName);
                    if (first)
                    {
                        resultCultureName = temporaryCulture;
                        FinalCultureList = culturesManagerForResourceFilesTask.FinalCultureList;
                        first = false;
                    }
                }
            }

            SelectedCulturesName = resultCultureName;
        }


        public enum CulturesOperation
        {
            INTERSECT,
            UNION
        }
    }
}
