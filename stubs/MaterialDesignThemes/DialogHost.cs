// Stand-in for MaterialDesignThemes' DialogHost (the package is not served here), with only the
// members the suite calls. A DialogHost holds a window's content; Show lays a dialog over the host
// with that Identifier, disabling the host's other content until it closes, and completes with the
// parameter of the CloseDialogCommand that closes it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace MaterialDesignThemes.Wpf
{
    public class DialogHost : Grid
    {
        private static readonly List<DialogHost> loadedHosts = new List<DialogHost>();

        public static readonly DependencyProperty IdentifierProperty =
            DependencyProperty.Register(nameof(Identifier), typeof(object), typeof(DialogHost));

        /// <summary>
        /// Closes the open dialog of the host it is raised in; its parameter is the dialog's result.
        /// </summary>
        public static RoutedCommand CloseDialogCommand { get; } = new RoutedCommand();

        private Border overlay;
        private TaskCompletionSource<object> result;

        public DialogHost()
        {
            Loaded += (s, e) => loadedHosts.Add(this);
            Unloaded += (s, e) => loadedHosts.Remove(this);
            CommandBindings.Add(new CommandBinding(CloseDialogCommand, (s, e) => Close(e.Parameter)));
        }

        public object Identifier
        {
            get => GetValue(IdentifierProperty);
            set => SetValue(IdentifierProperty, value);
        }

        public static Task<object> Show(object content, object dialogIdentifier)
        {
            var host = loadedHosts.FirstOrDefault(x => Equals(x.Identifier, dialogIdentifier))
                ?? throw new InvalidOperationException($"No loaded DialogHost has the Identifier {dialogIdentifier}.");
            return host.Open(content);
        }

        private Task<object> Open(object content)
        {
            if (overlay != null)
                throw new InvalidOperationException("The DialogHost already shows a dialog.");
            overlay = new Border
            {
                Background = new SolidColorBrush(Color.FromArgb(0x80, 0, 0, 0)),
                Child = new Border
                {
                    Background = Brushes.White,
                    Padding = new Thickness(16),
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    Child = new ContentControl { Content = content },
                },
            };
            // As under a modal dialog, the host's other content takes no input while the dialog is open.
            foreach (UIElement child in Children)
                child.IsEnabled = false;
            SetRowSpan(overlay, Math.Max(1, RowDefinitions.Count));
            SetColumnSpan(overlay, Math.Max(1, ColumnDefinitions.Count));
            Children.Add(overlay);
            result = new TaskCompletionSource<object>();
            return result.Task;
        }

        private void Close(object parameter)
        {
            if (overlay == null)
                return;
            Children.Remove(overlay);
            overlay = null;
            foreach (UIElement child in Children)
                child.IsEnabled = true;
            result.SetResult(parameter);
        }
    }
}
