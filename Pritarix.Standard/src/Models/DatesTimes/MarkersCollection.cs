/*
 * Holds a named, replaceable observable list of Marker objects and turns it into an Itenso
 * TimePeriodCollection of their ranges. The add, remove and clear calls do nothing when Markers
 * has been set to null, and both emptiness checks return false in that case.
 */
using System.Collections.ObjectModel;

using Pritarix.Standard.MVVM;
using Itenso.TimePeriod;

namespace Pritarix.Standard.Models.DatesTimes
{
    public class MarkersCollection : ObservableObject
    {
        public MarkersCollection()
        {
            Markers = new ObservableCollection<Marker>();
        }

        private string _name;
        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                SetProperty(ref _name, value, "Name");
            }
        }

        private ObservableCollection<Marker> _markers;
        public ObservableCollection<Marker> Markers
        {
            get
            {
                return _markers;
            }

            set
            {
                SetProperty(ref _markers, value, "Markers");
            }
        }

        public bool IsAnyMarkers
        {
            get
            {
                if (Markers != null && Markers.Count > 0)
                {
                    return true;
                }
                return false;
            }
        }

        public void AddMarker(Marker marker)
        {
            // The null-conditional call makes this do nothing, rather than throw, when Markers has
            // been set to null.
            Markers?.Add(marker);
        }

        public void RemoveMarker(Marker marker)
        {
            Markers?.Remove(marker);
        }

        public void RemoveAllMarkers()
        {
            Markers?.Clear();
        }

        public TimePeriodCollection GetTimePeriodCollection()
        {
            var list = new TimePeriodCollection();

            // A null or empty marker list yields an empty collection, never null.
            if (IsAnyMarker() == true)
            {
                foreach (var item in Markers)
                {
                    // Null entries are skipped, so only the ranges of real markers are added.
                    if (item != null && list != null)
                        list.Add(item.TimeRange);
                }
            }

            return list;
        }

        public bool IsAnyMarker()
        {
            if (Markers != null && Markers.Count > 0)
            {
                return true;
            }
            return false;
        }
    }
}
