// Stand-in for what the user sees on the device's screen: the shown Forms page read as lines of
// text, each line knowing what a touch on it does (see Screen).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xamarin.Forms.Platform.Android
{
    public static partial class Screen
    {
        /// <summary>A line of the screen: what it shows, the element, the names it goes by, what a tap does.</summary>
        private sealed class Line
        {
            public string Text;
            public Element Element;
            public List<string> Names = new List<string>();
            public List<(string name, Func<bool> tap)> Targets = new List<(string, Func<bool>)>();
            public List<Line> Parts = new List<Line>();
        }

        private sealed class Reader
        {
            public readonly List<Line> Lines = new List<Line>();
            private string _lastLabel;

            public void Page(Page page)
            {
                if (page == null) return;
                if (!string.IsNullOrEmpty(page.Title)) Lines.Add(new Line { Text = "# " + page.Title, Element = page });
                for (Element container = page; container != null; container = container.Parent)
                {
                    if (!(container is Page owner)) continue;
                    foreach (var item in owner.ToolbarItems)
                    {
                        var line = new Line { Text = "[toolbar " + item.Text + "]", Element = item };
                        line.Targets.Add((item.Text, () => { ((IMenuItemController)item).Activate(); return true; }));
                        Lines.Add(line);
                    }
                }
                if (page is ContentPage content) Walk(content.Content, Lines, null);
            }

            // Walks the view tree in order; inheritedTap is what a touch here does when the view itself takes none.
            private void Walk(Element element, List<Line> lines, Func<bool> inheritedTap)
            {
                if (element == null || (element is VisualElement visual && !visual.IsVisible)) return;
                var tap = Gestures(element) ?? inheritedTap;
                var line = Describe(element, tap);
                if (line != null)
                {
                    lines.Add(line);
                    if (element is Label || element is ListView) return;
                }
                foreach (var child in ((IElementController)element).LogicalChildren)
                {
                    Walk(child, lines, tap);
                }
            }

            private static Func<bool> Gestures(Element element)
            {
                var view = element as View;
                var recognizers = view?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                if (recognizers == null || recognizers.Count == 0) return null;
                return () =>
                {
                    foreach (var recognizer in recognizers) recognizer.SendTapped(view);
                    return true;
                };
            }

            private Line Describe(Element element, Func<bool> tap)
            {
                var line = new Line { Element = element };
                switch (element)
                {
                    case Label label:
                        var spans = label.FormattedText?.Spans;
                        var text = spans != null ? string.Concat(spans.Select(s => s.Text)) : label.Text;
                        if (string.IsNullOrWhiteSpace(text)) return null;
                        _lastLabel = text.Trim();
                        line.Text = text;
                        foreach (var span in spans ?? Enumerable.Empty<Span>())
                        {
                            var recognizers = span.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                            if (recognizers.Count > 0) line.Targets.Add((span.Text, () => { recognizers.ForEach(r => r.SendTapped(label)); return true; }));
                        }
                        line.Targets.Add((text, tap));
                        return line;
                    case Button button:
                        line.Text = "[" + button.Text + "]" + (button.IsEnabled ? string.Empty : " (disabled)");
                        line.Targets.Add((button.Text, () => { if (!button.IsEnabled) return false; button.SendClicked(); return true; }));
                        return line;
                    case InputView input:
                        var shown = input is Entry entry && entry.IsPassword ? new string('*', (input.Text ?? string.Empty).Length) : input.Text;
                        var name = First(input.Placeholder, input.StyleId, _lastLabel);
                        line.Text = "[" + (input is Editor ? "editor " : "entry ") + name + ": " + shown + "]";
                        line.Names.AddRange(new[] { input.Placeholder, input.StyleId, _lastLabel });
                        line.Targets.Add((name, tap));
                        return line;
                    case Switch toggle:
                        line.Text = "[switch " + First(_lastLabel, toggle.StyleId) + ": " + (toggle.IsToggled ? "on" : "off") + "]";
                        line.Names.AddRange(new[] { _lastLabel, toggle.StyleId });
                        return line;
                    case Picker picker:
                        var selected = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : string.Empty;
                        line.Text = "[picker " + First(picker.Title, _lastLabel, picker.StyleId) + ": " + selected + " (" + string.Join(", ", picker.Items) + ")]";
                        line.Names.AddRange(picker.Items);
                        return line;
                    case ProgressBar progress:
                        line.Text = "[progress " + Math.Round(progress.Progress * 100) + "%]";
                        return line;
                    case ActivityIndicator indicator:
                        if (!indicator.IsRunning) return null;
                        line.Text = "[busy]";
                        return line;
                    case ListView list:
                        line.Text = null;
                        Rows(list, line);
                        return line;
                }
                var source = element.GetType().GetProperties().FirstOrDefault(p => p.Name == "Source" && typeof(ImageSource).IsAssignableFrom(p.PropertyType))?.GetValue(element) as ImageSource;
                if (source != null)
                {
                    var file = (source as UriImageSource)?.Uri?.ToString() ?? (source as FileImageSource)?.File;
                    line.Text = "[image " + file + "]";
                    line.Targets.Add((file, tap));
                    return line;
                }
                if (element is VisualElement visual && Presenter.RendererOf(visual) is IRenderer renderer)
                {
                    var name = element.GetType().Name;
                    line.Text = "[" + name + (renderer.State == null ? string.Empty : " " + renderer.State) + "]";
                    line.Targets.Add((name, () => renderer.Click() || (tap?.Invoke() ?? false)));
                    return line;
                }
                return null;
            }

            // The list's header, rows from the real item template (or cells) and footer.
            private void Rows(ListView list, Line line)
            {
                if (list.HeaderElement != null) Walk(list.HeaderElement, line.Parts, null);
                var cells = list.TemplatedItems;
                for (int index = 0; index < cells.Count; index++)
                {
                    var cell = cells[index];
                    int row = index;
                    Func<bool> tap = () =>
                    {
                        if (!cell.IsEnabled) return false;
                        list.NotifyRowTapped(row, cell);
                        return true;
                    };
                    var parts = new List<Line>();
                    switch (cell)
                    {
                        case SwitchCell switchCell:
                            parts.Add(new Line { Text = "[switch " + switchCell.Text + ": " + (switchCell.On ? "on" : "off") + "]", Element = switchCell, Names = { switchCell.Text } });
                            break;
                        case EntryCell entryCell:
                            parts.Add(new Line { Text = "[entry " + First(entryCell.Label, entryCell.Placeholder) + ": " + entryCell.Text + "]", Element = entryCell, Names = { entryCell.Label, entryCell.Placeholder } });
                            break;
                        case TextCell textCell:
                            if (cell is ImageCell imageCell && imageCell.ImageSource != null)
                            {
                                parts.Add(new Line { Text = "[image " + ((imageCell.ImageSource as UriImageSource)?.Uri?.ToString() ?? (imageCell.ImageSource as FileImageSource)?.File) + "]" });
                            }
                            foreach (var text in new[] { textCell.Text, textCell.Detail }.Where(t => !string.IsNullOrEmpty(t)))
                            {
                                parts.Add(new Line { Text = text });
                            }
                            break;
                        case ViewCell viewCell:
                            Walk(viewCell.View, parts, tap);
                            break;
                    }
                    // The row's context actions (a long press shows them): "[Edit]", tapped by their text.
                    foreach (var action in cell.ContextActions)
                    {
                        parts.Add(new Line { Text = "[" + action.Text + "]", Element = action, Targets = { (action.Text, () => { ((IMenuItemController)action).Activate(); return true; }) } });
                    }
                    var rowLine = new Line { Text = "- " + string.Join(" | ", parts.Select(p => p.Text)), Element = cell, Parts = parts };
                    foreach (var part in parts)
                    {
                        rowLine.Targets.AddRange(part.Targets.Where(t => t.tap != null));
                        rowLine.Targets.Add((part.Text, tap));
                    }
                    line.Parts.Add(rowLine);
                }
                if (list.FooterElement != null) Walk(list.FooterElement, line.Parts, null);
            }
        }

        private static string First(params string[] names) => names.FirstOrDefault(n => !string.IsNullOrWhiteSpace(n)) ?? string.Empty;

        private static IEnumerable<Line> All(IEnumerable<Line> lines)
        {
            foreach (var line in lines)
            {
                yield return line;
                foreach (var part in All(line.Parts)) yield return part;
            }
        }

        private static void Print(IEnumerable<Line> lines, System.Text.StringBuilder text)
        {
            foreach (var line in lines)
            {
                if (line.Text != null) text.AppendLine(line.Text);
                else Print(line.Parts, text);
            }
        }

        /// <summary>The first of the items whose name equals the text (ignoring case), else the first that contains it.</summary>
        private static T Find<T>(IEnumerable<T> items, Func<T, IEnumerable<string>> names, string text)
        {
            var wanted = (text ?? string.Empty).Trim();
            var list = items.ToList();
            var exact = list.Where(item => names(item).Any(n => n != null && string.Equals(n.Trim(), wanted, StringComparison.OrdinalIgnoreCase)));
            var partial = list.Where(item => names(item).Any(n => n != null && n.IndexOf(wanted, StringComparison.OrdinalIgnoreCase) >= 0));
            return exact.Concat(partial).FirstOrDefault();
        }
    }
}
