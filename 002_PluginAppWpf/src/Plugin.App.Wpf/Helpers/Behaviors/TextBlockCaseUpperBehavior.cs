using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace Plugin.App.Wpf.Helpers.Behaviors
{
	public class TextBlockCaseUpperBehavior : Behavior<TextBlock>
	{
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

			base.OnAttached();
		}

		/// <summary>
		/// Делаем символы в верхнем регистре, когда текст элемента изменяется
		/// </summary>
		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			if (e.NewValue is string text && AssociatedObject.Text == null)
			{
				AssociatedObject.Text = text.ToUpper();
			}

			base.OnPropertyChanged(e);
		}
	}
}
