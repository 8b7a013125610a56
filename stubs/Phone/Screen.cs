// Stands in for the phone's screen and the user's finger: prints the page shown as text (its title, labels,
// entries, pickers, buttons, checkboxes, the rows of its lists and a list view's header and footer, then the dialogs recorded since the last print
// and the notifications shown), finds what is shown, taps and types. Like a list renderer, it creates the rows of a CollectionView from
// its ItemTemplate. The members without a Task run on the main thread only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Xamarin.Forms;

namespace PhoneStandIn
{
    public static partial class Phone
    {
        /// <summary>
        /// Items that are equal by Equals share one row element. A repeated item therefore shows
        /// the same row twice, whereas a CollectionView on a device creates a view for each
        /// position.
        /// </summary>
        static readonly ConditionalWeakTable<ItemsView, Dictionary<object, Element>> rows = new ConditionalWeakTable<ItemsView, Dictionary<object, Element>>();
        static readonly object nullItem = new object();
        static int dialogsPrinted;

        /// <summary>The pages on top: the current page of each navigation or tabbed page, a drawer's detail, and its master while presented.</summary>
        public static List<Page> ShownPages()
        {
            var pages = new List<Page>();
            void Add(Page page)
            {
                switch (page)
                {
                    case null: break;
                    case NavigationPage navigation: Add(navigation.CurrentPage); break;
                    case MasterDetailPage masterDetail: Add(masterDetail.Detail); if (masterDetail.IsPresented) Add(masterDetail.Master); break;
                    case MultiPage<Page> multi: Add(multi.CurrentPage); break;
                    default: pages.Add(page); break;
                }
            }
            Add(Application.Current?.MainPage);
            return pages;
        }

        /// <summary>Every visible element of the pages shown, list rows included.</summary>
        public static IEnumerable<Element> Elements() => ShownPages().SelectMany(Walk);

        static IEnumerable<Element> Walk(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                yield break;
            yield return element;
            foreach (var child in Children(element))
                foreach (var descendant in Walk(child))
                    yield return descendant;
        }

        static IEnumerable<Element> Children(Element element)
        {
            switch (element)
            {
                case ListView list:
                    // A ListView contributes only its header and footer here and makes no rows
                    // from its ItemsSource, whereas a ListView on a device shows a cell for each
                    // item.
                    return new[] { list.HeaderElement, list.FooterElement }.Where(e => e != null).ToList();
                case ItemsView items:
                    return Rows(items);
                case Picker _:
                    return Enumerable.Empty<Element>();
                default:
                    return ((IElementController)element).LogicalChildren.ToList();
            }
        }

        static List<Element> Rows(ItemsView view)
        {
            rows.TryGetValue(view, out var before);
            var now = new Dictionary<object, Element>();
            var items = view.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            if (items.Count == 0 && view.EmptyView != null)
                items.Add(view.EmptyView);
            foreach (var item in items)
            {
                if (now.ContainsKey(item ?? nullItem))
                    continue;
                if (before == null || !before.TryGetValue(item ?? nullItem, out var row))
                {
                    if (item == view.EmptyView)
                        row = item as View ?? new Label { Text = item.ToString() };
                    else
                    {
                        var template = view.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, view) : view.ItemTemplate;
                        var content = template?.CreateContent();
                        row = content as View ?? new Label { Text = item?.ToString() };
                        row.BindingContext = item;
                    }
                    if (row.Parent == null)
                        row.Parent = view;
                }
                now[item ?? nullItem] = row;
            }
            rows.AddOrUpdate(view, now);
            return items.Select(item => now[item ?? nullItem]).ToList();
        }

        /// <summary>The text a user reads on an element: a label's or button's text, an entry's placeholder, a picker's title.</summary>
        public static string TextOf(Element element)
        {
            switch (element)
            {
                case Label label: return label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
                case Button button: return button.Text;
                case Entry entry: return entry.Placeholder;
                case Editor editor: return editor.Placeholder;
                case Picker picker: return picker.Title;
                default: return null;
            }
        }

        static string Line(Element element)
        {
            switch (element)
            {
                case Label label: return string.IsNullOrEmpty(TextOf(label)) ? null : TextOf(label);
                case Entry entry: return $"[Entry {entry.Placeholder}] " + (entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text);
                case Editor editor: return $"[Editor {editor.Placeholder}] {editor.Text}";
                case Picker picker: return $"[Picker {picker.Title}] " + (picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "") + " (" + string.Join(" | ", picker.Items) + ")";
                case DatePicker date: return $"[Date {date.Date.ToString(date.Format)}]";
                case Button button: return $"[Button {button.Text}]";
                case CheckBox check: return check.IsChecked ? "[x]" : "[ ]";
                default: return null;
            }
        }

        static void Print(Element element, StringBuilder text)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            var line = Line(element);
            if (line != null)
                text.AppendLine(line);
            foreach (var child in Children(element))
            {
                if (element is ItemsView)
                    text.Append("  * ").AppendLine(string.Join(" | ", Walk(child).Select(Line).Where(l => l != null)));
                else
                    Print(child, text);
            }
        }

        /// <summary>The screen as text; with consume, the dialogs printed are not printed again.</summary>
        public static string Screen(bool consume = true)
        {
            var text = new StringBuilder();
            foreach (var page in ShownPages())
            {
                bool drawer = page.Parent is MasterDetailPage md && md.Master == page;
                text.AppendLine($"== {page.GetType().Name}{(drawer ? " (drawer)" : "")}: {page.Title}");
                if (page.Parent is TabbedPage tabs)
                    text.AppendLine("Tabs: " + string.Join(" | ", tabs.Children.Select(t => t == page ? $"<{t.Title}>" : t.Title)));
                Print(page, text);
            }
            List<ShownDialog> dialogs;
            lock (UserDialogs.Instance.Shown)
                dialogs = UserDialogs.Instance.Shown.ToList();
            if (dialogsPrinted > dialogs.Count)
                dialogsPrinted = 0;
            foreach (var dialog in dialogs.Skip(dialogsPrinted))
                text.AppendLine($"! {dialog.Kind}: " + string.Join(": ", new[] { dialog.Title, dialog.Message }.Where(t => !string.IsNullOrEmpty(t))));
            if (consume)
                dialogsPrinted = dialogs.Count;
            lock (Notifications)
                foreach (var notification in Notifications.Values)
                    text.AppendLine($"~ {notification.Title}: {notification.Body}");
            return text.ToString();
        }

        public static async Task Print() => Console.Out.Write(await OnMainThread(() => Screen()));

        /// <summary>Waits until a shown element of type T matches, and returns it.</summary>
        public static async Task<T> Find<T>(Func<T, bool> match = null) where T : Element
        {
            T found = null;
            await WaitUntil(() => (found = Elements().OfType<T>().FirstOrDefault(e => match == null || match(e))) != null);
            return found;
        }

        public static Task<Element> FindText(string text) => Find<Element>(e => TextOf(e) == text);

        /// <summary>What a finger on the element does: a button's click, a checkbox's toggle, else the nearest tap gesture or selectable row.</summary>
        public static Task Tap(Element element) => OnMainThread(() =>
        {
            // A checkbox toggles and a tap gesture fires here whatever IsEnabled says, whereas a
            // finger on a disabled control on a device does nothing.
            switch (element)
            {
                case Button button: button.SendClicked(); return;
                case ImageButton image: image.SendClicked(); return;
                case CheckBox check: check.IsChecked = !check.IsChecked; return;
            }
            for (var e = element; e != null; e = e.Parent)
            {
                if (e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap)
                {
                    tap.SendTapped(view);
                    return;
                }
                if (e.Parent is SelectableItemsView items && items.SelectionMode == SelectionMode.Single)
                {
                    items.SelectedItem = e.BindingContext;
                    return;
                }
                if (e.Parent is SelectableItemsView multi && multi.SelectionMode == SelectionMode.Multiple)
                {
                    if (!multi.SelectedItems.Remove(e.BindingContext))
                        multi.SelectedItems.Add(e.BindingContext);
                    return;
                }
            }
            throw new InvalidOperationException("Nothing responds to a tap on " + element);
        });

        /// <summary>
        /// Text is set in one step, so TextChanged is raised once and Completed is never raised. A
        /// user typing on a device raises TextChanged for each keystroke and Completed on the
        /// return key.
        /// </summary>
        public static Task Type(InputView input, string text) => OnMainThread(() => input.Text = text);
    }
}
