// Stand-in for HandyControl's PropertyGrid (the package is not served here): lists the browsable
// properties of SelectedObject grouped by Category, each labelled with its DisplayName and edited
// in a text box bound two-way to the property.
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace HandyControl.Controls
{
    public class PropertyGrid : ContentControl
    {
        public static readonly DependencyProperty SelectedObjectProperty = DependencyProperty.Register(
            nameof(SelectedObject), typeof(object), typeof(PropertyGrid),
            new PropertyMetadata(null, (d, e) => ((PropertyGrid)d).Build(e.NewValue)));

        public object SelectedObject
        {
            get => GetValue(SelectedObjectProperty);
            set => SetValue(SelectedObjectProperty, value);
        }

        private void Build(object obj)
        {
            var groups = new StackPanel();
            if (obj != null)
            {
                var properties = TypeDescriptor.GetProperties(obj).Cast<PropertyDescriptor>().Where(p => p.IsBrowsable);
                foreach (var category in properties.GroupBy(p => p.Category))
                {
                    var rows = new StackPanel();
                    foreach (PropertyDescriptor property in category)
                    {
                        var row = new DockPanel { Margin = new Thickness(2) };
                        var label = new TextBlock { Text = property.DisplayName, Width = 180, VerticalAlignment = VerticalAlignment.Center };
                        DockPanel.SetDock(label, Dock.Left);
                        // Every property gets a plain text box bound two-way, whatever its type.
                        // HandyControl's PropertyGrid chooses an editor by property type, for
                        // example a switch for bool or a combo box for enums, and adds a search
                        // box.
                        var box = new TextBox();
                        box.SetBinding(TextBox.TextProperty, new Binding(property.Name)
                        {
                            Source = obj,
                            Mode = BindingMode.TwoWay,
                            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                        });
                        row.Children.Add(label);
                        row.Children.Add(box);
                        rows.Children.Add(row);
                    }
                    groups.Children.Add(new GroupBox { Header = category.Key, Content = rows, Margin = new Thickness(5) });
                }
            }
            Content = new ScrollViewer { Content = groups };
        }
    }
}
