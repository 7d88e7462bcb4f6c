/*
 * Each call to LoadStationsFromDataSource returns a new, empty ObservableRangeCollection of
 * StationInfo, and the class keeps no state.
 */
using System.Collections.Generic;

using Pritarix.Standard.MVVM;

namespace Pritarix.Standard.Azure.Mag.Models.Survey
{
    public class Stations
    {
        public static IEnumerable<StationInfo> LoadStationsFromDataSource()
        {
            return (new ObservableRangeCollection<StationInfo>());
        }
        public Stations()
        {
        }
    }
}
