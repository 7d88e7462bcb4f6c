/*
 * The screen and the finger of the desktop stand-in host. On the UI thread it follows the page
 * shown (sending Appearing / Disappearing as the Android renderers do, enabling the page's views
 * and laying it out on a phone-sized screen), prints it as text when it changes (title, labels,
 * buttons, entries, pickers, check boxes, the items of lists through their
 * templates, the text of web views and the size of drawings; controls get numbers), shows
 * alerts and action sheets sent through MessagingCenter and takes their answers, and carries out
 * typed lines:
 *   tap X            press button / toolbar item / list item / tappable view X
 *   type X TEXT      type TEXT into entry X (also sets a date or time)
 *   pick X ITEM      choose ITEM in picker X (or tap ITEM of list X)
 *   toggle X         flip check box X
 *   back             the back button
 *   show             print the page again
 * X is a control's number as printed, its text (button text, placeholder, title, or the label
 * beside it) or the id the page gives it (StyleId / x:Name, AutomationId). While an alert or
 * action sheet is open, a typed line is its answer (a button's text or number).
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

using Xamarin.Forms;
using Xamarin.Forms.Internals;

using Pritarix.XF.UI.Controls;

using SkiaSharp.Views.Forms;

namespace Pritarix.AtomDownloaderHost
{
    public class Screen
    {
        class Target
        {
            public string Name;
            public Element Element;
            public ListView List;
            public int Index;
            public Cell Cell;
            public object Item;
        }

        class Dialog
        {
            public string Text;
            public List<string> Buttons = new List<string>();
            public Action<string> Answer;
        }

        readonly UiThread _ui;
        readonly Action<string> _print;
        readonly List<Dialog> _dialogs = new List<Dialog>();
        readonly Dictionary<ItemsView, Dictionary<object, View>> _itemViews = new Dictionary<ItemsView, Dictionary<object, View>>();
        List<Target> _targets = new List<Target>();
        Page _shown;
        string _lastText = "";
        long _refreshedAt = -1;
        Timer _refreshTimer;
        int _refreshDue;

        /// <summary>The text last rendered (what a person sees now).</summary>
        public string Text { get; private set; } = "";

        public Page Shown => _shown;

        public Screen(UiThread ui, Action<string> print)
        {
            _ui = ui;
            _print = print;
            _ui.Idle = OnIdle;

            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) =>
            {
                var dialog = new Dialog { Text = "ALERT " + args.Title + ": " + args.Message };
                if (args.Accept != null) dialog.Buttons.Add(args.Accept);
                if (args.Cancel != null) dialog.Buttons.Add(args.Cancel);
                dialog.Answer = answer => args.SetResult(args.Accept != null && answer == args.Accept);
                Open(dialog);
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, args) =>
            {
                var dialog = new Dialog { Text = "ACTION SHEET " + args.Title };
                if (args.Buttons != null) dialog.Buttons.AddRange(args.Buttons.Where(b => b != null));
                if (args.Destruction != null) dialog.Buttons.Add(args.Destruction);
                if (args.Cancel != null) dialog.Buttons.Add(args.Cancel);
                dialog.Answer = answer => args.SetResult(answer);
                Open(dialog);
            });
        }

        public void Detach()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            _refreshTimer?.Dispose();
        }

        void Open(Dialog dialog)
        {
            _dialogs.Add(dialog);
            RequestRefresh();
        }

        void OnIdle()
        {
            if (_ui.Executed != _refreshedAt)
                RequestRefresh();
        }

        /// <summary>Prints the screen again soon (changes are gathered for 300 ms).</summary>
        void RequestRefresh()
        {
            if (Interlocked.Exchange(ref _refreshDue, 1) == 1)
                return;
            _refreshTimer?.Dispose();
            _refreshTimer = new Timer(_ => _ui.Enqueue(() => { _refreshDue = 0; Refresh(false); }), null, 300, Timeout.Infinite);
        }

        /// <summary>Follows the page shown and prints it when its text changed (or always).</summary>
        public void Refresh(bool always)
        {
            var page = FindShownPage(Application.Current?.MainPage);
            if (page != _shown)
            {
                var old = _shown;
                _shown = page;
                old?.SendDisappearing();
                if (page != null)
                {
                    EnablePlatform(page);
                    page.Layout(new Rectangle(0, 0, Host.ScreenWidth, Host.ScreenHeight));
                    page.SendAppearing();
                }
            }

            Text = Render(page);
            if (always || Text != _lastText)
                _print(Text);
            _lastText = Text;
            _refreshedAt = _ui.Executed;
        }

        static Page FindShownPage(Page page)
        {
            if (page is IPageContainer<Page> container && container.CurrentPage != null)
                return FindShownPage(container.CurrentPage);
            return page;
        }

        /// <summary>What a renderer does for each view it makes: the view now measures through the platform.</summary>
        static void EnablePlatform(Element element)
        {
            if (element is VisualElement visual && !visual.IsPlatformEnabled)
                visual.IsPlatformEnabled = true;
            foreach (var child in ((IElementController)element).LogicalChildren)
                EnablePlatform(child);
        }

        #region Printing
        string Render(Page page)
        {
            var sb = new StringBuilder();
            _targets = new List<Target>();
            if (page == null)
                sb.AppendLine("=== (no page)");
            else
            {
                if (!page.IsPlatformEnabled)
                    EnablePlatform(page);
                sb.AppendLine("=== " + page.Title + " (" + page.GetType().Name + ")" + (page.IsBusy ? " busy" : ""));
                foreach (var item in page.ToolbarItems)
                    sb.AppendLine("  " + Add(item.Text, item) + "<" + item.Text + ">");
                foreach (var child in ((IElementController)page).LogicalChildren)
                    RenderElement(child, sb, 1);
            }
            if (_dialogs.Count > 0)
            {
                var dialog = _dialogs[0];
                sb.AppendLine("--- " + dialog.Text);
                sb.AppendLine("    " + string.Join("  ", dialog.Buttons.Select((b, i) => "[" + (i + 1) + "] <" + b + ">")));
            }
            return sb.ToString();
        }

        string Add(string name, Element element)
        {
            _targets.Add(new Target { Name = name, Element = element });
            return "[" + _targets.Count + "] ";
        }

        void RenderElement(Element element, StringBuilder sb, int depth)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            if (element is VisualElement v && !v.IsPlatformEnabled)
                EnablePlatform(v);
            string indent = new string(' ', 2 * depth);
            string besideLabel = element is Label ? null : NeighbourLabel(element);
            string disabled = element is VisualElement ve && !ve.IsEnabled ? " (disabled)" : "";

            switch (element)
            {
                case Label label:
                    string text = label.FormattedText?.ToString() ?? label.Text;
                    if (!string.IsNullOrWhiteSpace(text))
                        sb.AppendLine(indent + (IsTappable(label) ? Add(text.Trim(), label) + "<<" + text.Trim() + ">>" : text.Trim()));
                    return;
                case Button button:
                    sb.AppendLine(indent + Add(button.Text, button) + "<" + button.Text + ">" + disabled);
                    return;
                case Entry entry:
                    sb.AppendLine(indent + Add(Or(entry.Placeholder, besideLabel), entry) + "Entry " + Quote(entry.Placeholder) + ": " + (entry.IsPassword ? new string('*', (entry.Text ?? "").Length) : entry.Text) + disabled);
                    return;
                case Picker picker:
                    sb.AppendLine(indent + Add(Or(picker.Title, besideLabel), picker) + "Picker " + Quote(picker.Title) + ": " + (picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "") + "  {" + string.Join(" | ", picker.Items) + "}" + disabled);
                    return;
                case CheckBox check:
                    sb.AppendLine(indent + Add(besideLabel, check) + (check.IsChecked ? "[x]" : "[ ]") + " " + besideLabel + disabled);
                    return;
                case DatePicker date:
                    sb.AppendLine(indent + Add(besideLabel, date) + "Date: " + date.Date.ToString(date.Format) + disabled);
                    return;
                case TimePicker time:
                    sb.AppendLine(indent + Add(besideLabel, time) + "Time: " + DateTime.Today.Add(time.Time).ToString(time.Format) + disabled);
                    return;
                case ActivityIndicator busy:
                    if (busy.IsRunning)
                        sb.AppendLine(indent + "(working...)");
                    return;
                case ProgressBar progress:
                    sb.AppendLine(indent + "Progress " + Math.Round(progress.Progress * 100) + "%");
                    return;
                case WebView web:
                    // A web view shows its page's text (HTML without its tags).
                    if (web.Source is HtmlWebViewSource html)
                        sb.AppendLine(indent + "| " + Regex.Replace(WebUtility.HtmlDecode(Regex.Replace(html.Html ?? "", "<[^>]*>", " ")), @"\s+", " ").Trim());
                    return;
                case ListView list:
                    RenderList(list, sb, depth);
                    return;
                case ItemsView items:
                    RenderItems(items, sb, depth);
                    return;
            }

            if (IsTappable(element as View))
            {
                string name = FirstText(element);
                sb.AppendLine(indent + Add(name, element) + "<<" + name + ">>");
                return;
            }
            if (element is SKCanvasView canvas)
                sb.AppendLine(indent + Drawing(canvas));

            foreach (var child in ((IElementController)element).LogicalChildren)
                RenderElement(child, sb, depth);
        }

        /// <summary>The text of the label beside a control in its layout: the nearest one before it, else after it (looking up to two layouts out).</summary>
        static string NeighbourLabel(Element element)
        {
            for (int level = 0; level < 3 && element.Parent != null && !(element.Parent is Page); level++, element = element.Parent)
            {
                var siblings = ((IElementController)element.Parent).LogicalChildren.ToList();
                int index = siblings.IndexOf(element);
                var label = siblings.Take(index).Reverse().Concat(siblings.Skip(index + 1)).OfType<Label>().FirstOrDefault(l => l.IsVisible && !string.IsNullOrWhiteSpace(l.Text));
                if (label != null)
                    return label.Text.Trim();
            }
            return null;
        }

        void RenderList(ListView list, StringBuilder sb, int depth)
        {
            var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            for (int i = 0; i < items.Count; i++)
                RenderCell(list, i, items[i], sb, depth + 1);
        }

        void RenderCell(ListView list, int index, Cell cell, StringBuilder sb, int depth)
        {
            if (cell is ViewCell viewCell && viewCell.View != null)
                LayOut(viewCell.View, list.Width, 0, cell.Height > 0 ? cell.Height : list.RowHeight);
            var target = new Target { Name = CellText(cell, null), List = list, Index = index, Cell = cell };
            _targets.Add(target);
            string number = "[" + _targets.Count + "] ";
            var inner = new StringBuilder();
            string text = CellText(cell, inner, depth);
            sb.AppendLine(new string(' ', 2 * depth) + number + text + (list.SelectedItem != null && list.SelectedItem == cell.BindingContext ? "  (selected)" : ""));
            sb.Append(inner);
        }

        /// <summary>A cell's texts on one line; the controls inside a view cell are printed below it, numbered.</summary>
        string CellText(Cell cell, StringBuilder controls, int depth = 0)
        {
            if (cell is ViewCell viewCell && viewCell.View != null)
                return ViewText(viewCell.View, controls, depth);
            return cell?.BindingContext?.ToString() ?? "";
        }

        string ViewText(View view, StringBuilder controls, int depth = 0)
        {
            EnablePlatform(view);
            var texts = new List<string>();
            CollectTexts(view, texts);
            if (controls != null)
            {
                var sb = new StringBuilder();
                RenderElement(view, sb, 0);
                foreach (var line in sb.ToString().Split(Environment.NewLine))
                        if (line.StartsWith("["))
                        controls.AppendLine(new string(' ', 2 * depth + 2) + line);
            }
            return string.Join(" | ", texts);
        }

        void RenderItems(ItemsView itemsView, StringBuilder sb, int depth)
        {
            if (!_itemViews.TryGetValue(itemsView, out var views))
                _itemViews[itemsView] = views = new Dictionary<object, View>();
            var structured = itemsView as StructuredItemsView;
            if (structured?.Header != null)
                RenderElement(ItemView(itemsView, views, structured.Header, structured.HeaderTemplate), sb, depth);
            double y = 0;
            foreach (var item in itemsView.ItemsSource ?? new object[0])
            {
                var view = ItemView(itemsView, views, item, itemsView.ItemTemplate);
                y = LayOut(view, itemsView.Width, y, -1);
                var controls = new StringBuilder();
                _targets.Add(new Target { Name = ViewText(view, null), Element = itemsView, Item = item });
                string number = "[" + _targets.Count + "] ";
                sb.AppendLine(new string(' ', 2 * depth + 2) + number + ViewText(view, controls, depth + 1) + (Equals((itemsView as SelectableItemsView)?.SelectedItem, item) ? "  (selected)" : ""));
                sb.Append(controls);
            }
        }

        /// <summary>Lays an item's view out in its list as the list's renderer does: full width, its own height (or the row's) below the previous one.</summary>
        static double LayOut(View view, double width, double y, double height)
        {
            if (width <= 0)
                return y;
            if (height <= 0)
                height = view.Measure(width, double.PositiveInfinity, MeasureFlags.IncludeMargins).Request.Height;
            view.Layout(new Rectangle(0, y, width, height));
            return y + height;
        }

        /// <summary>The view of an item (or header / footer), made once from its template as a renderer does.</summary>
        static View ItemView(ItemsView itemsView, Dictionary<object, View> views, object item, DataTemplate template)
        {
            if (!views.TryGetValue(item, out var view))
            {
                if (template is DataTemplateSelector selector)
                    template = selector.SelectTemplate(item, itemsView);
                view = item as View ?? template?.CreateContent() as View ?? new Label { Text = item?.ToString() };
                if (!(item is View))
                    view.BindingContext = item;
                if (view.Parent == null)
                    itemsView.AddLogicalChild(view);
                views[item] = view;
            }
            return view;
        }

        static void CollectTexts(Element element, List<string> texts)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            if (element is Label label && !string.IsNullOrWhiteSpace(label.FormattedText?.ToString() ?? label.Text))
                texts.Add((label.FormattedText?.ToString() ?? label.Text).Trim());
            if (element is SKCanvasView canvas)
                texts.Add(Drawing(canvas));
            foreach (var child in ((IElementController)element).LogicalChildren)
                CollectTexts(child, texts);
        }

        static string FirstText(Element element)
        {
            var texts = new List<string>();
            CollectTexts(element, texts);
            return texts.FirstOrDefault() ?? element.GetType().Name;
        }

        static string Drawing(SKCanvasView canvas) => "(drawing " + canvas.Width + " x " + canvas.Height + ")";

        static bool IsTappable(View view) => view != null && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        static string Quote(string text) => string.IsNullOrEmpty(text) ? "" : "\"" + text + "\"";

        static string Or(string text, string otherwise) => string.IsNullOrEmpty(text) ? otherwise : text;
        #endregion

        #region The finger
        /// <summary>Carries out one typed line; returns what went wrong, or null.</summary>
        public string Execute(string line)
        {
            line = (line ?? "").Trim();
            if (line.Length == 0)
                return null;
            Refresh(false);

            if (_dialogs.Count > 0)
                return AnswerDialog(line);

            string verb = line.Split(' ')[0].ToLowerInvariant();
            string rest = line.Length > verb.Length ? line.Substring(verb.Length).Trim() : "";
            switch (verb)
            {
                case "show":
                    Refresh(true);
                    return null;
                case "back":
                    Host.Current.Back();
                    return null;
                case "tap":
                    return Tap(Find(rest, null));
                case "toggle":
                    return Toggle(Find(rest, t => t.Element is CheckBox));
                case "type":
                    return TypeInto(rest);
                case "pick":
                    return Pick(rest);
            }
            return "unknown command: " + verb + " (tap, type, pick, toggle, back, show)";
        }

        string AnswerDialog(string line)
        {
            var dialog = _dialogs[0];
            string answer = int.TryParse(line, out int n) && n >= 1 && n <= dialog.Buttons.Count
                ? dialog.Buttons[n - 1]
                : dialog.Buttons.FirstOrDefault(b => string.Equals(b, line, StringComparison.OrdinalIgnoreCase));
            if (answer == null)
                return "answer with one of: " + string.Join(", ", dialog.Buttons);
            _dialogs.RemoveAt(0);
            dialog.Answer(answer);
            RequestRefresh();
            return null;
        }

        /// <summary>A target by number, by its whole text, or by a part of its text that only one target has.</summary>
        Target Find(string key, Func<Target, bool> kind)
        {
            var candidates = _targets.Where(t => kind == null || kind(t)).ToList();
            if (int.TryParse(key, out int n) && n >= 1 && n <= _targets.Count && (kind == null || kind(_targets[n - 1])))
                return _targets[n - 1];
            var exact = candidates.Where(t => Names(t).Any(name => string.Equals(name.Trim(), key, StringComparison.OrdinalIgnoreCase))).ToList();
            if (exact.Count > 0)
                return exact[0];
            var part = candidates.Where(t => t.Name != null && t.Name.IndexOf(key, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
            return part.Count == 1 ? part[0] : null;
        }

        /// <summary>A target answers to its text, and to the id the page gives it (StyleId, AutomationId).</summary>
        static IEnumerable<string> Names(Target target) =>
            new[] { target.Name, target.Element?.StyleId, target.Element?.AutomationId }.Where(name => !string.IsNullOrEmpty(name));

        /// <summary>Splits "X REST": X is the longest leading part of the line that names a target.</summary>
        (Target, string) FindWithRest(string line, Func<Target, bool> kind)
        {
            var words = line.Split(' ');
            for (int count = words.Length; count >= 1; count--)
            {
                var target = Find(string.Join(" ", words.Take(count)), kind);
                if (target != null)
                    return (target, string.Join(" ", words.Skip(count)));
            }
            return (null, null);
        }

        string Tap(Target target)
        {
            if (target == null)
                return "nothing to tap by that name";
            if (target.Element is VisualElement visual && !visual.IsEnabled)
                return "that is disabled";
            switch (target.Element)
            {
                case Button button:
                    // A tap, as the platforms' buttons report it: pressed, released, clicked.
                    button.SendPressed();
                    button.SendReleased();
                    button.SendClicked();
                    return null;
                case MenuItem menu:
                    ((IMenuItemController)menu).Activate();
                    return null;
                case CheckBox _:
                    return Toggle(target);
                case ItemsView _:
                    return PickItem(target);
                case View view when IsTappable(view):
                    foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                        tap.SendTapped(view);
                    return null;
            }
            if (target.List != null)
                return PickItem(target);
            return "that cannot be tapped";
        }

        string Toggle(Target target)
        {
            if (target == null)
                return "no check box by that name";
            if (target.Element is CheckBox check)
                check.IsChecked = !check.IsChecked;
            else
                return "that is not a check box";
            return null;
        }

        string TypeInto(string rest)
        {
            var (target, text) = FindWithRest(rest, t => t.Element is Entry || t.Element is DatePicker || t.Element is TimePicker);
            if (target == null)
                return "no entry by that name";
            switch (target.Element)
            {
                case Entry entry:
                    SetFocus(entry, true);
                    entry.Text = text;
                    entry.SendCompleted();
                    SetFocus(entry, false);
                    break;
                case DatePicker date:
                    date.Date = DateTime.Parse(text, CultureInfo.CurrentCulture);
                    break;
                case TimePicker time:
                    time.Time = TimeSpan.Parse(text, CultureInfo.CurrentCulture);
                    break;
            }
            return null;
        }

        static void SetFocus(VisualElement element, bool focused) => ((IVisualElementController)element).SetValueFromRenderer(VisualElement.IsFocusedProperty, focused);

        string Pick(string rest)
        {
            var (target, item) = FindWithRest(rest, t => t.Element is Picker);
            if (target != null)
            {
                var picker = (Picker)target.Element;
                var part = picker.Items.Where(i => i.IndexOf(item, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
                int index = int.TryParse(item, out int n) && n >= 1 && n <= picker.Items.Count && !picker.Items.Contains(item)
                    ? n - 1
                    : picker.Items.IndexOf(picker.Items.FirstOrDefault(i => string.Equals(i, item, StringComparison.OrdinalIgnoreCase)) ?? (part.Count == 1 ? part[0] : null));
                if (index < 0)
                    return "no item \"" + item + "\" in that picker";
                // As the pickers' dialogs do: focus, the choice, OK (011's picker tells it to the page), unfocus.
                SetFocus(picker, true);
                picker.SelectedIndex = index;
                if (picker is CustomExtentedPicker)
                    MessagingCenter.Send<object>(picker, "OnOkClicked");
                SetFocus(picker, false);
                return null;
            }
            var listItem = Find(rest, t => t.List != null || t.Item != null);
            if (listItem == null)
                return "no picker or list item by that name";
            return PickItem(listItem);
        }

        string PickItem(Target target)
        {
            if (target.List != null)
            {
                target.List.NotifyRowTapped(target.Index, target.Cell);
                return null;
            }
            if (target.Element is SelectableItemsView selectable && target.Item != null)
            {
                selectable.SelectedItem = target.Item;
                return null;
            }
            return "that list cannot be picked from";
        }
        #endregion
    }
}
