/*
 * Base of the view models shown in a tree. With lazy loading, a new item holds one dummy child
 * until it is first expanded; expanding it removes the dummy and calls LoadChildren. Expanding an
 * item expands its parent, and selecting or unselecting it calls the matching virtual method.
 */
using System.Collections.ObjectModel;

namespace Pritarix.Standard.MVVM
{
    public class TreeViewItemViewModel : BaseViewModel
    {
        private static readonly TreeViewItemViewModel DummyChild = new TreeViewItemViewModel();

        private bool _isExpanded;
        private bool _isSelected;

        public TreeViewItemViewModel()
        {
            Children = new ObservableCollection<TreeViewItemViewModel>();
        }

        public TreeViewItemViewModel(TreeViewItemViewModel parent, bool lazyLoadChildren) : this()
        {
            Parent = parent;
            LazyLoadChildren = lazyLoadChildren;
            if (lazyLoadChildren)
                Children.Add(DummyChild);
        }

        public ObservableCollection<TreeViewItemViewModel> Children { get; }

        public TreeViewItemViewModel Parent { get; }

        public bool LazyLoadChildren { get; }

        /// <summary>
        /// True while the children have not been loaded yet.
        /// </summary>
        public bool HasDummyChild => Children.Count == 1 && Children[0] == DummyChild;

        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                if (SetProperty(ref _isExpanded, value) && _isExpanded && Parent != null)
                    Parent.IsExpanded = true;

                if (_isExpanded && HasDummyChild)
                {
                    Children.Remove(DummyChild);
                    LoadChildren();
                }
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (!SetProperty(ref _isSelected, value)) return;
                if (_isSelected)
                    OnTreeViewItemSelected();
                else
                    OnTreeViewItemUnselected();
            }
        }

        /// <summary>
        /// Removes the children; with lazy loading the dummy child comes back, so the next
        /// expansion loads them again.
        /// </summary>
        public void Reset()
        {
            Children.Clear();
            if (LazyLoadChildren)
                Children.Add(DummyChild);
        }

        protected virtual void LoadChildren()
        {
        }

        protected virtual void OnTreeViewItemSelected()
        {
        }

        protected virtual void OnTreeViewItemUnselected()
        {
        }
    }
}
