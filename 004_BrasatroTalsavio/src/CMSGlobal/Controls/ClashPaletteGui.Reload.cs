using Brasatro.Talsavio.CMSGlobal.ClashReports;
using Brasatro.Talsavio.CMSGlobal.Configuration;
using Brasatro.Talsavio.CMSGlobal.Controls.ViewModels;
using Brasatro.Talsavio.CMSGlobal.Events;
using Brasatro.Talsavio.CMSGlobal.Help;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WinForms = System.Windows.Forms;

namespace Brasatro.Talsavio.CMSGlobal.Controls
{
	/// <summary>
	/// Defines the main interface control. Provides UI for working with CMS Global
	/// </summary>
	public partial class ClashPaletteGui : UserControl, INotifyPropertyChanged, Interface.Autocad.IPaletteSet
	{
		#region Events
		/// <summary>
		/// Handles whether a property (such as Count or SelectedClashTest) on the bound ViewModel has changed.  Handled on INotifyPropertyChanged.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void _ClashTestCollection_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// A change in Count means tests were added or removed, so the selection is
			// re-announced and listeners are told the clash report folder changed.
			if (e.PropertyName == "Count")
			{
				this.RaisePropertyChanged(this, "SelectedClashTest");

				if (clashReportFolderChanged != null)
				{
					clashReportFolderChanged(this, new ClashPropertiesEventArgs());
				}

			}
			else if (e.PropertyName == "SelectedClashTest")
			{
				this.RaisePropertyChanged(this, "SelectedClashTest");
			}
		}

		/// <summary>
		/// Fires when current engine is performing manual clash processing to update percent complete.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void DataSource_OnPercentCompleteChanged(object sender, ClashPropertiesEventArgs e)
		{
			// The state object carries this control and the event args so the update can run on
			// the UI thread through a parameterless Action.
			var percentCompleteState = new PercentCompleteState();
			percentCompleteState.Owner = this;
			percentCompleteState.PropertyEventArgs = e;

			// Any failure in the dispatched UI work is swallowed, so a progress update never
			// reaches the engine that raised it.
			try
			{
				// A value of exactly 0 marks the start of a run and shows the progress item before
				// the first value is written; values between 1 and 99 only update the bar.
				if (percentCompleteState.PropertyEventArgs.PercentComplete == 0)
				{
					this.Dispatcher.Invoke(new Action(ShowProgressItemOne));
				}

				this.Dispatcher.Invoke(new Action(percentCompleteState.UpdateProgressValue));

				// Only exactly 100 hides the progress item and resets the bar, so a run that stops
				// short of 100 leaves the bar visible.
				if (percentCompleteState.PropertyEventArgs.PercentComplete == 100)
				{
					this.Dispatcher.Invoke(new Action(HideProgressItemFour));

					this.Dispatcher.Invoke(new Action(ResetProgressBar));
				}
			}
			catch { }
		}

		/// <summary>
		/// Purges the active clash test collection.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btPurgeClashes_Click(object sender, RoutedEventArgs e)
		{
			if (clashPurgeRequested != null)
			{
				clashPurgeRequested(sender, new ClashPropertyEventArgs());
			}
		}

		/// <summary>
		/// Handles when the selected clash test has completed reloading.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CurrentClashTest_OnReloadComplete(object sender, ClashPropertiesEventArgs e)
		{
			// The old index is kept so it can be restored after the property notifications below;
			// while it is -1 the grid does not recenter on a result as the bindings refresh.
			var oldSelectedClashResultIndex = this.SelectedClashResultIndex;

			//temporarily disable the selected clash index in the datagrid (disable recentering)
			this.SelectedClashResultIndex = -1;

			this.Dispatcher.Invoke(new Action(HideProgressItemFive));

			try
			{
				this.Dispatcher.Invoke(new Action(HideProgressItemSix));
			}
			catch { }

			// These two go to the handler directly, outside the try and catch that
			// RaisePropertyChanged uses, so an exception thrown by a listener here is not
			// swallowed.
			if (propertyChangedHandler != null)
			{
				propertyChangedHandler(this, new PropertyChangedEventArgs("SelectedClashTest"));
				propertyChangedHandler(this, new PropertyChangedEventArgs("ClashTests"));
			}
			// Dotted property names are raised one by one so every binding on a nested path of the
			// selected test is refreshed.
			this.RaisePropertyChanged(this, "SelectedClashTest.ClashResults");
			this.RaisePropertyChanged(this, "SelectedClashTest.ClashResults.ClashesInModel");
			this.RaisePropertyChanged(this, "SelectedClashTest.ClashResults.FilteredModelObjects");
			this.RaisePropertyChanged(this, "SelectedClashTest.ClashResults.ModelObjects");
			this.RaisePropertyChanged(this, "SelectedClashTest.Container");
			this.RaisePropertyChanged(this, "SelectedClashTest.Container.Data");

			//reenable the datagrid's selectedindex
			this.SelectedClashResultIndex = oldSelectedClashResultIndex;

			this.propertyGrid.Update();

			//grid control update
			if (this.clashReloadComplete != null)
			{
				// Reload completion is reported with IsLoaded false, while open completion sets it
				// true, so listeners on the shared event args can tell a reload from a first open.
				e.IsLoaded = false;
				this.clashReloadComplete(this, e);
			}
		}

		/// <summary>
		/// Handles when the selected clash test reload was cancelled.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CurrentClashTest_OnReloadCancelled(object sender, ClashPropertiesEventArgs e)
		{
			try
			{
				this.Dispatcher.Invoke(new Action(HideProgressItemSeven));
			}
			catch { }
		}

		/// <summary>
		/// Refreshes the display.
		/// </summary>
		public void Refresh()
		{
			// UpdateTarget re-reads ItemsSource from its source so the list shows changes that
			// were made without a collection notification.
			var bindingExpression = ClashListView.GetBindingExpression(ItemsControl.ItemsSourceProperty);
			bindingExpression.UpdateTarget();

			this.RaisePropertyChanged(this, "SelectedClashTest.ClashResults");
			this.RaisePropertyChanged(this, "SelectedClashTest.ClashResults.ClashesInModel");
			this.RaisePropertyChanged(this, "SelectedClashTest.ClashResults.FilteredModelObjects");
			this.RaisePropertyChanged(this, "SelectedClashTest.ClashResults.ModelObjects");
			this.RaisePropertyChanged(this, "SelectedClashTest.Container");
			this.RaisePropertyChanged(this, "SelectedClashTest.Container.Data");
			// SelectedClashTest is raised last, after its nested paths.
			this.RaisePropertyChanged(this, "SelectedClashTest");
		}
		#endregion Events

		#region Private Methods
		private void NoOpHandler()
		{
		}

		private void NoOp()
		{
		}

		private void NoOp(bool flag, int value)
		{
			NoOpHandler();
		}

		/// <summary>
		/// Handles the reset of the current clash test in the engine
		/// </summary>
		private void btReloadButton_Click(object sender, RoutedEventArgs e)
		{
			DataContextViewModel.ReloadRefreshedClashTests();
		}

		/// <summary>
		/// Handles when the ClasTest has started reloading.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CurrentClashTest_OnReloadStarted(object sender, ClashPropertiesEventArgs e)
		{
			this.Dispatcher.Invoke(new Action(ApplyLocalizedTextTwo));
		}
		#endregion Private Methods

		#region Public Methods

		/// <summary>
		/// Unhighlight whatever object was selected by the datagrid.
		/// </summary>
		public void UnHighlightClashObject()
		{
			try
			{
				this.propertyGrid.SelectedProperty = null;
			}
			catch { }
		}

		/// <summary>
		/// Allows the tool to clear out the DataSource by clearing off the objects, specifically in cases of cancel or new FromModel/BetweenModel
		/// </summary>
		public void ClearDataSource()
		{
			// The collection is emptied first so the notifications below report the empty state.
			this.ClashTests.Clear();

			RaisePropertyChanged(this, "ClashTests");
			RaisePropertyChanged(this, "DataContextViewModel");
			this.RaisePropertyChanged(this, "SelectedClashTest.ClashResults");
			this.RaisePropertyChanged(this, "SelectedClashTest.ClashResults.ClashesInModel");
			this.RaisePropertyChanged(this, "SelectedClashTest.ClashResults.FilteredModelObjects");
			this.RaisePropertyChanged(this, "SelectedClashTest.ClashResults.ModelObjects");
			this.RaisePropertyChanged(this, "SelectedClashTest.Container");
			this.RaisePropertyChanged(this, "SelectedClashTest.Container.Data");
			this.RaisePropertyChanged(this, "SelectedClashTest");
		}

		/// <summary>
		/// Enables the clash results events, typically when it needs to be reenabled.
		/// </summary>
		public void EnableClashResultsEvents(bool bIsEnabled)
		{
			// Each true call adds one more subscription, and C# event handlers are not
			// deduplicated, so two true calls in a row make the handler run twice per selection
			// change; pair each enable with a disable.
			if (bIsEnabled)
				this.ClashListView.SelectionChanged += this.tvClashTreeView_SelectionChanged;
			else
				this.ClashListView.SelectionChanged -= this.tvClashTreeView_SelectionChanged;
		}

		/// <summary>
		/// Enables the drop down list of clash tests
		/// </summary>
		/// <param name="bIsEnabled">True if enabled and updated going forward</param>
		public void EnableClashTestList(bool bIsEnabled)
		{
			if (bIsEnabled)
				ClashTestComboBox.IsEnabled = true;
			else
				ClashTestComboBox.IsEnabled = false;
		}

		/// <summary>
		/// Cancels a load
		/// </summary>
		public void CancelLoad()
		{
			// CancelOpen is called only while the selected test is busy; a null SelectedClashTest
			// throws here.
			if (DataContextViewModel.SelectedClashTest.IsBusy)
			{
				DataContextViewModel.SelectedClashTest.CancelOpen();
			}
		}

		/// <summary>
		/// Resets the view settings.
		/// </summary>
		public void ResetViewSettings()
		{
			// These flags are set for the duration of the two notifications below, and isExpanded
			// is then put back to false.
			isExpanded = true;
			isExporting = false;
			isDirty = false;

			RaisePropertyChanged(this, "PLACEHOLDER_PROPERTY_1");
			RaisePropertyChanged(this, "PLACEHOLDER_PROPERTY_2");

			// Listeners read isExpanded as true during the notifications, but afterwards it is
			// left false.
			isExpanded = false;
		}

		#endregion Public Methods

		/// <summary>
		/// Cycle through and notify all properties that an outstanding change was made to the clash tests collection
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="name"></param>
		private void RaisePropertyChanged(object sender, string name)
		{
			// A listener that throws is ignored, so one failing binding does not stop the
			// notifications that follow.
			try
			{
				if (propertyChangedHandler != null)
					propertyChangedHandler(sender, new PropertyChangedEventArgs(name));
			}
			catch
			{ }
		}

		private void _curViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Any property change on the view model is re-announced as a change to ClashTests and
			// its ActiveItem.
			if (propertyChangedHandler != null)
			{
				propertyChangedHandler(this, new PropertyChangedEventArgs("ClashTests"));
				propertyChangedHandler(this, new PropertyChangedEventArgs("ClashTests.ActiveItem"));
			}
		}

		/// <summary>
		/// When the clash test has completed opening.  Can be access through Current ClashTest in the ClashTestCollection.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CurrentClashTest_OnOpenComplete(object sender, ClashPropertiesEventArgs e)
		{
			try
			{
				// The bar is reset and hidden directly, without the Dispatcher, so this runs
				// correctly only when the open completes on the UI thread; otherwise the catch
				// skips the reset but still raises the notifications.
				this.ProgressBar.Value = 0;
				this.ProgressStatusBarItem.Visibility = Visibility.Collapsed;
				GC.Collect();
			}
			catch { }

			RaisePropertyChanged(this, "SelectedClashTest");

			//grid control
			if (this.clashOpenComplete != null)
			{
				// Open completion is reported with IsLoaded true.
				e.IsLoaded = true;
				this.clashOpenComplete(this, e);
			}
		}

		/// <summary>
		/// Handles percent complete pass through.  Adds event handling during the open.  Can be access through Current ClashTest in the ClashTestCollection.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CurrentClashTest_OnPercentCompleteChanged(object sender, ClashPropertiesEventArgs e)
		{
			try
			{
				// This writes to the bar directly, without the Dispatcher; a call from another
				// thread throws and the value is dropped by the catch.
				this.ProgressBar.Value = e.PercentComplete;
			}
			catch { }
		}

		/// <summary>
		/// Handles when Clash Test has began opening by setting up various defaults.  Can be access through Current ClashTest in the ClashTestCollection.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CurrentClashTest_OnOpenStarted(object sender, ClashPropertiesEventArgs e)
		{
			GC.Collect();
		}

		/// <summary>
		/// Handles when Clash Test has began saving by setting up various defaults.  Can be access through Current ClashTest in the ClashTestCollection.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CurrentClashTest_OnSaveStarted(object sender, ClashPropertiesEventArgs e)
		{
			try
			{
				this.Dispatcher.Invoke(new Action(ShowProgressItemTwo));
				this.Dispatcher.Invoke(new Action(ApplyLocalizedTextThree));
			}
			catch { }
		}


		/// <summary>
		/// Handles when the selected clash test from the combo box drop down changes
		/// </summary>
		private void cbClashTest_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{

		}

		/// <summary>
		/// Handles closing the drop down display of Clash Tests
		/// </summary>
		private void cbClashTest_DropDownClosed(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// Handles opening the drop down display of Clash Tests
		/// </summary>
		private void cbClashTest_DropDownOpened(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// Event raised when sbiSummary IsVisibleChanged.
		/// </summary>
		private void sbiSummary_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{

		}

		/// <summary>
		/// Event raised when the mouse cursor goes over a clash.
		/// </summary>
		private void MouseOverClash_Event(object sender, MouseEventArgs e)
		{
			try
			{
				if (sender is Label)
				{
					Label label = (Label)sender;
					if (clashHovered != null)
					{
						ClashPropertyEventArgs eventArgs = new ClashPropertyEventArgs();
						eventArgs.ClashName = label.Content.ToString();
						// The hovered label text is used as the key into ClashesInModel, and the
						// matching clash is passed as the sender; a label whose text is not a key
						// ends in the catch below and raises nothing.
						clashHovered(this.DataContextViewModel.ClashResults.ClashesInModel[eventArgs.ClashName], eventArgs);
					}
				}
			}
			catch { }
		}

		/// <summary>
		/// Event raised when the mouse cursor leaves a clash.
		/// </summary>
		private void MouseLeaveClash_Event(object sender, MouseEventArgs e)
		{
			try
			{
				if (sender is Label)
				{
					Label label = (Label)sender;
					if (clashHoverLeft != null)
					{
						ClashPropertyEventArgs eventArgs = new ClashPropertyEventArgs();
						eventArgs.ClashName = label.Content.ToString();
						// Same lookup as on hover: the label text must match a ClashesInModel key
						// for the leave event to be raised.
						clashHoverLeft(this.DataContextViewModel.ClashResults.ClashesInModel[eventArgs.ClashName], eventArgs);
					}
				}
			}
			catch { }
		}

		/// <summary>
		/// Handles loading the conflg file
		/// </summary>
		private void btLoadConfiguration_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				WinForms.OpenFileDialog openFileDialog = new WinForms.OpenFileDialog();

				openFileDialog.AddExtension = true;
				openFileDialog.DefaultExt = ".config";
				// The dialog starts on the current configuration file name.
				openFileDialog.FileName = this.ConfigurationFile;
				openFileDialog.Filter = "Engine Configuration Files|*.config";
				openFileDialog.FilterIndex = 0;
				openFileDialog.Title = "Open Configuration File";

				// The settings are replaced only when the user confirms; cancel keeps the existing
				// configuration.
				if (openFileDialog.ShowDialog() == WinForms.DialogResult.OK)
					configurationSettings = new ConfigurationSettings(openFileDialog.FileName);
			}
			catch (Exception ex)
			{
				// A failure to load is written to the console only, and the current settings stay
				// as they were.
				Console.WriteLine(ex.Message);
			}
		}

		/// <summary>
		/// Event raised when desiring to check whether a command can be executed.
		/// </summary>
		private void cmdHelp_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		/// <summary>
		/// Event raised when executing the help command
		/// </summary>
		private void cmdHelp_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
				// The sender is cast to a Windows Forms Control; if the cast or the call fails,
				// help opens from the file path instead.
				WinForms.Help.ShowHelp((WinForms.Control)sender, HelpProvider.HelpFileURL, System.Windows.Forms.HelpNavigator.TableOfContents);
			}
			catch
			{
				WinForms.Help.ShowHelp(null, HelpProvider.HelpFilePath);
			}
		}
	}
}
