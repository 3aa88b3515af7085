using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Microsoft.Xaml.Behaviors;

namespace Plugin.App.Wpf.Helpers.Behaviors
{
	public class TextBlockCaseUpperBehavior : Behavior<TextBlock>
	{
		/// <summary>
		/// Текст элемента, к которому присоединен behavior
		/// </summary>
		private static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBlockCaseUpperBehavior));

		/// <summary>
		/// Делаем символы в верхнем регистре, когда behavior присоединен к элементу
		/// </summary>
		protected override void OnAttached()
		{
			var text = AssociatedObject.Text;
			if (text != null)
			{
				AssociatedObject.Text = text.ToUpper();
			}

			// Mirrors TextBlock.Text into TextProperty so that every later text change reaches
			// OnPropertyChanged.
			BindingOperations.SetBinding(this, TextProperty, new Binding(nameof(TextBlock.Text)) { Source = AssociatedObject });
			base.OnAttached();
		}

		/// <summary>
		/// Делаем символы в верхнем регистре, когда текст элемента изменяется
		/// </summary>
		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			if (e.NewValue is string text && AssociatedObject.Text != null)
			{
				// SetCurrentValue keeps any binding on Text. Writing the upper-case value triggers
				// one more change, but the value is already upper-case, so no further change
				// follows.
				AssociatedObject.SetCurrentValue(TextBlock.TextProperty, text.ToUpper());
			}

			base.OnPropertyChanged(e);
		}
	}
}
