using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Pritarix.XF.UI.Controls
{
    /// <summary>
    /// Shows PrimaryView and, while expanded, a SecondaryView made once from SecondaryViewTemplate below it.
    /// A tap on TouchHandlerView switches IsExpanded and runs Command; StatusChanged tells each step.
    /// </summary>
    public class Expander : StackLayout
    {
        public static readonly BindableProperty PrimaryViewProperty = BindableProperty.Create(
            nameof(PrimaryView), typeof(View), typeof(Expander), null,
            propertyChanged: (bindable, oldValue, newValue) => ((Expander)bindable).SetPrimaryView((View)oldValue, (View)newValue));

        public static readonly BindableProperty SecondaryViewTemplateProperty = BindableProperty.Create(
            nameof(SecondaryViewTemplate), typeof(DataTemplate), typeof(Expander), null);

        public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create(
            nameof(IsExpanded), typeof(bool), typeof(Expander), false, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((Expander)bindable).SetExpanded((bool)newValue));

        public static readonly BindableProperty ExpandAnimationLengthProperty = BindableProperty.Create(
            nameof(ExpandAnimationLength), typeof(uint), typeof(Expander), 250u);

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            nameof(Command), typeof(ICommand), typeof(Expander), null);

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(
            nameof(CommandParameter), typeof(object), typeof(Expander), null);

        private readonly TapGestureRecognizer _tapGestureRecognizer = new TapGestureRecognizer();
        private View _touchHandlerView;

        public Expander()
        {
            Spacing = 0;
            _tapGestureRecognizer.Tapped += OnTapped;
        }

        public event EventHandler<ExpanderStatusChangedEventArgs> StatusChanged;

        public View PrimaryView
        {
            get => (View)GetValue(PrimaryViewProperty);
            set => SetValue(PrimaryViewProperty, value);
        }

        public DataTemplate SecondaryViewTemplate
        {
            get => (DataTemplate)GetValue(SecondaryViewTemplateProperty);
            set => SetValue(SecondaryViewTemplateProperty, value);
        }

        public View SecondaryView { get; private set; }

        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        public uint ExpandAnimationLength
        {
            get => (uint)GetValue(ExpandAnimationLengthProperty);
            set => SetValue(ExpandAnimationLengthProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        /// <summary>
        /// The view whose tap expands or collapses; PrimaryView when none is given.
        /// </summary>
        public View TouchHandlerView
        {
            get => _touchHandlerView;
            set
            {
                _touchHandlerView?.GestureRecognizers.Remove(_tapGestureRecognizer);
                _touchHandlerView = value;
                _touchHandlerView?.GestureRecognizers.Add(_tapGestureRecognizer);
            }
        }

        public void ForceUpdateSize()
        {
            InvalidateLayout();
        }

        private void SetPrimaryView(View oldView, View newView)
        {
            if (oldView != null)
                Children.Remove(oldView);
            if (newView != null)
                Children.Insert(0, newView);
            if (_touchHandlerView == null || _touchHandlerView == oldView)
                TouchHandlerView = newView;
        }

        private void SetExpanded(bool expanded)
        {
            if (expanded)
            {
                OnStatusChanged(ExpanderStatus.Expanding);
                if (SecondaryView == null)
                    SecondaryView = SecondaryViewTemplate?.CreateContent() as View;
                if (SecondaryView != null && !Children.Contains(SecondaryView))
                    Children.Add(SecondaryView);
                OnStatusChanged(ExpanderStatus.Expanded);
            }
            else
            {
                OnStatusChanged(ExpanderStatus.Collapsing);
                if (SecondaryView != null)
                    Children.Remove(SecondaryView);
                OnStatusChanged(ExpanderStatus.Collapsed);
            }
        }

        private void OnStatusChanged(ExpanderStatus status)
        {
            StatusChanged?.Invoke(this, new ExpanderStatusChangedEventArgs(status));
        }

        private void OnTapped(object sender, EventArgs e)
        {
            IsExpanded = !IsExpanded;
            if (Command != null && Command.CanExecute(CommandParameter))
                Command.Execute(CommandParameter);
        }
    }
}
