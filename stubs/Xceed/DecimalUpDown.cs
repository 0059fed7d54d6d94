// Stand-in for the Xceed WPF toolkit's decimal spinner: a text box that holds a decimal (or none) and tells of
// each new value.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
    public class DecimalUpDown : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(decimal?), typeof(DecimalUpDown),
            new PropertyMetadata(null, (d, e) => ((DecimalUpDown)d).OnValueChanged(e)));

        public event RoutedPropertyChangedEventHandler<object> ValueChanged;

        public decimal? Value
        {
            get { return (decimal?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private void OnValueChanged(DependencyPropertyChangedEventArgs e)
        {
            Text = Convert.ToString(e.NewValue);
            ValueChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue));
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            Value = decimal.TryParse(Text, out decimal value) ? value : (decimal?)null;
        }
    }
}
