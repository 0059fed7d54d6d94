/*
 * Turns a collection of clash review objects into a read-only list of per-clash view models that
 * WPF can bind to, and how many entries it gets depends on the license state checked once in the
 * constructor. The results folder and file name are static, so every instance shares them. Refresh
 * raises a change notification so that bound views read ClashResults again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Brasatro.Talsavio.CMSGlobal.ClashReports;
using Brasatro.Talsavio.Licensing.CMSClashlicensing;

namespace Brasatro.Talsavio.CMSGlobal.Controls.ViewModels
{
    /// <summary>
    /// Clash Result class to be displayd in the UI.
    /// </summary>
    public class ClashResultsUpdatedViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Stays null when the constructor returns early or no license branch builds the list, so
        /// ClashResults can return null.
        /// </summary>
        private readonly ReadOnlyCollection<ClashResultsUpdateViewModel> _vClash;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="_clashResults"></param>
        public ClashResultsUpdatedViewModel(ClashResultReviewObjects _clashResults)
        {
            if (InitializeLicense.IsLicenseValid == true)
            {
                // With a valid license but no input, the list is left null rather than empty.
                if (_clashResults == null)
                    return;

                // Each review object is wrapped in its own ClashResultsUpdateViewModel, keeping
                // the source order.
                _vClash = new ReadOnlyCollection<ClashResultsUpdateViewModel>(
                                    (from c in _clashResults
                                     select new ClashResultsUpdateViewModel(c))
                                    .ToList<ClashResultsUpdateViewModel>());
            }
            else
            {
                //if the license has expired then only show the first 3 clashses
                if (InitializeLicense.IsEvaluationLicense == true)
                {
                    // An evaluation license that has not expired falls through here too, so the
                    // list stays null.
                    if (InitializeLicense.EvaluationExpired == true)
                    {
                        // Take(3) keeps the first three in source order: ten results give three
                        // entries, and two results give two.
                        this._vClash = new ReadOnlyCollection<ClashResultsUpdateViewModel>(
                                            (from c in _clashResults
                                             select new ClashResultsUpdateViewModel(c))
                                            .Take(3)
                                            .ToList<ClashResultsUpdateViewModel>());
                    }
                }
            }
        }


        /// <summary>
        /// Static fields, so a value set through one instance is seen by all of them; their setters
        /// raise no change notification.
        /// </summary>
        private static string _sClashResultsFolder = string.Empty;
        private static string _sFileName = string.Empty;

        /// <summary>Filename if we are using it</summary>
        public static string FileName
        {
            get
            {
                return _sFileName;
            }
            set
            {
                if (_sFileName != value)
                {
                    _sFileName = value;
                }
            }
        }

        /// <summary>Folder containting the clash results.</summary>
        public static string ClashResultsFolder
        {
            get
            {
                return _sClashResultsFolder;
            }
            set
            {
                if (_sClashResultsFolder != value)
                {
                    _sClashResultsFolder = value;
                }
            }
        }


        //--------------
        // Begin INotifyPropertyChanged code
        //--------------
        /// <summary>
        /// Mechanics needed to bind up changes automatically using WPF binding
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        //--------------
        // End INotifyPropertyChanged code
        //--------------

        /// <summary>
        /// List of Clash Results.
        /// </summary>
        public ReadOnlyCollection<ClashResultsUpdateViewModel> ClashResults
        {
            get
            {
                return _vClash;
            }
        }


        /// <summary>
        /// Refreshes the ClashResults.
        /// </summary>
        public void Refresh()
        {
            try
            {
                // An empty property name tells WPF bindings that every property on this object may
                // have changed.
                this.PropertyChanged(this, new PropertyChangedEventArgs(string.Empty));
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }
    }
}
