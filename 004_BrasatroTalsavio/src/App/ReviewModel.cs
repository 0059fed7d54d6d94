/*
 * Holds a review's comments and status and reports each change to listeners through the standard
 * property-change events. The Status and Comments setters raise those events around the
 * assignment. Comment and UserCanModifyComments are read-only values derived from the two fields.
 * Every accessor and both raise helpers pass any exception to ErrorReporter and then rethrow it,
 * so callers still see the original failure.
 */
using Brasatro.Talsavio.CMSGlobal.ClashReports;
using System;
using System.ComponentModel;

namespace AppSupport
{
    internal class ReviewModel : INotifyPropertyChanged, INotifyPropertyChanging
    {
        #region Variables
        /// <summary>
        /// The parameterless constructor sets this to an empty collection; the two-argument
        /// constructor stores whatever it is given, null included.
        /// </summary>
        private Comments _comments;
        /// <summary>
        /// The parameterless constructor does not set this, so it keeps the enum's default value
        /// until Status is assigned.
        /// </summary>
        private Status _status;
        #endregion

        #region Constructors
        public ReviewModel()
        {
            _comments = new Comments();
        }

        public ReviewModel(Comments comments, Status status)
        {
            _comments = comments;
            _status = status;
        }
        #endregion

        #region Public Members
        public Status Status
        {
            get
            {
                try
                {
                    return _status;
                }
                catch (Exception ex)
                {
                    ErrorReporter.ReportGetterException(ex, this);
                    throw;
                }
            }
            set
            {
                try
                {
                    // Changing is raised before the field is written and Changed after, both with
                    // the name taken from the string table. Both fire on every assignment, even
                    // when the new value equals the old.
                    RaisePropertyChanging(StringTable.GetText(10860));
                    _status = value;
                    RaisePropertyChanged(StringTable.GetText(10860));
                }
                catch (Exception ex)
                {
                    ErrorReporter.ReportSetterException(ex, this, value);
                    throw;
                }
            }
        }

        public Comments Comments
        {
            get
            {
                try
                {
                    return _comments;
                }
                catch (Exception ex)
                {
                    ErrorReporter.ReportGetterException(ex, this);
                    throw;
                }
            }
            set
            {
                try
                {
                    // Only a different instance triggers notification; assigning the same
                    // collection again raises nothing.
                    if (!ReferenceEquals(_comments, value))
                    {
                        // Raised both before and after the swap; only PropertyChanged is used
                        // here, never PropertyChanging.
                        RaisePropertyChanged(string.Empty);
                        _comments = value;
                        RaisePropertyChanged(string.Empty);
                    }
                }
                catch (Exception ex)
                {
                    ErrorReporter.ReportSetterException(ex, this, value);
                    throw;
                }
            }
        }

        public string Comment
        {
            get
            {
                try
                {
                    // Built from the collection's own ToString; if the field holds null, the call
                    // throws and the exception is reported and rethrown.
                    return _comments.ToString();
                }
                catch (Exception ex)
                {
                    ErrorReporter.ReportGetterException(ex, this);
                    throw;
                }
            }
        }

        public bool UserCanModifyComments
        {
            get
            {
                try
                {
                    // Every status other than Approved allows edits.
                    return _status != Status.Approved;
                }
                catch (Exception ex)
                {
                    ErrorReporter.ReportGetterException(ex, this);
                    throw;
                }
            }
        }
        #endregion

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;

        public event PropertyChangingEventHandler PropertyChanging;

        /// <summary>
        /// Handlers run synchronously on the caller's thread. An exception from a handler is
        /// reported here with the property name, then propagates into the setter that raised it,
        /// which reports it again.
        /// </summary>
        protected virtual void RaisePropertyChanged(String propertyName)
        {
            try
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            catch (Exception ex)
            {
                ErrorReporter.ReportSetterException(ex, this, propertyName);
                throw;
            }
        }

        protected virtual void RaisePropertyChanging(String propertyName)
        {
            try
            {
                if (PropertyChanging != null)
                {
                    PropertyChanging(this, new PropertyChangingEventArgs(propertyName));
                }
            }
            catch (Exception ex)
            {
                ErrorReporter.ReportSetterException(ex, this, propertyName);
                throw;
            }
        }
        #endregion
    }
}
