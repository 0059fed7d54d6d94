/*
 * Turns WPF events from the palette's controls into raises of its own handler delegates. The
 * controls are the viewport up-downs, the property grid, the filter radios, load and unload, the
 * data source's open steps and clash comments. Most handlers check a delegate for null, build a
 * fresh args object and pass it on; failures are usually swallowed by empty catch blocks. Shared
 * state flows through DataContextViewModel.SelectedClash, ClashResultsBase.SaveRequired, IsOpening
 * and isRefreshing. The progress bar's visibility decides whether list selection is wired at all.
 * Unloading first saves pending results and removes a TEMP copy, then raises
 * controlUnLoadedHandler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using Brasatro.Talsavio.CMSGlobal.ClashReports;
using Brasatro.Talsavio.CMSGlobal.Configuration;
using Brasatro.Talsavio.CMSGlobal.Events;
using Brasatro.Talsavio.CMSGlobal.Interface.Autocad;
using Brasatro.Talsavio.Licensing;
using Brasatro.Talsavio.Licensing.CMSClashlicensing;
using Xceed.Wpf.Toolkit.PropertyGrid;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Brasatro.Talsavio.CMSGlobal.Controls;

namespace Brasatro.Talsavio.CMSGlobal.Controls
{
    public partial class ClashPaletteGui : UserControl, INotifyPropertyChanged, IPaletteSet
    {
        #region IPalette Members

        /// <summary>
        /// The property is resolved at run time through dynamic, so an object without a settable
        /// Tag throws here. A null paletteSetObject does nothing.
        /// </summary>
        public void ClosePaletteSet()
        {
            if (paletteSetObject != null)
                ((dynamic)paletteSetObject).Tag = false;
        }
                      
        #endregion

        #region Methods

        private void tvClashTreeView_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void tvClashTreeView_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        #endregion

        #region Events
        #region Event Handlers
        private void iudViewportHeight_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // The value is read from the up-down itself rather than from e.NewValue. The handler
            // therefore gets a Decimal? boxed as object, e.g. 12.5, or null when the box is empty.
            Decimal? values = ViewportHeightUpDown.Value;
            // A height of exactly 0 raises no event; a null value still does, with Value null.
            if (values.GetValueOrDefault() == new decimal(0) && values.HasValue) return;

            if (viewportHeightChangedHandler != null)
            {
                // Only Value is set; the receiver gets no clash name or licence data with a
                // viewport change.
                var properties = new ClashPropertiesEventArgs();
                properties.Value = ViewportHeightUpDown.Value;
                viewportHeightChangedHandler(this, properties);
            }
        }

        private void iudViewportWidth_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            Decimal? values = ViewportWidthUpDown.Value;
            // Same rule as the height handler: a width of exactly 0 is ignored, null is passed
            // on.
            if (values.GetValueOrDefault() == new decimal(0) && values.HasValue) return;

            if (viewportWidthChangedHandler != null)
            {
                var properties = new ClashPropertiesEventArgs();
                properties.Value = ViewportWidthUpDown.Value;
                viewportWidthChangedHandler(this, properties);
            }
        }

        private void sbiProgressBar_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The decision uses the status bar item's Visibility property, not the event's new
            // IsVisible value. While the bar shows Visible, selection changes in ClashListView do
            // not reach tvClashTreeView_SelectionChanged.
            if (ProgressStatusBarItem.Visibility == Visibility.Visible)
            {
                // If it is the visible bar, we cannot select the clash test
                ClashListView.SelectionChanged -= tvClashTreeView_SelectionChanged;
            }
            else
                ClashListView.SelectionChanged += tvClashTreeView_SelectionChanged;
        }

        /// <summary>
        /// Executed when we change a value on the property grid.
        /// </summary>
        private void pgClashProperties_PropertyValueChanged(object sender, Xceed.Wpf.Toolkit.PropertyGrid.PropertyValueChangedEventArgs e)
        {
            // A change to a non-Status property marks the results as needing a save. A Status
            // change does not set SaveRequired here; only FalsePositive gets extra handling. Any
            // exception is swallowed, and OnPropertyChanged("SelectedClash") still runs
            // afterwards.
            try
            {
                var clash = (ClashResult) ((Xceed.Wpf.Toolkit.PropertyGrid.PropertyGrid)sender).SelectedObject;
                // A null NewValue throws here and lands in the catch, so clearing a value does not
                // set SaveRequired.
                if (e.NewValue.GetType() == typeof(Status))
                {
                    if ((Status)Enum.Parse(typeof(Status), e.NewValue.ToString()) == Status.FalsePositive)
                    {
                        propertyGrid.SelectedPropertyItem.MouseLeave += SelectedPropertyItem_MouseLeave;

                        // Refreshes the selected row's binding target so the grid re-reads the
                        // value from its source.
                        propertyGrid.SelectedPropertyItem.GetBindingExpression(Xceed.Wpf.Toolkit.PropertyGrid.PropertyGrid.SelectedPropertyItemProperty).UpdateTarget();
                    }
                }
                else
                    ClashResultsBase.SaveRequired = true;
            }
            catch
            {
            }

            // Runs after every edit, even a failed one, so bindings on SelectedClash always
            // re-evaluate.
            DataContextViewModel.OnPropertyChanged("SelectedClash");
        }

        /// <summary>
        /// Occurs after a new clash result/clash test is selected in the tree.
        /// </summary>
        private void tvClashTreeView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Executed when a new tree item is selected in the property grid.
        /// </summary>
        private void pgClashProperties_SelectedPropertyItemChanged(object sender, RoutedPropertyChangedEventArgs<PropertyItemBase> e)
        {
            // Row identity is decided by the Description prefix. Leaving a "Member 1 Comments" or
            // "Member 2 Comments" row raises the unselect event with the current licence state.
            if (e.OldValue != null)
            {
                try
                {
                    if (e.OldValue.Description.StartsWith("Member 1 Comments") ||
                        e.OldValue.Description.StartsWith("Member 2 Comments"))
                    {
                        if (clashMemberUnselectedHandler != null)
                        {
                            var pp = new ClashPropertyEventArgs();
                            pp.IsLicenseValid = InitializeLicense.IsLicenseValid;
                            pp.LicenseStatus = this.LicenseInformation;
                            clashMemberUnselectedHandler(sender, pp);
                        }
                    }
                }
                catch
                {
                }
            }

            // A cleared selection stops here, after any unselect event has already been raised.
            if (e.NewValue == null) return;

            try
            {
                ClashPropertyEventArgs pChanged = new ClashPropertyEventArgs();
                // ClashName is read before any branch, so a null SelectedClash throws here and the
                // catch stops the selection event.
                pChanged.ClashName = DataContextViewModel.SelectedClash.Name;
                pChanged.IsLicenseValid = InitializeLicense.IsLicenseValid;
                pChanged.LicenseStatus = this.LicenseInformation;
                if (e.NewValue.Description.StartsWith("Member 1 Comments"))
                {
                    if (clashMemberSelectedHandler != null)
                    {
                        pChanged.EntityHandle = DataContextViewModel.SelectedClash.Member01.EntityHandle;
                        // For an xref member the file is Path + "\" + Name. For example, Path
                        // "C:\refs" and Name "a.dwg" give "C:\refs\a.dwg"; non-xref members leave
                        // XRefFile unset.
                        if (DataContextViewModel.SelectedClash.Member01.IsXref)
                            pChanged.XRefFile = DataContextViewModel.SelectedClash.Member01.Path + @"\" +
                                                DataContextViewModel.SelectedClash.Member01.Name;
                    }
                }
                else if (e.NewValue.Description.StartsWith("Member 2 Comments"))
                {
                    if (clashMemberSelectedHandler != null)
                    {
                        pChanged.EntityHandle = DataContextViewModel.SelectedClash.Member02.EntityHandle;
                        if (DataContextViewModel.SelectedClash.Member02.IsXref)
                            pChanged.XRefFile = DataContextViewModel.SelectedClash.Member02.Path + @"\" +
                                                DataContextViewModel.SelectedClash.Member02.Name;
                    }
                }
                // The event is raised for every newly selected row, not only member rows; for
                // other rows EntityHandle and XRefFile keep their defaults. The sender is the
                // selected clash, not the grid. When clashMemberSelectedHandler is null this call
                // throws and is swallowed.
                clashMemberSelectedHandler(DataContextViewModel.SelectedClash, pChanged);
            }
            catch
            {
            }
        }

        private void ctlClashViewer_Unloaded(object sender, RoutedEventArgs e)
        {
            // Detached so visibility changes after unload no longer raise
            // visibilityChangedHandler.
            this.IsVisibleChanged -= ctlClashViewer_IsVisibleChanged;
            ClashPropertiesEventArgs properties = null;

            if (this.controlUnLoadedHandler != null)
            {
                properties = new ClashPropertiesEventArgs();
                this.controlUnLoadedHandler(this, properties);
            }
        }

        private void ctlClashViewer_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // IsVisible is read after the change, so it equals the new visibility reported by the
            // event.
            ControlEventArgs properties = null;

            if (this.visibilityChangedHandler != null)
            {
                properties = new ControlEventArgs();
                properties.IsVisible = this.IsVisible;
                this.visibilityChangedHandler(this, properties);
            }
        }

        private void pgClashProperties_ClearPropertyItem(object sender, Xceed.Wpf.Toolkit.PropertyGrid.PropertyItemEventArgs e)
        {
            // Unlike the unselect raised on row change, these args carry no licence validity or
            // status.
            ClashPropertyEventArgs pChanged = null;

            if (clashMemberUnselectedHandler != null)
            {
                if (clashMemberUnselectedHandler != null)
                {
                    pChanged = new ClashPropertyEventArgs();
                    clashMemberUnselectedHandler(sender, pChanged);
                }
            }
        }

        #endregion

        #region Menu Command Methods

        private void ctlClashViewer_Loaded(object sender, RoutedEventArgs e)
        {
        }

        #region Datasource
        private void DataSource_OnOpenStarted(object sender, ClashPropertiesEventArgs e)
        {
            try
            {
                // Invoke runs ApplyLocalizedText synchronously on the UI thread and blocks the
                // thread that raised OnOpenStarted until it finishes.
                this.Dispatcher.Invoke(new Action(ApplyLocalizedText), new object[0]);
            }
            catch
            {
            }
        }

        private void DataSource_OnOpenComplete(object sender, ClashPropertiesEventArgs e)
        {
            // These notifications name buttons and menus so that bindings on them re-evaluate once
            // data is open.
            RaisePropertyChanged(this, "btnLoadDataCalculate");

            RaisePropertyChanged(this, "btnLoadDataClose");

            RaisePropertyChanged(this, "btnLoadDataFilter");

            RaisePropertyChanged(this, "buttonBarCmdNewFilter");

            RaisePropertyChanged(this, "ctlViewButtonBar");

            RaisePropertyChanged(this, "filterMenu");

            RaisePropertyChanged(this, "projectMenu");

            // IsOpening is cleared and the progress item hidden before clashOpenComplete runs, so
            // its subscribers already see the finished state.
            IsOpening = false;
            try
            {
                this.Dispatcher.Invoke(new Action(HideProgressItemOne), new object[0]);
            }
            catch
            {
            }

            if (clashOpenComplete != null)
                clashOpenComplete(this, e);
        }

        private void DataSource_OnOpenCancelled(object sender, ClashPropertiesEventArgs e)
        {
            // The data is cleared before the progress item is hidden; a cancelled open never
            // raises clashOpenComplete.
            ClearDataSource();
            try
            {
                this.Dispatcher.Invoke(new Action(HideProgressItemTwo), new object[0]);
            }
            catch
            {
            }

        }

        #region Events
        private void rbFilterClashes_Checked(object sender, RoutedEventArgs e)
        {
            Events.DataObjectEventArgs pChanged = null;
            // Each radio's Tag is the status it filters on.
            SelectedFilterStatus = (FilterStatus)((RadioButton)sender).Tag;
            // The flag is set just before it is tested, so this block runs on every check.
            // isRefreshing reads true for the whole filterChanged call and is reset only after it
            // returns.
            isRefreshing = true;
            if (isRefreshing)
            {
                if (filterChanged != null)
                {
                    pChanged = new Events.DataObjectEventArgs();
                    // The args are empty; listeners must read SelectedFilterStatus, which was set
                    // above.
                    filterChanged(this, pChanged);
                }

                isRefreshing = false;
            }
        }
        #endregion

        #region Comments events
        private void Comments_OnClashCommentRemoved(ClashReports.Comments sender, ClashCommentsEventArgs e)
        {
            // Sender and args from the comments collection are forwarded as they are.
            if (clashCommentDeletedHandler != null)
            {
                clashCommentDeletedHandler(sender, e);
            }
        }

        private void CurrentRecord_OnStatusChanged(object sender, ClashPropertyEventArgs e)
        {
            if (e.ResultStatus == Status.FalsePositive)
            {
                System.Windows.Forms.MessageBox.Show("Set Status as FalsePositive is not working in this version\r\nPlease try it with next version.", "Talsavio CMSGlobal - Warning",
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information,
                    System.Windows.Forms.MessageBoxDefaultButton.Button1);

                // Restoring the previous status here, before returning, keeps the grid refresh and
                // statusChangedHandler from ever seeing FalsePositive.
                DataContextViewModel.SelectedClash.ResultStatus = e.PreviousResultStatus;
                return;
            }

            // Refreshes the grid's SelectedObject binding before statusChangedHandler runs, so
            // listeners and the grid agree on the new status.
            propertyGrid.GetBindingExpression(Xceed.Wpf.Toolkit.PropertyGrid.PropertyGrid.SelectedObjectProperty).UpdateTarget();

            if (statusChangedHandler != null)
                statusChangedHandler(sender, e);
        }

        private void Comments_OnClashCommentEdited(ClashReports.Comments sender, ClashCommentsEventArgs e)
        {
            if (clashCommentEditedHandler != null)
            {
                clashCommentEditedHandler(sender, e);
            }
        }

        private void Comments_OnClashCommentAdded(ClashReports.Comments sender, ClashCommentsEventArgs e)
        {
            if (clashCommentAddedHandler != null)
            {
                clashCommentAddedHandler(sender, e);
            }
        }

        #endregion

        private void btResetView_Click(object sender, RoutedEventArgs e)
        {
            ClashPropertyEventArgs properties = null;

            if (viewResetClickedHandler != null)
            {
                properties = new ClashPropertyEventArgs();
                // Fields are filled in order: name, point, clash, test type. If one step throws,
                // for example with no selected clash or no selected test, the later fields keep
                // their defaults, yet the handler is still raised.
                try
                {
                    properties.ClashName = DataContextViewModel.SelectedClash.Name;
                    properties.Point = DataContextViewModel.SelectedClash.Location.ClashPointLocation;
                    properties.Value = DataContextViewModel.SelectedClash;
                    // ClashType is the combo's displayed item as text.
                    properties.ClashType = ClashTestComboBox.SelectionBoxItem.ToString();
                }
                catch
                {
                }
                viewResetClickedHandler(sender, properties);
            }
        }

        private void ClashPaletteGui_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // With no view model the method returns from inside the try, so
                // controlUnLoadedHandler is not raised in that case.
                if (DataContextViewModel == null) return;
                // Detached so visibility changes after unload no longer reach
                // visibilityChangedHandler.
                this.IsVisibleChanged -= ctlClashViewer_IsVisibleChanged;

                if (DataContextViewModel.SelectedClashTest.ClashResultsList != null)
                {
                    if (ClashResultsBase.SaveRequired)
                    {
                        // The summary is updated before the save, so the saved file holds current
                        // totals.
                        DataContextViewModel.SelectedClashTest.ClashResultsList.UpdateSummary();
                        DataContextViewModel.SelectedClashTest.ClashResultsList.Save(true, false);
                    }
                    if (!string.IsNullOrEmpty(DataContextViewModel.SelectedClashTest.ClashResultsList.FileName))
                    {
                        var fileInfo = new System.IO.FileInfo(DataContextViewModel.SelectedClashTest.ClashResultsList.FileName);
                        // Only the file name is kept and placed under TEMP. For example,
                        // "D:\proj\tests.xml" gives "<TEMP>\tests.xml", and that copy is deleted
                        // if it exists.
                        string file = Environment.GetEnvironmentVariable("TEMP") + "\\" + fileInfo.Name;
                        if (!string.IsNullOrEmpty(file))
                            if (System.IO.File.Exists(file))
                                System.IO.File.Delete(file);
                    }
                }
            }
            catch
            {
            }

            // Save or delete failures are swallowed above, so with a view model present the unload
            // event is still raised.
            ClashPropertiesEventArgs properties = null;
            if (controlUnLoadedHandler != null)
            {
                properties = new ClashPropertiesEventArgs();
                controlUnLoadedHandler(this, properties);
            }
        }

        private void ClashPaletteGui_Loaded(object sender, RoutedEventArgs e)
        {
            ClashPropertiesEventArgs properties = null;

            try
            {
                // Subscriber exceptions are swallowed so the index and start flag below are still
                // set.
                if (controlLoaded != null)
                {
                    properties = new ClashPropertiesEventArgs();
                    controlLoaded(this, properties);
                }
            }
            catch
            {
            }

            try
            {
                // selectedIndex becomes the count of discipline codes, one past the last valid
                // index. With 3 codes it is 3; if Configuration or its list is missing, the old
                // value stays.
                selectedIndex = this.Configuration.DisciplineCodes.Count;
            }
            catch
            {
            }
            // Cleared on every load, whether or not the steps above succeeded.
            isVisibleOnStart = false;
        }
        #endregion
        #endregion
        #endregion

        private void cbStatus_DropDownClosed(object sender, EventArgs e)
        {
        }

        private void cbStatus_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        public void Clear()
        {
            try
            {
                // The data source is cleared first. If that throws, the combo keeps its items and
                // the error goes only to the console.
                this.ClearDataSource();
                this.ClashTestComboBox.Items.Clear();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        #region Datasource

        private void DataSource_OnEntityHandleLoaded(object sender, ClashPropertiesEventArgs e)
        {
            // Forwards the data source's sender, not this control.
            if (entityHandleLoaded != null)
            {
                entityHandleLoaded(sender, e);
            }
        }
        #endregion
    }
}
