// Stands in for the Android renderers and the display: prints the visible page as text and acts on typed commands.
using System;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.Runtime;
using Xamarin.Forms;
using AlertArguments = Xamarin.Forms.Internals.AlertArguments;
using ActionSheetArguments = Xamarin.Forms.Internals.ActionSheetArguments;
using PromptArguments = Xamarin.Forms.Internals.PromptArguments;

namespace StandIn
{
    /// <summary>
    /// Runs the UI loop: after each command it settles, sends Appearing/Disappearing, prints the
    /// visible page with a short id per control and ends with the line "--- ready ---".
    /// </summary>
    public sealed class TextScreen
    {
        public const string Ready = "--- ready ---";
        const int QuietMs = 100;
        const int GiveUpMs = 10000;
        static readonly TextScreen Screen = new TextScreen();

        readonly List<object> _dialogs = new List<object>();
        readonly Dictionary<int, object> _targets = new Dictionary<int, object>();
        readonly List<(string Text, object Target)> _named = new List<(string, object)>();
        List<Page> _shown = new List<Page>();
        Application _app;
        StringBuilder _out;
        int _id;
        string _lastLabel;
        List<string> _header;

        /// <summary>
        /// A control as printed: its kind, value and, when it can be acted on, the target.
        /// </summary>
        sealed class Part
        {
            public string Kind, Value = "", Name, Flags = "";
            public object Target;
            public bool Named;
        }

        record RowRef(ListView List, int Index, Cell Cell);

        TextScreen()
        {
            // On Android these messages open native dialogs. Here each is only queued in _dialogs,
            // and its task completes only when an answer, cancel or back command reaches it.
            MessagingCenter.Subscribe<Page, AlertArguments>(this, "Xamarin.SendAlert", (p, a) => _dialogs.Add(a));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, "Xamarin.ShowActionSheet", (p, a) => _dialogs.Add(a));
            MessagingCenter.Subscribe<Page, PromptArguments>(this, "Xamarin.SendPrompt", (p, a) => _dialogs.Add(a));
        }

        internal static void Load(Application application) => Screen._app = application;

        /// <summary>
        /// Makes this thread the UI thread, runs start (the activity's OnCreate) and then the
        /// commands read from input until "quit" or its end, when the app is put to sleep.
        /// </summary>
        public static void Run(Action start, TextReader input) => Screen.Loop(start, input);

        void Loop(Action start, TextReader input)
        {
            UiLoop.Install();
            Execute(start);
            if (_app != null)
                Execute(_app.SendStart);
            Show();
            string line;
            while ((line = input.ReadLine()?.Trim()) != null)
            {
                if (line.Length == 0)
                    continue;
                if (line.StartsWith("#"))
                {
                    Console.WriteLine(line);
                    continue;
                }
                Console.WriteLine("> " + line);
                if (line == "quit")
                    break;
                Execute(() => Command(line));
                Show();
            }
            // Android sends Sleep when the activity pauses. Here it is sent once, after quit or
            // the end of input, and Settle then runs whatever that posts.
            if (_app != null)
                Execute(_app.SendSleep);
            Settle();
            Console.WriteLine("[device] app asleep, properties saved; bye");
        }

        #region UI loop
        void Execute(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Report(e);
            }
            UpdatePages();
        }

        /// <summary>
        /// Prints an exception that escaped a handler and logs it through the app's handler.
        /// </summary>
        static void Report(Exception e)
        {
            while ((e is TargetInvocationException || e is AggregateException { InnerExceptions.Count: 1 }) && e.InnerException != null)
                e = e.InnerException;
            string at = e.StackTrace?.Split('\n').Select(s => s.Trim()).FirstOrDefault(s => !s.StartsWith("at System.")) ?? e.StackTrace?.Split('\n')[0].Trim();
            Console.WriteLine($"[error] {e.GetType().FullName}: {e.Message}{(string.IsNullOrEmpty(at) ? "" : " (" + at + ")")}");
            try
            {
                // Handled is never read. Android ends the app when no handler marks the exception
                // handled, but this loop goes on after every exception.
                AndroidEnvironment.Raise(e);
            }
            catch (Exception log)
            {
                Console.WriteLine("[error] logging failed: " + log.Message);
            }
        }

        /// <summary>
        /// Runs posted work until the queue has been quiet for a while and no async void method is
        /// in flight (or a dialog waits for an answer).
        /// </summary>
        void Settle()
        {
            var clock = Stopwatch.StartNew();
            long quietSince = -1;
            // Android's loop never waits for work to drain like this. After each command, posted
            // work runs until the queue has been empty for QuietMs (100 ms), or until GiveUpMs (10
            // s) passes. Open async operations hold that off, unless a dialog is open, because
            // they may be waiting on its answer.
            while (clock.ElapsedMilliseconds < GiveUpMs)
            {
                if (UiLoop.TryTake(out Action work, 10))
                {
                    Execute(work);
                    quietSince = -1;
                }
                else if (UiLoop.Operations > 0 && _dialogs.Count == 0)
                    quietSince = -1;
                else if (quietSince < 0)
                    quietSince = clock.ElapsedMilliseconds;
                else if (clock.ElapsedMilliseconds - quietSince >= QuietMs)
                    return;
            }
            Console.WriteLine($"[note] not settled after {GiveUpMs / 1000} s: {UiLoop.Operations} async operation(s) in flight, {UiLoop.Pending} queued");
        }

        /// <summary>
        /// The renderer's part: Disappearing to pages that left the screen, Appearing to new ones.
        /// </summary>
        void UpdatePages()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                var chain = Visible();
                if (chain.SequenceEqual(_shown))
                    return;
                var old = _shown;
                _shown = chain;
                foreach (var page in Enumerable.Reverse(old).Where(p => !chain.Contains(p)))
                    Safe(page.SendDisappearing);
                foreach (var page in chain)
                    page.IsPlatformEnabled = true;
                foreach (var page in chain.Where(p => !old.Contains(p)))
                    Safe(page.SendAppearing);
            }
        }

        static void Safe(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Report(e);
            }
        }

        /// <summary>
        /// The top modal page, else MainPage, followed by each container's current page.
        /// </summary>
        List<Page> Visible()
        {
            var chain = new List<Page>();
            if (_app == null)
                return chain;
            var modals = _app.NavigationProxy.ModalStack;
            for (Page page = modals.Count > 0 ? modals[modals.Count - 1] : _app.MainPage; page != null; page = (page as IPageContainer<Page>)?.CurrentPage)
                chain.Add(page);
            return chain;
        }
        #endregion

        #region Drawing
        void Show()
        {
            Settle();
            _out = new StringBuilder();
            _id = 0;
            _targets.Clear();
            _named.Clear();
            _lastLabel = null;
            if (_shown.Count == 0)
                _out.AppendLine("=== (no page) ===");
            else
            {
                Page page = _shown[_shown.Count - 1];
                _out.AppendLine($"=== {page.Title} [{page.GetType().Name}]{(_app.NavigationProxy.ModalStack.Count > 0 ? " (modal)" : "")} ===");
                _header = page is TemplatedPage { ControlTemplate: not null } ? new List<string>() : null;
                Walk(page);
                foreach (var item in _shown.SelectMany(p => p.ToolbarItems))
                    _out.AppendLine($"[{Id(item, item.Text)}] Toolbar: {item.Text}{(item.IsEnabled ? "" : " (disabled)")}");
                foreach (var dialog in _dialogs)
                    _out.AppendLine(Describe(dialog));
            }
            _out.AppendLine(Ready);
            Console.Write(_out);
            Console.Out.Flush();
        }

        static string Describe(object dialog)
        {
            switch (dialog)
            {
                case AlertArguments a:
                    return $"Alert: {Join(" | ", a.Title, a.Message)} -> {Join(" / ", a.Accept, a.Cancel)}";
                case ActionSheetArguments s:
                    return $"ActionSheet: {s.Title} -> {Join(" / ", new[] { s.Destruction }.Concat(s.Buttons).Append(s.Cancel).ToArray())}";
                default:
                    var p = (PromptArguments)dialog;
                    return $"Prompt: {Join(" | ", p.Title, p.Message)}{(string.IsNullOrEmpty(p.InitialValue) ? "" : " (initial " + p.InitialValue + ")")} -> {Join(" / ", p.Accept, p.Cancel)}";
            }
        }

        static string Join(string separator, params string[] parts) => string.Join(separator, parts.Where(s => !string.IsNullOrEmpty(s)));

        int Id(object target, params string[] texts)
        {
            _id++;
            if (target != null)
                _targets[_id] = target;
            foreach (var text in texts.Where(t => !string.IsNullOrEmpty(t)))
                _named.Add((text, target));
            return _id;
        }

        void Walk(Element e)
        {
            if (e is VisualElement { IsVisible: false })
                return;
            if (e is ContentPresenter && _header != null)
            {
                _out.AppendLine($"[{++_id}] Header: {string.Join(" | ", _header)}");
                _header = null;
            }
            var leaf = Leaf(e);
            if (leaf != null)
                Line(leaf);
            else if (e is ListView list)
                WalkList(list);
            else if (e is Grid grid)
                WalkGrid(grid);
            else
                foreach (var child in Children(e))
                    Walk(child);
        }

        /// <summary>
        /// Prints one control on its own line; an input takes the text of the label just before it
        /// as its name.
        /// </summary>
        void Line(Part p)
        {
            if (p.Kind == "Label" && p.Target == null && p.Value.Length == 0)
                return;
            if (_header != null)
            {
                if (p.Kind == "Label")
                    _header.Add(p.Value);
                return;
            }
            string name = p.Named ? p.Name ?? _lastLabel : null;
            _out.AppendLine($"[{Id(p.Target, p.Target == null ? null : p.Value)}] {p.Kind}{(string.IsNullOrEmpty(name) ? "" : " " + name)}: {p.Value}{p.Flags}");
            _lastLabel = p.Kind == "Label" ? p.Value : null;
        }

        string Inline(Part p)
        {
            if (p.Target == null)
                return p.Kind == "Label" ? p.Value : p.Kind + ": " + p.Value;
            int id = Id(p.Target, p.Value);
            return p.Kind == "Label" || p.Kind == "Image" ? $"[{id}] {p.Value}{p.Flags}" : $"[{id}] {p.Kind}: {p.Value}{p.Flags}";
        }

        /// <summary>
        /// A grid row by row: a row of several texts, or any row of a grid with three or more
        /// columns, on one line; other rows control by control.
        /// </summary>
        void WalkGrid(Grid grid)
        {
            var children = grid.Children.Where(c => c.IsVisible).OrderBy(Grid.GetRow).ThenBy(Grid.GetColumn).ToList();
            int columns = Math.Max(grid.ColumnDefinitions.Count, children.Select(c => Grid.GetColumn(c) + 1).DefaultIfEmpty(0).Max());
            foreach (var row in children.GroupBy(Grid.GetRow))
            {
                var parts = new List<Part>();
                foreach (var child in row)
                    Leaves(child, parts);
                if (parts.Count >= 2 && (columns >= 3 || parts.All(p => p.Target == null)))
                {
                    _out.AppendLine($"Row {row.Key}: {string.Join(" | ", parts.Select(Inline))}");
                    _lastLabel = null;
                }
                else
                    foreach (var child in row)
                        Walk(child);
            }
        }

        /// <summary>
        /// The header, then one line per row built from the ItemTemplate: its texts, with the
        /// controls it holds inline.
        /// </summary>
        void WalkList(ListView list)
        {
            var controller = (IListViewController)list;
            if (controller.HeaderElement != null)
                Walk(controller.HeaderElement);
            var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            for (int i = 0; i < items.Count; i++)
            {
                Cell cell = items[i];
                var parts = new List<Part>();
                if (cell is ViewCell { View: not null } viewCell)
                    Leaves(viewCell.View, parts);
                else if (cell is TextCell textCell)
                    parts.AddRange(new[] { textCell.Text, textCell.Detail }.Where(t => !string.IsNullOrEmpty(t)).Select(t => new Part { Kind = "Label", Value = Clean(t) }));
                var texts = parts.Where(p => p.Target == null).Select(p => p.Value).ToList();
                if (texts.Count == 0)
                {
                    foreach (var part in parts)
                        Line(part);
                    continue;
                }
                int id = Id(new RowRef(list, i, cell), texts.Append(string.Join(" | ", texts)).ToArray());
                _out.AppendLine($"[{id}] Row {i}: {string.Join(" | ", parts.Select(Inline))}{(cell.IsEnabled ? "" : " (disabled)")}");
                _lastLabel = null;
            }
            if (controller.FooterElement != null)
                Walk(controller.FooterElement);
        }

        void Leaves(Element e, List<Part> parts)
        {
            if (e is VisualElement { IsVisible: false })
                return;
            var leaf = Leaf(e);
            if (leaf == null)
                foreach (var child in Children(e))
                    Leaves(child, parts);
            else if (leaf.Target != null || leaf.Value.Length > 0)
                parts.Add(leaf);
        }

        static IEnumerable<Element> Children(Element e)
        {
            if (e is ListView)
                return Enumerable.Empty<Element>();
            if (e is Grid grid)
                return grid.Children.OrderBy(Grid.GetRow).ThenBy(Grid.GetColumn);
            return ((IElementController)e).LogicalChildren;
        }

        static bool HasTap(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        static string Clean(string text) => string.Join(" ", (text ?? "").Split('\n').Select(s => s.Trim()).Where(s => s.Length > 0));

        static string Off(VisualElement e) => e.IsEnabled ? "" : " (disabled)";

        /// <summary>
        /// The control that e is, or null for a layout.
        /// </summary>
        Part Leaf(Element e)
        {
            switch (e)
            {
                case Label l:
                    bool tap = HasTap(l);
                    return new Part { Kind = "Label", Value = Clean(l.Text ?? l.FormattedText?.ToString()), Target = tap ? l : null, Flags = tap ? " (tap)" : "" };
                case Button b:
                    return new Part { Kind = "Button", Value = Clean(b.Text), Target = b, Flags = Off(b) };
                case Entry en:
                    return new Part { Kind = "Entry", Value = en.IsPassword ? new string('*', (en.Text ?? "").Length) : en.Text ?? "", Target = en, Named = true, Flags = (string.IsNullOrEmpty(en.Placeholder) ? "" : $" (placeholder {en.Placeholder})") + (en.IsReadOnly ? " (read-only)" : "") + Off(en) };
                case Editor ed:
                    return new Part { Kind = "Editor", Value = Clean(ed.Text), Target = ed, Named = true, Flags = (ed.IsReadOnly ? " (read-only)" : "") + Off(ed) };
                case Picker pk:
                    string selected = pk.SelectedIndex >= 0 && pk.SelectedIndex < pk.Items.Count ? pk.Items[pk.SelectedIndex] : "(none)";
                    return new Part { Kind = "Picker", Value = string.Join(" | ", pk.Items) + " -> " + selected, Target = pk, Named = true, Name = string.IsNullOrEmpty(pk.Title) ? null : pk.Title, Flags = Off(pk) };
                case Switch sw:
                    return new Part { Kind = "Switch", Value = sw.IsToggled ? "on" : "off", Target = sw, Named = true, Flags = Off(sw) };
                case Stepper st:
                    return new Part { Kind = "Stepper", Value = string.Format(CultureInfo.InvariantCulture, "{0} ({1}..{2})", st.Value, st.Minimum, st.Maximum), Target = st, Named = true, Flags = Off(st) };
                case DatePicker dp:
                    return new Part { Kind = "DatePicker", Value = dp.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), Target = dp, Named = true, Flags = Off(dp) };
                case Image im:
                    bool tapImage = HasTap(im);
                    return new Part { Kind = "Image", Value = im.Source is FileImageSource file ? file.File : im.Source?.ToString() ?? "", Target = tapImage ? im : null, Flags = tapImage ? " (tap)" : "" };
                case ProgressBar pb:
                    return new Part { Kind = "Progress", Value = pb.Progress.ToString("P0", CultureInfo.InvariantCulture) };
                case View v when HasTap(v):
                    var inner = new List<Part>();
                    foreach (var child in Children(v))
                        Leaves(child, inner);
                    return new Part { Kind = "Tap", Value = string.Join(" ", inner.Select(p => p.Value)), Target = v };
            }
            return null;
        }
        #endregion

        #region Commands
        static void Invalid(string message) => Console.WriteLine("[invalid] " + message);

        void Command(string line)
        {
            int space = line.IndexOf(' ');
            string verb = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
            string arg = space < 0 ? "" : line.Substring(space + 1).Trim();
            switch (verb)
            {
                case "show":
                    return;
                case "answer":
                    Answer(arg);
                    return;
                case "cancel":
                    Answer(null);
                    return;
                case "back":
                    Back();
                    return;
            }
            if (_dialogs.Count > 0)
            {
                Invalid("a dialog is open: answer it first");
                return;
            }
            space = arg.IndexOf(' ');
            string idText = space < 0 ? arg : arg.Substring(0, space);
            string value = space < 0 ? "" : arg.Substring(space + 1);
            switch (verb)
            {
                case "tap":
                    Tap(arg);
                    break;
                case "type":
                    var input = Target<InputView>(idText);
                    if (input == null)
                        break;
                    ((IElementController)input).SetValueFromRenderer(input is Editor ? Editor.TextProperty : Entry.TextProperty, value);
                    if (input is Entry entry)
                        ((IEntryController)entry).SendCompleted();
                    else
                        ((IEditorController)input).SendCompleted();
                    break;
                case "pick":
                    var picker = Target<Picker>(idText);
                    if (picker == null)
                        break;
                    // Unlike a touch picker, this accepts the item's exact text, then the text in
                    // any letter case, and then a plain index. For example, "pick 4 2" chooses the
                    // third item when no item is named "2".
                    int index = picker.Items.IndexOf(value);
                    if (index < 0)
                        index = picker.Items.ToList().FindIndex(i => string.Equals(i, value, StringComparison.OrdinalIgnoreCase));
                    if (index < 0 && (!int.TryParse(value, out index) || index < 0 || index >= picker.Items.Count))
                        Invalid($"picker {idText} has no item \"{value}\"");
                    else
                        ((IElementController)picker).SetValueFromRenderer(Picker.SelectedIndexProperty, index);
                    break;
                case "toggle":
                    var toggle = Target<Switch>(idText);
                    if (toggle != null)
                        ((IElementController)toggle).SetValueFromRenderer(Switch.IsToggledProperty, !toggle.IsToggled);
                    break;
                case "step":
                    var stepper = Target<Stepper>(idText);
                    if (stepper == null)
                        break;
                    if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double number))
                        ((IElementController)stepper).SetValueFromRenderer(Stepper.ValueProperty, number);
                    else
                        Invalid($"not a number: \"{value}\"");
                    break;
                case "date":
                    var datePicker = Target<DatePicker>(idText);
                    if (datePicker == null)
                        break;
                    if (DateTime.TryParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
                        ((IElementController)datePicker).SetValueFromRenderer(DatePicker.DateProperty, date);
                    else
                        Invalid($"not a yyyy-mm-dd date: \"{value}\"");
                    break;
                default:
                    Invalid($"unknown command \"{verb}\" (tap, type, pick, toggle, step, date, answer, cancel, back, show, quit)");
                    break;
            }
        }

        T Target<T>(string idText) where T : VisualElement
        {
            if (!int.TryParse(idText, out int id) || !_targets.TryGetValue(id, out object target) || !(target is T control))
            {
                Invalid($"no {(typeof(T) == typeof(InputView) ? "Entry or Editor" : typeof(T).Name)} with id \"{idText}\"");
                return null;
            }
            // A read-only Entry or Editor is refused here as if it were disabled, where Android
            // would still let it take focus.
            if (!control.IsEnabled || control is InputView { IsReadOnly: true })
            {
                Invalid($"{typeof(T).Name} {id} is disabled");
                return null;
            }
            return control;
        }

        void Tap(string arg)
        {
            object target = int.TryParse(arg, out int id) && _targets.TryGetValue(id, out object byId) ? byId
                : _named.FirstOrDefault(n => n.Text == arg).Target ?? _named.FirstOrDefault(n => string.Equals(n.Text, arg, StringComparison.OrdinalIgnoreCase)).Target;
            switch (target)
            {
                case Button b when b.IsEnabled:
                    ((IButtonController)b).SendClicked();
                    break;
                case ToolbarItem item when item.IsEnabled:
                    ((IMenuItemController)item).Activate();
                    break;
                case RowRef row when row.Cell.IsEnabled:
                    ((IListViewController)row.List).NotifyRowTapped(row.Index, row.Cell);
                    break;
                case View v when HasTap(v):
                    foreach (var tap in v.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                        tap.SendTapped(v);
                    break;
                default:
                    Invalid(target == null ? $"nothing to tap: \"{arg}\"" : $"\"{arg}\" is disabled or cannot be tapped");
                    break;
            }
        }

        /// <summary>
        /// Answers the newest dialog with a button's text (an alert or action sheet) or the text
        /// to enter (a prompt); null presses its Cancel.
        /// </summary>
        void Answer(string text)
        {
            if (_dialogs.Count == 0)
            {
                Invalid("no dialog is open");
                return;
            }
            object dialog = _dialogs[_dialogs.Count - 1];
            bool Is(string button) => button != null && string.Equals(text.Trim(), button.Trim(), StringComparison.OrdinalIgnoreCase);
            switch (dialog)
            {
                case AlertArguments a:
                    if (text != null && !Is(a.Accept) && !Is(a.Cancel))
                    {
                        Invalid($"the alert has no button \"{text}\"");
                        return;
                    }
                    _dialogs.Remove(dialog);
                    a.SetResult(text != null && Is(a.Accept));
                    break;
                case ActionSheetArguments s:
                    string button = text == null ? s.Cancel : s.Buttons.Append(s.Destruction).Append(s.Cancel).FirstOrDefault(Is);
                    if (text != null && button == null)
                    {
                        Invalid($"the action sheet has no button \"{text}\"");
                        return;
                    }
                    _dialogs.Remove(dialog);
                    s.SetResult(button);
                    break;
                case PromptArguments p:
                    _dialogs.Remove(dialog);
                    p.SetResult(text);
                    break;
            }
        }

        /// <summary>
        /// The back button: cancels an open dialog, else goes to the page (which pops), else pops a
        /// modal page.
        /// </summary>
        void Back()
        {
            if (_dialogs.Count > 0)
                Answer(null);
            else if (_shown.Count > 0 && !_shown[0].SendBackButtonPressed())
            {
                if (_app.NavigationProxy.ModalStack.Count > 0)
                    _ = _app.NavigationProxy.PopModalAsync();
                else
                    Console.WriteLine("[note] back on the start page would close the app; ignored");
            }
        }
        #endregion
    }
}
