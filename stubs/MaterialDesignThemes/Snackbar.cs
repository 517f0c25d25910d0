// Stand-in for MaterialDesignThemes' Snackbar and SnackbarMessageQueue (the package is not served
// here), with only the members the suite calls. The snackbar shows the queued messages one after
// another, each with its action button, for three seconds or until the button is pressed.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace MaterialDesignThemes.Wpf
{
    public class SnackbarMessageQueue
    {
        private readonly Queue<SnackbarMessage> messages = new Queue<SnackbarMessage>();

        /// <summary>
        /// Raised on the thread that enqueued.
        /// </summary>
        internal event Action Enqueued;

        public void Enqueue(object content, object actionContent, Action actionHandler)
        {
            lock (messages)
                messages.Enqueue(new SnackbarMessage { Content = content, ActionContent = actionContent, ActionHandler = actionHandler });
            Enqueued?.Invoke();
        }

        internal SnackbarMessage Dequeue()
        {
            lock (messages)
                return messages.Count > 0 ? messages.Dequeue() : null;
        }
    }

    class SnackbarMessage
    {
        public object Content { get; set; }
        public object ActionContent { get; set; }
        public Action ActionHandler { get; set; }
    }

    public class Snackbar : Border
    {
        public static readonly DependencyProperty MessageQueueProperty = DependencyProperty.Register(
            nameof(MessageQueue), typeof(SnackbarMessageQueue), typeof(Snackbar),
            new PropertyMetadata(null, (d, e) => ((Snackbar)d).OnMessageQueueChanged((SnackbarMessageQueue)e.OldValue, (SnackbarMessageQueue)e.NewValue)));

        private readonly TextBlock message = new TextBlock { Foreground = Brushes.White, VerticalAlignment = VerticalAlignment.Center };
        private readonly Button action = new Button { Margin = new Thickness(16, 0, 0, 0) };
        /// <summary>
        /// Here the three seconds run even while the mouse is over the snackbar; the library's
        /// queue holds a message's time while the pointer stays on it.
        /// </summary>
        private readonly DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(3) };
        private Action actionHandler;

        public Snackbar()
        {
            Background = new SolidColorBrush(Color.FromRgb(0x32, 0x32, 0x32));
            Padding = new Thickness(16, 8, 8, 8);
            Visibility = Visibility.Collapsed;
            var panel = new DockPanel();
            DockPanel.SetDock(action, Dock.Right);
            panel.Children.Add(action);
            panel.Children.Add(message);
            Child = panel;
            action.Click += (s, e) =>
            {
                actionHandler?.Invoke();
                ShowNext();
            };
            timer.Tick += (s, e) => ShowNext();
        }

        public SnackbarMessageQueue MessageQueue
        {
            get => (SnackbarMessageQueue)GetValue(MessageQueueProperty);
            set => SetValue(MessageQueueProperty, value);
        }

        private void OnMessageQueueChanged(SnackbarMessageQueue oldQueue, SnackbarMessageQueue newQueue)
        {
            if (oldQueue != null)
                oldQueue.Enqueued -= OnEnqueued;
            if (newQueue != null)
                newQueue.Enqueued += OnEnqueued;
            OnEnqueued();
        }

        private void OnEnqueued() => Dispatcher.BeginInvoke(new Action(() =>
        {
            if (Visibility != Visibility.Visible)
                ShowNext();
        }));

        /// <summary>
        /// Shows the next queued message, or hides the snackbar when there is none.
        /// </summary>
        private void ShowNext()
        {
            timer.Stop();
            var next = MessageQueue?.Dequeue();
            Visibility = next == null ? Visibility.Collapsed : Visibility.Visible;
            if (next == null)
                return;
            message.Text = next.Content?.ToString();
            action.Content = next.ActionContent;
            actionHandler = next.ActionHandler;
            timer.Start();
        }
    }
}
