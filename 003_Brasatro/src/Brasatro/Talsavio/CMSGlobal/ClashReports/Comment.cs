/*
 * Holds a user comment on a clash result, serialized to XML under a "comment" element and shown in
 * a property grid through the component-model attributes. The constructor stamps the current
 * Windows user, takes the next ID from CommentsBase, sets the active status and records a creation
 * date. Assigning ID raises OnClashCommentIDUpdated with the old and new IDs, and assigning Body
 * raises OnClashCommentEdited. Whether a comment can be edited is derived from its ID and its
 * owning user. Two comments are equal when their ID, body and user match.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.ComponentModel;
using Brasatro.Talsavio.CMSGlobal.Events;

namespace Brasatro.Talsavio.CMSGlobal.ClashReports
{
    /// <summary>
    /// The Comment class that is closely associated with the user, and user comments
    /// </summary>
    [Serializable()]
    [XmlRoot("comment")]
    [XmlInclude(typeof (CreatedDate))]
    [XmlType("comment")]
    public class Comment : INotifyPropertyChanged
    {
        PropertyChangedEventHandler propertyChanged;
        ClashCommentEventhandler commentEdited;
        ClashCommentEventhandler commentIDChanged;
        private string _body;
        private double _ID;
        private bool _bHasData = true;

        public Comment()
        {
            User = Environment.UserName;
            // The ID goes straight into the field rather than through the property, so
            // construction raises no ID-updated event.
            _ID = CommentsBase.NextCommentID;
            CommentStatus = ClashResultBase.ActiveStatus;
            this.CreatedDate = new CreatedDate(true);
            _bHasData = false;
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { propertyChanged += value; }
            remove { propertyChanged -= value; }
        }

        public event ClashCommentEventhandler OnClashCommentEdited
        {
            add { commentEdited += value; }
            remove { commentEdited -= value; }
        }

        public event ClashCommentEventhandler OnClashCommentIDUpdated
        {
            add { commentIDChanged += value; }
            remove { commentIDChanged -= value; }
        }

        [XmlIgnore, Browsable(false)]
        public bool IsNewComment
        {
            // Needs both Body and User to be null or empty, so a comment holding only a user name
            // or only text does not count as new.
            get { return string.IsNullOrEmpty(this.Body) && string.IsNullOrEmpty(this.User); }
        }

        [XmlAttribute("id"), Browsable(false)]
        public double ID
        {
            get { return _ID; }
            set
            {
                // The arguments are filled before the field changes so OldID keeps the previous
                // value; the event fires even when the new ID equals the old one.
                ClashCommentEventArgs args = new ClashCommentEventArgs();
                args.OldID = this._ID;
                args.NewID = value;
                this._ID = value;
                if (commentIDChanged != null)
                    commentIDChanged(this, args);
            }
        }

        [XmlIgnore]
        public bool IsReadOnly
        {
            get
            {
                bool isReadOnly;

                try
                {
                    // Comments with IDs below 10000, or written by another user, are read-only;
                    // for example ID 9999 by the current user is locked, while ID 10000 by the
                    // same user is editable.
                    isReadOnly = (ID < 10000.00d) || (this.User != Environment.UserName);
                }
                catch
                {
                    // Any exception while evaluating the rule is treated as read-only.
                    isReadOnly = true;
                }
                return isReadOnly;
            }
        }



        [XmlIgnore]
        public bool IsEnabled
        {
            // The same rule as IsReadOnly, negated, but evaluated without a catch.
            get { return ID >= 10000.00d && User == Environment.UserName; }
        }

        Status _status;
        /// <summary>
        /// Property signifying the status of the comment
        /// </summary>
        [XmlAttribute("status"), ReadOnly(true), Category("Comment"), DisplayName("Status"),
         Description("Displays the status of the comment")]
        public Status CommentStatus
        {
            get { return _status; }
            set { _status = value; }
        }

        string _user;
        /// <summary>
        /// Property signifying the user who created the comment
        /// </summary>
        [ReadOnly(true), Description("Displays the name of the comment creator"), DisplayName("User"),
         XmlElement(ElementName = "user"), Category("Comment")]
        public string User
        {
            get { return _user; }
            set { _user = value; }
        }

        /// <summary>
        /// Property signifying the content of the comment
        /// </summary>
        [ReadOnly(false), XmlElement(ElementName = "body"), DisplayName("Comment"), Description("Comment Contents")]
        public string Body
        {
            get { return _body; }
            set
            {
                // The edited event fires on every assignment, including one that sets the same
                // text, and its arguments carry no ID values.
                _body = value;
                if (commentEdited != null)
                {
                    ClashCommentEventArgs args = new ClashCommentEventArgs();
                    commentEdited(this, args);
                }
            }
        }

        CreatedDate _createdDate;
        /// <summary>
        /// Property signifying the date the comment was created
        /// </summary>
        [XmlElement(ElementName = "createddate"), Description("Displays the date the comment was created"),
         ReadOnly(true), Category("Date"), DisplayName("Created")]
        public CreatedDate CreatedDate
        {
            get { return _createdDate; }
            set { _createdDate = value; }
        }

        /// <summary>
        /// Property to view the comment in a string format. This is what is signifying the comment being displayed
        /// in the GUI
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            string s;

            try
            {
                // The grid shows the comment by its body text.
                s = Body;
            }
            catch //if there is an error getting the body, default to normal to string
            {
                s = base.ToString();
            }

            return s;
        }

        [XmlIgnore]
        public XmlNode xmlData
        {
            get
            {
                var doc = new XmlDocument();
                // The serializer is built for the runtime type, so members added by a subclass are
                // written too.
                XmlSerializer serializer = new XmlSerializer(this.GetType());
                using (var stream = new System.IO.MemoryStream())
                {
                    serializer.Serialize(stream, this);
                    stream.Position = 0;
                    doc.Load(stream);
                    stream.Close();
                }
                // XmlRoot names the document element "comment", so this search returns the whole
                // serialized comment.
                return doc.SelectSingleNode("//comment");
            }
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            bool isSame = false;
            Comment cmt;
            try
            {
                // A non-Comment argument makes the cast throw and a null argument fails on cmt.ID;
                // both are caught and give false.
                cmt = (Comment) obj;
                if ((cmt.ID == ID) && (cmt.Body == Body) && (cmt.User == User))
                {
                    isSame = true;
                }
            }
            catch
            {
            }

            return isSame;
        }

        [XmlIgnore]
        public string LockStatusImage
        {
            get
            {
                // The lock icon follows IsReadOnly, so it changes with the comment's ID and user,
                // not with the ReadOnly attributes on individual properties.
                if (IsReadOnly)
                {
                    return "/cmsgClashLibrary;component/Resources/CMSA_TLCL_16_Lock.png";
                }
                else
                {
                    return "/cmsgClashLibrary;component/Resources/CMSA_TLCL_16_UNLOCK.png";
                }
            }
        }



    } // end class
}
