// Stand-in for the Xceed WPF toolkit's property grid: it lists the browsable properties of the selected object
// (in PropertyOrder), one item each with its name and value; a value typed in is converted and set, and the grid
// tells of the edit, of the item selected and of the items it clears.
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace Xceed.Wpf.Toolkit.PropertyGrid
{
    public delegate void PropertyValueChangedEventHandler(object sender, PropertyValueChangedEventArgs e);
    public delegate void PropertyItemEventHandler(object sender, PropertyItemEventArgs e);

    public class PropertyValueChangedEventArgs : RoutedEventArgs
    {
        public PropertyValueChangedEventArgs(object oldValue, object newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public object OldValue { get; private set; }
        public object NewValue { get; private set; }
    }

    public class PropertyItemEventArgs : RoutedEventArgs
    {
        public PropertyItemEventArgs(PropertyItemBase item)
        {
            PropertyItem = item;
        }

        public PropertyItemBase PropertyItem { get; private set; }
    }

    public class PropertyItemBase : ContentControl
    {
        public string DisplayName { get; set; }
        public string Description { get; set; }
    }

    public class PropertyGrid : ItemsControl
    {
        public static readonly DependencyProperty SelectedObjectProperty = DependencyProperty.Register("SelectedObject", typeof(object), typeof(PropertyGrid),
            new PropertyMetadata(null, (d, e) => ((PropertyGrid)d).Update()));
        public static readonly DependencyProperty SelectedPropertyItemProperty = DependencyProperty.Register("SelectedPropertyItem", typeof(PropertyItemBase), typeof(PropertyGrid),
            new PropertyMetadata(null, (d, e) => ((PropertyGrid)d).SelectedPropertyItemChanged?.Invoke(d,
                new RoutedPropertyChangedEventArgs<PropertyItemBase>((PropertyItemBase)e.OldValue, (PropertyItemBase)e.NewValue))));

        public event PropertyValueChangedEventHandler PropertyValueChanged;
        public event RoutedPropertyChangedEventHandler<PropertyItemBase> SelectedPropertyItemChanged;
        public event PropertyItemEventHandler ClearPropertyItem;

        public object SelectedObject
        {
            get { return GetValue(SelectedObjectProperty); }
            set { SetValue(SelectedObjectProperty, value); }
        }

        public PropertyItemBase SelectedPropertyItem
        {
            get { return (PropertyItemBase)GetValue(SelectedPropertyItemProperty); }
            set { SetValue(SelectedPropertyItemProperty, value); }
        }

        /// <summary>
        /// The item selected; setting null clears the selection.
        /// </summary>
        public object SelectedProperty
        {
            get { return SelectedPropertyItem; }
            set { SelectedPropertyItem = value as PropertyItemBase; }
        }

        /// <summary>
        /// Lists the selected object's properties again, with their current values.
        /// </summary>
        public void Update()
        {
            SelectedPropertyItem = null;
            foreach (PropertyItemBase old in Items)
            {
                ClearPropertyItem?.Invoke(this, new PropertyItemEventArgs(old));
            }
            Items.Clear();
            object selected = SelectedObject;
            if (selected == null)
            {
                return;
            }
            // Properties without PropertyOrder come last, in the order TypeDescriptor gives them,
            // because OrderBy is stable; the Xceed grid groups properties by category unless
            // IsCategorized is turned off.
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(selected).Cast<PropertyDescriptor>()
                .Where(p => p.IsBrowsable).OrderBy(p => (p.Attributes[typeof(PropertyOrderAttribute)] as PropertyOrderAttribute)?.Order ?? int.MaxValue))
            {
                // Every property gets a plain text box here, read-only when the property is; the
                // Xceed grid picks an editor by the property's type, such as a check box for a
                // bool.
                var value = new TextBox { Text = Convert.ToString(property.GetValue(selected)), IsReadOnly = property.IsReadOnly };
                var panel = new DockPanel();
                panel.Children.Add(new TextBlock { Text = property.DisplayName, Width = 120 });
                panel.Children.Add(value);
                var item = new PropertyItemBase { DisplayName = property.DisplayName, Description = property.Description, Content = panel };
                value.GotFocus += (sender, e) => SelectedPropertyItem = item;
                value.LostFocus += (sender, e) => Edit(selected, property, value.Text);
                Items.Add(item);
            }
        }

        private void Edit(object selected, PropertyDescriptor property, string text)
        {
            object oldValue = property.GetValue(selected);
            if (property.IsReadOnly || Convert.ToString(oldValue) == text)
            {
                return;
            }
            object newValue = property.Converter.ConvertFromString(text);
            property.SetValue(selected, newValue);
            PropertyValueChanged?.Invoke(this, new PropertyValueChangedEventArgs(oldValue, newValue));
        }
    }
}
