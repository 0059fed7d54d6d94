/*
 * Carries configuration values from an event sender to its handlers as a bag of independently
 * settable properties. There is no validation, no change notification and no link between
 * properties, so handlers read whichever ones the sender filled in.
 */
using System;
using System.Windows.Media;


namespace Brasatro.Talsavio.CMSGlobal.Events
{
    public class ClashConfigEventArgs : EventArgs
    {
        /// <summary>
        /// Sets nothing, so every string starts null, the tab index 0 and both colors as
        /// default(Color), whose channels are all zero; handlers must tell unset values apart
        /// themselves.
        /// </summary>
        public ClashConfigEventArgs()
        {

        }

        private string _Value;
        public string Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        private string _Discipline;
        public string Discipline
        {
            get { return _Discipline; }
            set { _Discipline = value; }
        }

        private string _DrawingFormat;
        public string DrawingFormat
        {
            get { return _DrawingFormat; }
            set { _DrawingFormat = value; }
        }

        /// <summary>
        /// 0 is also the first tab, so an unset index reads the same as a choice of the first tab.
        /// </summary>
        private int _SelectedConfigTabIndex;
        public int SelectedConfigTabIndex
        {
            get { return _SelectedConfigTabIndex; }
            set { _SelectedConfigTabIndex = value; }
        }

        private string _ConfigurationFile;
        public string ConfigurationFile
        {
            get { return _ConfigurationFile; }
            set { _ConfigurationFile = value; }
        }

        private PropertyChanged _PropertyChanged;
        public PropertyChanged PropertyChanged
        {
            get { return _PropertyChanged; }
            set { _PropertyChanged = value; }
        }

        private Color _HighlightColorObject01;
        public Color HighlightColorObject01
        {
            get { return _HighlightColorObject01; }
            set { _HighlightColorObject01 = value; }
        }

        private Color _HighlightColorObject02;
        public Color HighlightColorObject02
        {
            get { return _HighlightColorObject02; }
            set { _HighlightColorObject02 = value; }
        }
    }
}
