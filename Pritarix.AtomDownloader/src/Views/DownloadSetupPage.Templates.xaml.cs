/*
 * The named fields and the template loaders that DownloadSetupPage's InitializeComponent
 * piece uses. Each expander's content comes from a builder of the pieces: the preset buttons
 * (.PredefinedDownloadTemplate), the custom range (.CustomDownloadTemplate) and the data path (.DownloadRangeAndPathTemplate). The data path label is registered under its
 * name, as XAML would, so UpdateAtomDataFullPathName finds it.
 */
using System.Linq;
using Pritarix.XF.UI.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Expander = Pritarix.XF.UI.Controls.Expander;

namespace Pritarix.AtomDownloader.Views
{
    public partial class DownloadSetupPage : AtomContentPageExtended
    {
        private DownloadSetupPage downloadSetupPage;
        private ExtendedEntry surveyNameEntry;
        private Image arrow;
        private StackLayout predefinedDownloadStackLayout;
        private Expander predefinedDownloadExpander;
        private Image arrowCustomDownload;
        private StackLayout customDownloadStackLayout;
        private Expander customDownloadExpander;
        private StackLayout shakeStackLayout;
        private ExtendedEntry additionalAtomsGroupsEntry;
        private Image arrowPath;
        private StackLayout dataDownloadPathStackLayout;
        private Expander pathExpander;

        private sealed class PredefinedDownloadTemplateLoader
        {
            internal DownloadSetupPage root;
            internal object[] parentValues;
            internal object LoadDataTemplate() => root.LoadDataTemplate(root);
        }

        private sealed class CustomDownloadTemplateLoader
        {
            internal DownloadSetupPage root;
            internal object[] parentValues;
            internal object LoadDataTemplate() => root.LoadDataTemplate();
        }

        private sealed class DataDownloadPathTemplateLoader
        {
            internal DownloadSetupPage root;
            internal object[] parentValues;
            internal object LoadDataTemplate()
            {
                var content = (StackLayout)CreateAtomDataItemTemplate().CreateContent();
                var nameScope = new NameScope();
                NameScope.SetNameScope(content, nameScope);
                ((INameScope)nameScope).RegisterName("atomDataFullPathName", content.Children.First(c => c.StyleId == "atomDataFullPathName"));
                return content;
            }
        }
    }
}
