/*
 * Builds a warning dialog in code. Its text block binds to the whole DataContext, since the
 * Binding has no path. The buttons are docked at the bottom and the text sits in a scroll viewer.
 * Update sets DialogResult to true, which closes a window shown with ShowDialog; Cancel, marked
 * IsCancel, closes it with a false result.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace BelviLix.Plugins.Application.Views
{
    /// <summary>
    /// Shows its DataContext text; Update closes it with DialogResult true.
    /// </summary>
    public class WarningView : Window
    {
        public WarningView()
        {
            Title = "Warnings";
            Width = 520;
            // The width stays fixed while the height follows the text, up to the scroll viewer's
            // 500 px cap.
            SizeToContent = SizeToContent.Height;

            TextBlock text = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(10) };
            text.SetBinding(TextBlock.TextProperty, new Binding());

            UpdateButton = new Button { Content = "Update", IsDefault = true, MinWidth = 80, Margin = new Thickness(5) };
            // Setting DialogResult works only when the window was opened with ShowDialog; WPF
            // throws otherwise.
            UpdateButton.Click += (sender, e) => DialogResult = true;
            CancelButton = new Button { Content = "Cancel", IsCancel = true, MinWidth = 80, Margin = new Thickness(5) };

            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(UpdateButton);
            buttons.Children.Add(CancelButton);

            DockPanel content = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Bottom);
            // The buttons must be added before the scroll viewer, because a DockPanel's last child
            // fills the space that is left.
            content.Children.Add(buttons);
            content.Children.Add(new ScrollViewer { Content = text, MaxHeight = 500 });
            Content = content;
        }

        public Button UpdateButton { get; private set; }

        public Button CancelButton { get; private set; }
    }
}
