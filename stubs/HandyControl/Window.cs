// Stand-in for HandyControl's Window (the HandyControl package is not served here): a plain
// System.Windows.Window that shows NonClientAreaContent as a strip above its content.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Markup;

[assembly: XmlnsDefinition("https://handyorg.github.io/handycontrol", "HandyControl.Controls")]

namespace HandyControl.Controls
{
    public class Window : System.Windows.Window
    {
        public static readonly DependencyProperty NonClientAreaContentProperty =
            DependencyProperty.Register(nameof(NonClientAreaContent), typeof(object), typeof(Window));

        public object NonClientAreaContent
        {
            get => GetValue(NonClientAreaContentProperty);
            set => SetValue(NonClientAreaContentProperty, value);
        }

        public Window()
        {
            var strip = new FrameworkElementFactory(typeof(ContentPresenter));
            strip.SetValue(DockPanel.DockProperty, Dock.Top);
            strip.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(NonClientAreaContent)) { RelativeSource = RelativeSource.TemplatedParent });
            var panel = new FrameworkElementFactory(typeof(DockPanel));
            panel.SetValue(Panel.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            panel.AppendChild(strip);
            panel.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            var root = new FrameworkElementFactory(typeof(AdornerDecorator));
            root.AppendChild(panel);
            // Replacing only the template leaves the standard Windows title bar in place.
            // HandyControl's Window draws its own title bar, with NonClientAreaContent and the
            // caption buttons inside it.
            Template = new ControlTemplate(typeof(Window)) { VisualTree = root };
        }
    }
}
