/*
 * Page that lets the user pick a number of days and hands the choice back through
 * PhoneApplicationService state. On first navigation it labels the two application bar buttons,
 * fills the picker from the configured minimum to the maximum inclusive, and presets "Result" to
 * "Cancel". Every navigation then restores the selection from "Expires" when that key exists. Done
 * writes "Ok" and the selected days before going back, while Cancel goes back with "Result" left
 * as "Cancel". The page and its application bar are disabled once leaving starts, and a back press
 * after that is cancelled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using WebAxsW.Controls;

namespace WebAxsW
{
	public partial class ExpiresPage : PhoneApplicationPage
	{
			/// <summary>
			/// Stays true until the picker has been filled, and SelectionChanged writes nothing to
			/// state while it is true.
			/// </summary>
			private bool _isFirst = true;
			
			private BackKeyCancel _backKeyCancel = new BackKeyCancel();

			private RotateTransitionExec _rotateTransitionExec = new RotateTransitionExec();

			// コンストラクタ
			public ExpiresPage()
			{
					InitializeComponent();
					
					_backKeyCancel.Initialize();
			}
			
			// このページに移動したときに実行されます。
			protected override void OnNavigatedTo(NavigationEventArgs e)
			{
					base.OnNavigatedTo(e);
					
					Language = System.Windows.Markup.XmlLanguage.GetLanguage(WebAxsW.Resources.AppResources.PROPERTY_LANGUAGE);

					IsEnabled = true;
					
					ApplicationBar.IsVisible = true;
					
					_backKeyCancel.NavigatedTo(e);
					
					_rotateTransitionExec.NavigatedTo();

					IDictionary<string, object> state = PhoneApplicationService.Current.State;

					if (_isFirst) {
							ApplicationBarIconButton doneButton = ApplicationBar.Buttons[0] as ApplicationBarIconButton;
							doneButton.Text = WebAxsW.Resources.AppResources.BUTTON_DONE;
							
							ApplicationBarIconButton cancelButton = ApplicationBar.Buttons[1] as ApplicationBarIconButton;
							cancelButton.Text = WebAxsW.Resources.AppResources.BUTTON_CANCEL;

							// Presets the result, so leaving by Cancel or the back key reports
							// Cancel unless Done overwrites it.
							state["Result"] = "Cancel";

							int daysMin = App.Model.Config.ConnectionInfo.SharedUrlLimitMin;
							int daysMax = App.Model.Config.ConnectionInfo.SharedUrlLimitMax;
							// With a minimum of 1 and a maximum of 7, the items 1 through 7 are
							// added; a minimum above the maximum leaves the picker empty.
							for (int day = daysMin; day <= daysMax; day++) {
									DaysPicker.Items.Add(day);
							}
							
							_isFirst = false;
					}
					
					if (state.ContainsKey("Expires")) {
							// The stored value must be a boxed int for this cast.
							int days = (int)state["Expires"];
							int index = DaysPicker.Items.IndexOf(days);
							// A stored value outside the picker's range is ignored, and the
							// current selection stays.
							if (index >= 0) {
									DaysPicker.SelectedIndex = index;
							}
					}
			}
			
			private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
			{
					_rotateTransitionExec.Loaded(Orientation);
			}
			
			// Navigatingイベントの発生時に呼び出されます。
			protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
			{
					base.OnNavigatingFrom(e);
					
					_rotateTransitionExec.NavigatingFrom();
			}
			
			// このページの[戻る]ボタンが押されたら呼び出されます。
			// 余分な[戻る]ボタンを無効にしています。
			protected override void OnBackKeyPress(CancelEventArgs e)
			{
					base.OnBackKeyPress(e);
					
					// While the picker is not in Normal mode, the method returns early and leaves
					// the page enabled.
					if (DaysPicker.ListPickerMode != ListPickerMode.Normal) {
							return;
					}
					
					if (_backKeyCancel.BackKeyPress(e)) {
							return;
					}

					// Cancels a second back press made after leaving has already begun.
					if (!IsEnabled) {
							e.Cancel = true;
							return;
					}
					
					IsEnabled = false;
					
					ApplicationBar.IsVisible = false;
			}

			protected override void OnOrientationChanged(OrientationChangedEventArgs e)
			{
					base.OnOrientationChanged(e);
					
					_rotateTransitionExec.OrientationChanged(e);
			}
			
			private void DaysPicker_SelectionChanged(object sender, SelectionChangedEventArgs e)
			{
					if (!_isFirst) {
							IDictionary<string, object> state = PhoneApplicationService.Current.State;
							// Each selection the user makes is stored at once, so a later visit to
							// this page restores it even if Done was never pressed.
							state["Expires"] = (int)DaysPicker.SelectedItem;
					}
			}

			private void DoneButton_Click(object sender, EventArgs e)
			{
					IsEnabled = false;
					
					ApplicationBar.IsVisible = false;
					
					IDictionary<string, object> state = PhoneApplicationService.Current.State;

					state["Result"] = "Ok";
					// Unboxes the day count that OnNavigatedTo added as an int item.
					state["Expires"] = (int)DaysPicker.SelectedItem;
		
					NavigationService.GoBack();
			}
			
			private void CancelButton_Click(object sender, EventArgs e)
			{
					IsEnabled = false;
		
					ApplicationBar.IsVisible = false;

					NavigationService.GoBack();
			}
	}
}
