// Stand-in for the Android renderers and the phone's display: draws the app's pages as plain text and turns typed commands into touches.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Acr.UserDialogs;
using Plugin.Connectivity;
using Plugin.Geolocator;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Android.Screen
{
    internal sealed class Display
    {
        readonly List<object> dialogs = new List<object>();
        readonly List<Target> targets = new List<Target>();
        readonly ConditionalWeakTable<VisualElement, object> renderers = new ConditionalWeakTable<VisualElement, object>();
        Page shownRoot;
        Page shownLeaf;
        string note;
        Exception error;

        public MainLoop Loop { get; private set; }

        class Target
        {
            public object Item;
            public ListView List;
            public int Row;
        }

        public void Open(Type activityType)
        {
            Loop = new MainLoop();
            MainLoop.Instance = Loop;
            Loop.OnError = Crash;
            Loop.AfterWork = UpdateShown;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, arguments) => AddDialog(arguments));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, arguments) => AddDialog(arguments));
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (page, arguments) => AddDialog(arguments));
            Loop.Invoke(() =>
            {
                var activity = (Android.App.Activity)Activator.CreateInstance(activityType);
                activity.OnCreate(null);
                activity.OnStart();
            }, Phone.Cap);
        }

        public void Close()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            MessagingCenter.Unsubscribe<Page, PromptArguments>(this, Page.PromptSignalName);
            try
            {
                // Each pop is posted to the loop; the second call returns once they have run.
                Loop.Invoke(() =>
                {
                    foreach (PopupPage popup in PopupNavigation.PopupStack)
                        PopupNavigation.PopAsync(false);
                }, TimeSpan.FromSeconds(5));
                Loop.Invoke(() => UserDialogs.LoadingTitle = null, TimeSpan.FromSeconds(5));
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("phone: closing the app: " + e.Message);
            }
            Loop.Stop();
        }

        void Crash(Exception e)
        {
            error = e;
            Console.Error.WriteLine("phone: the app threw: " + e);
        }

        void AddDialog(object arguments)
        {
            lock (dialogs)
                dialogs.Add(arguments);
        }

        object TopDialog
        {
            get
            {
                lock (dialogs)
                    return dialogs.LastOrDefault();
            }
        }

        void RemoveDialog(object arguments)
        {
            lock (dialogs)
                dialogs.Remove(arguments);
        }

        /// <summary>
        /// Waits until the loop has been quiet and no started work is pending (or a dialog waits for an answer), at most Phone.Cap.
        /// </summary>
        public void WaitIdle()
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            while (watch.Elapsed < Phone.Cap)
            {
                if (Loop.IsQuiet(Phone.QuietMilliseconds) && (TopDialog != null || (Loop.Operations == 0 && HttpWatch.InFlight == 0)))
                    return;
                Thread.Sleep(20);
            }
        }

        static Page Leaf(Page page)
        {
            while (page is IPageContainer<Page> container && container.CurrentPage != null && container.CurrentPage != page)
                page = container.CurrentPage;
            return page;
        }

        static Page Root()
        {
            Page main = Application.Current?.MainPage;
            if (main == null)
                return null;
            return main.Navigation.ModalStack.LastOrDefault() ?? main;
        }

        /// <summary>
        /// Sends Disappearing to the page that left the screen and Appearing to the one now shown, as the renderers do.
        /// </summary>
        void UpdateShown()
        {
            foreach (PopupPage popup in PopupNavigation.PopupStack)
                EnablePlatform(popup);
            for (int i = 0; i < 10; i++)
            {
                Page root = Root();
                if (root == null)
                    return;
                Page leaf = Leaf(root);
                for (Page page = root; page != leaf; page = ((IPageContainer<Page>)page).CurrentPage)
                    EnablePlatform(page);
                EnablePlatform(leaf);
                if (root == shownRoot && leaf == shownLeaf)
                    return;
                Page oldRoot = shownRoot;
                Page oldLeaf = shownLeaf;
                shownRoot = root;
                shownLeaf = leaf;
                if (root != oldRoot)
                {
                    oldRoot?.SendDisappearing();
                    root.SendAppearing();
                }
                else
                {
                    oldLeaf?.SendDisappearing();
                    leaf.SendAppearing();
                }
            }
        }

        /// <summary>
        /// Marks a shown page as having its renderer, as the real platform does; a page holds its alerts until then.
        /// </summary>
        static void EnablePlatform(Page page)
        {
            page.IsPlatformEnabled = true;
        }

        public string Render()
        {
            targets.Clear();
            var lines = new List<string>();
            Page root = Root();
            if (root == null)
            {
                lines.Add("(no app on screen)");
            }
            else
            {
                Page leaf = Leaf(root);
                PopupPage popup = PopupNavigation.PopupStack.LastOrDefault();
                object dialog = TopDialog;
                bool numbered = popup == null && dialog == null;
                lines.Add("== " + leaf.Title + " ==" + (leaf.IsBusy ? " (busy)" : ""));
                var toolbar = leaf.ToolbarItems.Select(item => Number(item, numbered) + item.Text).ToList();
                if (toolbar.Count > 0)
                    lines.Add("Toolbar: " + string.Join(" | ", toolbar));
                if (leaf is ContentPage content)
                    Walk(content.Content, lines, numbered);
                if (popup != null)
                {
                    lines.Add("-- popup --");
                    Walk(popup.Content, lines, dialog == null);
                }
                if (dialog != null)
                {
                    lines.Add("-- dialog --");
                    RenderDialog(dialog, lines);
                }
            }
            string loading = UserDialogs.LoadingTitle;
            if (loading != null)
                lines.Add("-- loading: " + loading + " --");
            if (note != null)
                lines.Add("?? " + note);
            if (error != null)
                lines.Add("!! " + error.GetType().Name + ": " + error.Message);
            return string.Join(Environment.NewLine, lines) + Environment.NewLine;
        }

        string Number(object item, bool numbered, ListView list = null, int row = 0)
        {
            if (!numbered)
                return "";
            targets.Add(new Target { Item = item, List = list, Row = row });
            return "[" + targets.Count + "] ";
        }

        static bool Tappable(View view)
        {
            return view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();
        }

        void Walk(View view, List<string> pieces, bool numbered)
        {
            if (view == null || !view.IsVisible)
                return;
            CreateRenderer(view);
            if (Tappable(view) && !(view is Button))
            {
                string number = Number(view, numbered);
                var inner = new List<string>();
                Content(view, inner, numbered);
                pieces.Add(number + string.Join(" | ", inner));
                return;
            }
            Content(view, pieces, numbered);
        }

        /// <summary>
        /// Makes the renderer an app exports for a view the first time the view is shown.
        /// </summary>
        void CreateRenderer(View view)
        {
            if (renderers.TryGetValue(view, out _))
                return;
            // Only views whose type has an exported renderer get one, and every other view gets a
            // plain placeholder; Android gives each view a default renderer.
            IVisualElementRenderer renderer = Registrar.Registered.GetHandlerType(view.GetType()) == null ? null : Registrar.Registered.GetHandlerForObject<IVisualElementRenderer>(view);
            renderers.Add(view, renderer ?? new object());
            renderer?.SetElement(view);
        }

        void Content(View view, List<string> pieces, bool numbered)
        {
            switch (view)
            {
                case Label label:
                    string text = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(span => span.Text)) : label.Text;
                    if (!string.IsNullOrEmpty(text))
                        pieces.Add(text.All(c => c >= '\uE000' && c <= '\uF8FF') ? "<icon " + string.Join(" ", text.Select(c => ((int)c).ToString("x"))) + ">" : text);
                    break;
                case Entry entry:
                    pieces.Add(Number(entry, numbered) + entry.Placeholder + ": " + (entry.IsPassword ? new string('*', (entry.Text ?? "").Length) : entry.Text));
                    break;
                case Editor editor:
                    pieces.Add(Number(editor, numbered) + editor.Placeholder + ": " + editor.Text);
                    break;
                case Button button:
                    pieces.Add(Number(button, numbered) + "(" + button.Text + ")" + (button.IsEnabled ? "" : " disabled"));
                    break;
                case Picker picker:
                    string selected = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "";
                    pieces.Add(Number(picker, numbered) + picker.Title + ": " + selected + "  <" + string.Join("; ", picker.Items.Select((item, i) => (i + 1) + " " + item)) + ">");
                    break;
                case Switch toggle:
                    pieces.Add(Number(toggle, numbered) + "switch " + (toggle.IsToggled ? "on" : "off"));
                    break;
                case Image image:
                    if (image.Source != null)
                        pieces.Add("<" + SourceName(image.Source) + ">");
                    break;
                case WebView web:
                    if (web.Source is HtmlWebViewSource html)
                        pieces.Add(Regex.Replace(WebUtility.HtmlDecode(Regex.Replace(html.Html ?? "", "<[^>]*>", " ")), @"\s+", " ").Trim());
                    else if (web.Source is UrlWebViewSource url)
                        pieces.Add("<web " + url.Url + ">");
                    break;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                        pieces.Add("(busy)");
                    break;
                case ListView list:
                    Rows(list, pieces, numbered);
                    break;
                case ScrollView scroll:
                    Walk(scroll.Content, pieces, numbered);
                    break;
                case ContentView contentView:
                    Walk(contentView.Content, pieces, numbered);
                    break;
                case Layout<View> layout:
                    foreach (View child in layout.Children)
                        Walk(child, pieces, numbered);
                    break;
            }
        }

        static string SourceName(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file:
                    return file.File;
                case UriImageSource uri:
                    return uri.Uri?.ToString();
                default:
                    return "image";
            }
        }

        void Rows(ListView list, List<string> pieces, bool numbered)
        {
            var controller = (IListViewController)list;
            if (controller.HeaderElement is View header)
                Walk(header, pieces, numbered);
            else if (list.Header is string headerText)
                pieces.Add(headerText);
            var cells = list.TemplatedItems;
            for (int i = 0; i < cells.Count; i++)
            {
                Cell cell = cells[i];
                // A row whose view takes taps itself gives the touch to that view, not to the list.
                if (cell is ViewCell tappedCell && tappedCell.View != null && tappedCell.View.IsVisible && Tappable(tappedCell.View))
                {
                    Walk(tappedCell.View, pieces, numbered);
                    continue;
                }
                string number = Number(cell, numbered, list, i);
                var inner = new List<string>();
                switch (cell)
                {
                    case ViewCell viewCell:
                        Walk(viewCell.View, inner, numbered);
                        break;
                    case TextCell textCell:
                        inner.Add(textCell.Text);
                        if (!string.IsNullOrEmpty(textCell.Detail))
                            inner.Add(textCell.Detail);
                        break;
                }
                pieces.Add(number + string.Join(" | ", inner));
            }
            if (list.IsRefreshing)
                pieces.Add("(refreshing)");
            if (controller.FooterElement is View footer)
                Walk(footer, pieces, numbered);
            else if (list.Footer is string footerText)
                pieces.Add(footerText);
        }

        static List<KeyValuePair<string, Action>> DialogButtons(object dialog)
        {
            var buttons = new List<KeyValuePair<string, Action>>();
            switch (dialog)
            {
                case AlertArguments alert:
                    if (alert.Accept != null)
                        buttons.Add(new KeyValuePair<string, Action>(alert.Accept, () => alert.SetResult(true)));
                    if (alert.Cancel != null)
                        buttons.Add(new KeyValuePair<string, Action>(alert.Cancel, () => alert.SetResult(false)));
                    break;
                case ActionSheetArguments sheet:
                    if (sheet.Destruction != null)
                        buttons.Add(new KeyValuePair<string, Action>(sheet.Destruction, () => sheet.SetResult(sheet.Destruction)));
                    foreach (string text in sheet.Buttons ?? Enumerable.Empty<string>())
                        buttons.Add(new KeyValuePair<string, Action>(text, () => sheet.SetResult(text)));
                    if (sheet.Cancel != null)
                        buttons.Add(new KeyValuePair<string, Action>(sheet.Cancel, () => sheet.SetResult(sheet.Cancel)));
                    break;
                case PromptArguments prompt:
                    buttons.Add(new KeyValuePair<string, Action>(prompt.Accept, () => prompt.SetResult(prompt.InitialValue ?? "")));
                    buttons.Add(new KeyValuePair<string, Action>(prompt.Cancel, () => prompt.SetResult(null)));
                    break;
            }
            return buttons;
        }

        void RenderDialog(object dialog, List<string> lines)
        {
            switch (dialog)
            {
                case AlertArguments alert:
                    Add(lines, alert.Title);
                    Add(lines, alert.Message);
                    break;
                case ActionSheetArguments sheet:
                    Add(lines, sheet.Title);
                    break;
                case PromptArguments prompt:
                    Add(lines, prompt.Title);
                    Add(lines, prompt.Message);
                    lines.Add("(type the answer" + (string.IsNullOrEmpty(prompt.Placeholder) ? "" : ": " + prompt.Placeholder) + ")");
                    break;
            }
            lines.Add(string.Join("  ", DialogButtons(dialog).Select(button => Number(button.Value, true) + "(" + button.Key + ")")));
        }

        static void Add(List<string> lines, string text)
        {
            if (!string.IsNullOrEmpty(text))
                lines.Add(text);
        }

        /// <summary>
        /// Runs one typed command on the main loop.
        /// </summary>
        public void Command(string command)
        {
            note = null;
            error = null;
            command = command.Trim();
            try
            {
                string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (command.Length == 0)
                    return;
                if (words[0] == "gps" && words.Length == 3)
                {
                    CrossGeolocator.SetPosition(double.Parse(words[1], CultureInfo.InvariantCulture), double.Parse(words[2], CultureInfo.InvariantCulture));
                    return;
                }
                if (command == "offline" || command == "online")
                {
                    CrossConnectivity.Current.IsConnected = command == "online";
                    return;
                }
                Render();
                object dialog = TopDialog;
                if (dialog != null)
                {
                    Answer(dialog, command);
                    return;
                }
                if (command == "back")
                {
                    Back();
                    return;
                }
                if (command == "refresh")
                {
                    Refresh();
                    return;
                }
                int space = command.IndexOf(' ');
                if (!int.TryParse(space < 0 ? command : command.Substring(0, space), out int number) || number < 1 || number > targets.Count)
                {
                    note = "no such command or item: " + command;
                    return;
                }
                Touch(targets[number - 1], space < 0 ? null : command.Substring(space + 1));
            }
            catch (Exception e)
            {
                Crash(e);
            }
        }

        void Answer(object dialog, string command)
        {
            var buttons = DialogButtons(dialog);
            Action action;
            if (int.TryParse(command, out int number) && number >= 1 && number <= buttons.Count)
                action = buttons[number - 1].Value;
            else if (command == "cancel" || command == "back")
                action = buttons.Last().Value;
            else if (dialog is PromptArguments prompt)
                action = () => prompt.SetResult(command);
            else
            {
                note = "press a button of the dialog";
                return;
            }
            RemoveDialog(dialog);
            action();
        }

        /// <summary>
        /// The back key: the top popup first, else the app's page (a NavigationPage pops itself).
        /// </summary>
        void Back()
        {
            PopupPage popup = PopupNavigation.PopupStack.LastOrDefault();
            if (popup != null)
            {
                if (!popup.SendBackButtonPressed())
                    PopupNavigation.PopAsync();
                return;
            }
            Page main = Application.Current?.MainPage;
            if (main == null)
                return;
            if (main.Navigation.ModalStack.Count > 0)
            {
                if (!main.Navigation.ModalStack.Last().SendBackButtonPressed())
                    main.Navigation.PopModalAsync();
                return;
            }
            // At the first page Android would close the activity; here the app stays on screen and
            // only a note is shown.
            if (!main.SendBackButtonPressed())
                note = "the app is at its first page";
        }

        void Refresh()
        {
            ListView list = targets.Select(target => target.List).FirstOrDefault(l => l != null && l.IsPullToRefreshEnabled && l.IsEnabled);
            if (list == null)
                list = FindRefreshable();
            if (list == null)
                note = "no list to refresh here";
            else
                list.BeginRefresh();
        }

        ListView FindRefreshable()
        {
            object top = (object)PopupNavigation.PopupStack.LastOrDefault() ?? Leaf(Root());
            var views = new Stack<View>();
            if (top is ContentPage page && page.Content != null)
                views.Push(page.Content);
            while (views.Count > 0)
            {
                View view = views.Pop();
                if (!view.IsVisible)
                    continue;
                if (view is ListView list && list.IsPullToRefreshEnabled)
                    return list;
                if (view is ScrollView scroll && scroll.Content != null)
                    views.Push(scroll.Content);
                else if (view is ContentView contentView && contentView.Content != null)
                    views.Push(contentView.Content);
                else if (view is Layout<View> layout)
                    foreach (View child in layout.Children.Reverse())
                        views.Push(child);
            }
            return null;
        }

        void Touch(Target target, string argument)
        {
            if (target.Item is VisualElement element && !element.IsEnabled)
            {
                note = "that item is disabled";
                return;
            }
            switch (target.Item)
            {
                case Entry entry:
                    if (argument == null)
                        return;
                    // Typed as a keyboard types: the old text is cleared, then a key at a time.
                    if (!string.IsNullOrEmpty(entry.Text))
                        entry.Text = "";
                    foreach (char key in argument)
                        entry.Text += key;
                    // Completed is raised after each typed command, where Android raises it only
                    // when the keyboard's done key is pressed.
                    entry.SendCompleted();
                    break;
                case Editor editor:
                    if (argument == null)
                        return;
                    // The whole text is set in one step and Completed follows at once, where on
                    // Android an Editor raises Completed when it loses focus.
                    editor.Text = argument;
                    editor.SendCompleted();
                    break;
                case Picker picker:
                    if (!int.TryParse(argument, out int choice) || choice < 1 || choice > picker.Items.Count)
                    {
                        note = "choose with: N K (K from 1 to " + picker.Items.Count + ")";
                        return;
                    }
                    // The index is set directly, without the choice dialog Android opens for a
                    // picker.
                    picker.SelectedIndex = choice - 1;
                    break;
                case Switch toggle:
                    toggle.IsToggled = !toggle.IsToggled;
                    break;
                case Button button:
                    button.SendClicked();
                    break;
                case ToolbarItem item:
                    ((IMenuItemController)item).Activate();
                    break;
                case Cell cell:
                    target.List.NotifyRowTapped(target.Row, cell);
                    break;
                case View view:
                    for (Element current = view; current != null; current = current.Parent)
                    {
                        if (current is View tapped && Tappable(tapped))
                        {
                            foreach (TapGestureRecognizer tap in tapped.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                                tap.SendTapped(tapped);
                            break;
                        }
                    }
                    break;
            }
        }
    }
}
