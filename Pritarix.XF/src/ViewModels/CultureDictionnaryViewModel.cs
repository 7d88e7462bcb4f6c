/*
 * Builds a map from six fixed culture codes to display text, made of the local display name
 * followed by the English name in parentheses, and tracks one selected entry. Changing SelectedKey
 * also notifies SelectedValue, because the value is looked up through the key.
 */
using Pritarix.Standard.MVVM;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Pritarix.XF.ViewModels
{
    public class CultureDictionnaryViewModel : BaseViewModel
    {
        KeyValuePair<string, string>? selectedKey;
        public CultureDictionnaryViewModel() 
        {
            Add("en-US");
            Add("fr-FR");
            Add("de-DE");
            Add("zh-Hans");
            Add("ko-KR");
            Add("ja-JP");
            // Wrapping the pair in the nullable property makes SelectedKey non-null even if the
            // dictionary were empty.
            SelectedKey = Data.FirstOrDefault();
        }

        readonly Dictionary<string, string> data = new Dictionary<string, string>();

        public void Add(string cultureCode)
        {
            var ci = new CultureInfo(cultureCode);
            // CultureInfo throws for an unknown code, and Dictionary.Add throws ArgumentException
            // for a code already present.
            data.Add(cultureCode, ci.DisplayName+" ("+ci.EnglishName+")");
        }

        public IDictionary<string, string> Data
        {
            get { return data; }
        }

        public KeyValuePair<string, string>? SelectedKey
        {
            get => selectedKey;
            set
            {
                selectedKey = value;
                OnPropertyChanged(nameof(SelectedKey));
                OnPropertyChanged(nameof(SelectedValue));
            }
        }

        public string SelectedValue
        {
            get
            {
                if (!SelectedKey.HasValue)
                {
                    return string.Empty;
                }

                return data[SelectedKey.Value.Key];
            }
            set
            {
                // Writing replaces the display text stored for the selected code, so a key must be
                // selected first.
                data[SelectedKey.Value.Key] = value;
                OnPropertyChanged(nameof(SelectedValue));
            }
        }
    }
}
