// Stand-in for the maker's plug-in SDK: a text input for iikoFront's touch screens.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Resto.Front.Api.UI;

namespace Plugin.Sdk.Wpf.Controls
{
    public class TouchInputWithDescription : UserControl
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string),
            typeof(TouchInputWithDescription), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty ViewManagerProperty = DependencyProperty.Register(nameof(ViewManager), typeof(IViewManager),
            typeof(TouchInputWithDescription));

        public TouchInputWithDescription()
        {
            var input = new TextBox();
            input.SetBinding(TextBox.TextProperty, new Binding(nameof(Text)) { Source = this, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            Content = input;
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>iikoFront's screen manager (for its on-screen keyboard).</summary>
        public IViewManager ViewManager
        {
            get => (IViewManager)GetValue(ViewManagerProperty);
            set => SetValue(ViewManagerProperty, value);
        }
    }
}
