/*
 * An Avalonia behaviour that lets an AutoCompleteBox open its full dropdown while its text is
 * empty. Down or F4 key releases, pointer releases and a "⯆" button placed in the inner TextBox's
 * right-hand slot all call ShowDropdown, which uses reflection to run the control's non-public
 * populate and opening methods. If the list still isn't open, it forces IsDropDownOpen to true.
 * Separately, any dropdown opening is cancelled while the inner TextBox is read-only. The button
 * is added after a 500 ms delay and again on each focus. Each reflected member that isn't found is
 * skipped through the null-conditional calls.
 */
using System;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Avalonia.Xaml.Interactivity;


namespace TestAutoCompleteBehaviour.Behaviours
{
	public class AutoCompleteZeroMinimumPrefixLengthDropdownBehaviour : Behavior<AutoCompleteBox>
	{
		protected override void OnAttached()
		{
			if (AssociatedObject is not null)
			{
				AssociatedObject.KeyUp += OnKeyUp;
				AssociatedObject.DropDownOpening += DropDownOpening;
				AssociatedObject.GotFocus += OnGotFocus;
				AssociatedObject.PointerReleased += PointerReleased;
				// The delayed continuation runs off the UI thread, so the button is built through
				// Dispatcher.UIThread, presumably to let the template's inner TextBox exist first.
				Task
				.Delay(500)
				.ContinueWith((_) =>
				{
					Dispatcher.UIThread.Invoke(() =>
					{
						CreateDropdownButton();
					});
				});
			}
			base.OnAttached();
		}


		protected override void OnDetaching()
		{
			if (AssociatedObject is not null)
			{
				AssociatedObject.KeyUp -= OnKeyUp;
				AssociatedObject.DropDownOpening -= DropDownOpening;
				AssociatedObject.GotFocus -= OnGotFocus;
				AssociatedObject.PointerReleased -= PointerReleased;
			}
			base.OnDetaching();
		}


		private void OnKeyUp(object? sender, KeyEventArgs e)
		{
			// Only opens when the box is empty; with text present the control's normal filtering
			// behaviour is left alone.
			if (e.Key == Key.Down || e.Key == Key.F4)
			{
				if (string.IsNullOrEmpty(AssociatedObject?.Text))
				{
					ShowDropdown();
				}
			}
		}


		private void DropDownOpening(object? sender, System.ComponentModel.CancelEventArgs e)
		{
			// The inner TextBox is reached through the non-public TextBox property; if it is
			// absent, the opening is never cancelled.
			var txtSelector = AssociatedObject?.GetType().GetProperty("TextBox", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			var _textBox = (TextBox?)txtSelector?.GetValue(AssociatedObject);
			if (_textBox is not null && _textBox.IsReadOnly)
			{
				e.Cancel = true;
			}
		}


		private void PointerReleased(object? sender, PointerReleasedEventArgs e)
		{
			if (string.IsNullOrEmpty(AssociatedObject?.Text))
			{
				ShowDropdown();
			}
		}


		private void ShowDropdown()
		{
			if (AssociatedObject is not null && AssociatedObject.IsDropDownOpen == false)
			{
				// PopulateDropDown is invoked with the box itself as sender and EventArgs.Empty,
				// then OpeningDropDown with false.
				var methodInfo1 = typeof(AutoCompleteBox).GetMethod("PopulateDropDown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
				methodInfo1?.Invoke(AssociatedObject, [AssociatedObject, EventArgs.Empty]);

				var methodInfo2 = typeof(AutoCompleteBox).GetMethod("OpeningDropDown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
				methodInfo2?.Invoke(AssociatedObject, [false]);


				// Fallback when the reflected calls left the list closed: the private
				// _ignorePropertyChange flag is set to true if not already set, then
				// IsDropDownOpen is written with SetCurrentValue.
				if (AssociatedObject.IsDropDownOpen == false)
				{
					var fieldInfo = typeof(AutoCompleteBox).GetField("_ignorePropertyChange", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
					if (!(bool)(fieldInfo?.GetValue(AssociatedObject) ?? false))
					{
						fieldInfo?.SetValue(AssociatedObject, true);
					}


					AssociatedObject.SetCurrentValue(AutoCompleteBox.IsDropDownOpenProperty, true);
				}
			}
		}


		private void CreateDropdownButton()
		{
			if (AssociatedObject is not null)
			{
				var acbType = AssociatedObject.GetType();
				var txtSelector = acbType.GetProperty("TextBox", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
				var _textBox = (TextBox?)txtSelector?.GetValue(AssociatedObject);


				// Checking for an existing Button keeps repeated focus events and the delayed call
				// from adding a second button.
				if (_textBox is not null && _textBox.InnerRightContent is not Button)
				{
					var dropdownButton = new Button()
					{
						Content = "⯆",
						Margin = new(3),
						ClickMode = ClickMode.Press,
					};


					// Clearing Text first makes the dropdown show the whole list rather than
					// filtered matches.
					dropdownButton.Click += (object? s, RoutedEventArgs e) =>
					{
						this.AssociatedObject.Text = string.Empty;
						ShowDropdown();
					};

					_textBox.InnerRightContent = dropdownButton;
				}
			}
		}


		/// <summary>
		/// Rebuilding on focus covers cases where the delayed call ran before the inner TextBox was
		/// available.
		/// </summary>
		private void OnGotFocus(object? sender, GotFocusEventArgs e)
		{
			if (AssociatedObject is not null)
			{
				CreateDropdownButton();
			}
		}
	}
}
