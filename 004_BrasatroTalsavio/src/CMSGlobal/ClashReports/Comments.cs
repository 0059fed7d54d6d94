/*
 * Keeps the comments of one clash result as an XML-serializable collection and raises
 * collection-level events when comments are added, removed or edited. Callers reach comments
 * through the indexer, which hooks each comment's edit and ID-update events. An edit then marks
 * the shared ClashResultsBase as needing a save and is raised again from the collection. A new
 * comment's ID is 10000 plus a value built from the count of comment nodes in the shared clash
 * document and a number taken from the current user name; GetNewComments finds new comments by
 * that 10000 floor. IsReadOnly and GetNextID both read ClashResultsBase.XmlClashDocument.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Xml.Linq;
using Brasatro.Talsavio.CMSGlobal.Events;


namespace Brasatro.Talsavio.CMSGlobal.ClashReports
{
    [Serializable]
    [XmlRoot("comments")]
    [XmlInclude(typeof(Comment))]
    public class Comments : CommentsBase, System.Collections.Generic.IEnumerable<Comment>, System.Collections.IEnumerable
    {
        /// <summary>
        /// Holds the last value IsReadOnly computed; the getter overwrites it on every read.
        /// </summary>
        private bool bIsReadOnly;

        #region Constructors
        /// <summary>
        /// Starts with an empty descriptor collection, and GetProperties replaces it on each call.
        /// </summary>
        public Comments()
        { propertyDescriptors = new System.ComponentModel.PropertyDescriptorCollection(null); }

        /// <summary>
        /// These bodies are empty, so the passed nodes are not read and the collection starts with
        /// no items.
        /// </summary>
        public Comments(XmlNode _xndClashComments, XmlNode _xmlParentNode) { }

        public Comments(System.Xml.XmlNode _xndClashComments) { }

        public Comments(System.Xml.Linq.XElement _xClashComments) { }
        #endregion Constructors

        #region Events
        public event ClashCommentsEventhandler OnClashCommentAdded;

        public event ClashCommentsEventhandler OnClashCommentEdited;

        public event ClashCommentsEventhandler OnClashCommentRemoved;

        public event ClashCommentEventhandler OnClashCommentIDUpdated;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        #endregion Events

        #region Attributes/Properties
        [XmlIgnore]
        public override bool IsReadOnly
        {
            get
            {
                // Formats S_SCLASHRESULT with ClashName to find this clash's result node in the
                // shared document, then reads the text of its status child element.
                string sStatus = ClashResultsBase.XmlClashDocument.SelectSingleNode(string.Format(ClashResultsBase.S_SCLASHRESULT, ClashName))["status"].InnerText;
                // The comments are read-only only when that status text equals the name of
                // Status.Approved.
                bIsReadOnly = Status.Approved.ToString() == sStatus;
                return bIsReadOnly;

            }
        }
        [XmlIgnore]
        new public XmlNode xmlData
        {
            get
            {
                // The collection is serialized again on every read, so the node reflects the
                // current items but is a new document each time.
                XmlDocument xdc = new XmlDocument();
                XmlSerializer xmlSz = new XmlSerializer(this.GetType());
                using (MemoryStream memStream = new MemoryStream())
                {
                    xmlSz.Serialize(memStream, this);
                    memStream.Position = 0;

                    xdc.Load(memStream);
                    memStream.Close();
                }
                // The serializer writes the root as "comments" because of the XmlRoot attribute,
                // which is why this XPath finds it.
                return xdc.SelectSingleNode("//comments");
            }
        }

        public static double UserID
        {
            get
            {
                // ToInt32 reads the first four bytes, so a user name shorter than four characters
                // is padded with zero bytes up to four.
                var bUserName = Encoding.ASCII.GetBytes(Environment.UserName.ToLower().PadRight(4, '\0'));
                var dUserID = BitConverter.ToInt32(bUserName, 0);
                // The user number's decimal text is appended to "304" and parsed back. For
                // example, an integer of 5 gives "3045", which becomes 3045.0.
                return Convert.ToDouble("304" + dUserID);
            }
        }

        public DateTime LastModifiedDate
        {
            get
            {
                // On an empty list the indexer returns null, and the date is DateTime.MinValue.
                return this[base.List.Count - 1]?.CreatedDate.Date.SystemDateTime ?? DateTime.MinValue;
            }
        }

        public override string LastComment
        {
            get
            {
                // Returns the body of the last comment, or the string-table text when there are
                // none.
                return ToString();
            }
        }

        public string LastModifiedBy
        {
            get
            {
                // On an empty list the indexer returns null, and so does this.
                return this[base.List.Count - 1]?.User;
            }
        }

        public override Comment this[int index]
        {
            get
            {
                // Any failure to read the item, such as an index out of range, gives null instead
                // of an exception. LastModifiedDate and LastModifiedBy rely on this for an empty
                // list.
                Comment cReturn;
                try
                {
                    Comment cmt = (Comment)base.List[index];
                    try
                    {
                        // Detaching before attaching means that reading the same comment many
                        // times leaves one subscription per handler, not one per read.
                        cmt.OnClashCommentEdited -= this.ClashComment_OnClashCommentEdited;
                        cmt.OnClashCommentIDUpdated -= this.ClashComment_OnClashCommentIDUpdated;
                    }
                    catch
                    {
                    }
                    cmt.OnClashCommentEdited += this.ClashComment_OnClashCommentEdited;
                    cmt.OnClashCommentIDUpdated += this.ClashComment_OnClashCommentIDUpdated;
                    cReturn = cmt;
                }
                catch
                {
                    cReturn = null;
                }
                return cReturn;
            }
        }
        #endregion Attributes/Properties

        #region Object Level Methods
        public override bool Equals(object obj)
        {
            try
            {
                bool bReturn = true;
                if (obj is XmlNode)
                {
                    XmlNode xnObj = (XmlNode)obj;
                    // Comments are only equal to a node with the same number of child elements as
                    // the freshly serialized xmlData.
                    if (xnObj.ChildNodes.Count != xmlData.ChildNodes.Count)
                        return false;

                    foreach (XmlNode xndChild in xmlData.ChildNodes)
                    {
                        // Each serialized child is matched by its id attribute, anywhere in the
                        // other node's document, and then compared on body text, status attribute
                        // and created date markup.
                        XmlNode xndNode = xnObj.SelectSingleNode("//comment[@id=\"" + xndChild.Attributes["id"].Value + "\"]");
                        bReturn = xndChild["body"].InnerText == xndNode["body"].InnerText &&
                            xndChild.Attributes["status"].Value == xndNode.Attributes["status"].Value &&
                            xndChild["createddate"].InnerXml == xndNode["createddate"].InnerXml;
                        if (!bReturn)
                            break;
                    }
                }
                else if (obj is Comments)
                {
                    Comments _cmtsMain = (Comments)obj;
                    if (_cmtsMain.Count != base.Count)
                        bReturn = false;

                    for (int i = 0; i < base.Count; i++)
                    {
                        Comment cmt = this[i];
                        // Matches by the comment's ID, not by position, so the same comments in a
                        // different order still compare equal.
                        if (!cmt.Equals(_cmtsMain[cmt.ID]))
                        {
                            bReturn = false;
                            break;
                        }
                    }


                }
                return bReturn;
            }
            catch
            {
                // Any exception during the comparison falls back to the base comparison.
                return base.Equals(obj);
            }
        }

        public override string ToString()
        {
            string sReturn;
            try
            {
                // On an empty list the indexer returns null, so reading Body throws and the catch
                // supplies the string-table text.
                sReturn = this[base.List.Count - 1].Body;
            }
            catch
            {
                sReturn = AppSupport.StringTable.GetText(7102);
            }
            return sReturn;
        }

        protected override void OnInsert(int index, object value)
        {
            base.OnInsert(index, value);
        }

        protected override void OnRemoveComplete(int index, object value)
        {

            try
            {

                // Raised after the base list has removed the item, with empty event args, so
                // handlers must read the collection to see what changed.
                if (OnClashCommentRemoved != null)
                {
                    OnClashCommentRemoved(this, new ClashCommentsEventArgs());
                }


            }
            catch (Exception ex)
            {
                throw;
            }
        }

        protected override void OnInsertComplete(int index, object value)
        {
            try
            {
                base.OnInsertComplete(index, value);
                if (OnClashCommentAdded != null)
                {
                    OnClashCommentAdded(this, new ClashCommentsEventArgs());
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override double GetNextID
        {
            get
            {
                double dNextID;
                try
                {
                    // The number of comment elements across the whole clash document, plus one,
                    // plus UserID. For example, 3 nodes and a UserID of 3045 give 3049. Any
                    // failure, such as the document being absent, gives 1.
                    dNextID = ClashResultsBase.XmlClashDocument.SelectNodes("//comment").Count + 1 + UserID;
                }
                catch
                {
                    dNextID = 1;
                }
                return dNextID;
            }
        }
        /// <summary>
        /// Forwards the update with the comment itself as sender, unlike the other collection
        /// events, which send the collection.
        /// </summary>
        void ClashComment_OnClashCommentIDUpdated(Comment cSource, ClashCommentEventArgs e)
        {
            if (OnClashCommentIDUpdated != null)
            {
                OnClashCommentIDUpdated(cSource, e);
            }

        }
        void ClashComment_OnClashCommentEdited(Comment cSource, ClashCommentEventArgs e)
        {
            // Edits always flag the shared results as needing a save, whether or not anyone
            // listens to OnClashCommentEdited.
            ClashResultsBase.SaveRequired = true;

            if (OnClashCommentEdited != null)
            {
                ClashCommentsEventArgs _oCCE = new ClashCommentsEventArgs();
                OnClashCommentEdited(this, _oCCE);
            }
        }
        #endregion Object Level Methods

        #region Comment Level Methods
        public override void Add(Comment _newClashComment)
        {
             // Only the edit handler is wired here; the ID-update handler is attached the first
             // time the indexer reads this comment.
             _newClashComment.OnClashCommentEdited += this.ClashComment_OnClashCommentEdited;
             base.List.Add(_newClashComment);
        }

        public override void Add(Status _resultStatus)
        {
            // The 10000 offset is what GetNewComments tests for. With GetNextID at 3049, the new
            // ID is 13049.
            double iNextID = 10000 + GetNextID;
                Comment nc = new Comment();
                nc.Body = string.Empty;
                nc.CommentStatus = _resultStatus;
                // CreatedDate is built with true and the user is the current Windows account, so
                // the comment is stamped as written by this user now.
                nc.CreatedDate = new CreatedDate(true);
                nc.ID = iNextID;
                nc.User = Environment.UserName;
                nc.OnClashCommentEdited += this.ClashComment_OnClashCommentEdited;
                // List.Add raises OnClashCommentAdded through OnInsertComplete.
                this.List.Add(nc);
        }

        public Comments GetNewComments()
        {
            Comments cNewComments;
            try
            {
                // Comments at or above the 10000 offset that Add(Status) applies, in ascending ID
                // order, share their objects with this collection rather than being copied.
                IEnumerable<Comment> newComments = this.AsEnumerable().Where(c => c.ID >= 10000).OrderBy(c => c.ID);
                // An empty result is returned as null, not as an empty collection.
                if (newComments.Count() == 0)
                    return null;

                cNewComments = new Comments();
                foreach (Comment cmt in newComments)
                {
                    // The items are added through List directly, so the new collection hooks no
                    // edit handlers on them, though it still runs its own insert hooks.
                    cNewComments.List.Add(cmt);
                }
            }
            catch (NullReferenceException)
            {
                cNewComments = null;
            }
            return cNewComments;
        }

        static public XmlNode ConvertToXmlNode(XElement _xeData)
        {
            var dxm = new XmlDocument();
            // XElement.ToString writes no XML declaration, so FirstChild of the reparsed document
            // is the element itself.
            dxm.LoadXml(_xeData.ToString());
            return dxm.FirstChild;
        }
        #endregion Comment Level Methods
        
        #region Redundant
            
            public override int GetHashCode()
            {
              
                return base.GetHashCode();
            }

            #region IEnumerable Implementation
            public IEnumerator<Comment> GetEnumerator()
            {
                for (int i = 0; i < this.Count(); i++)
                {
                    // Reads List directly rather than through the indexer, so enumeration attaches
                    // no event handlers to the comments.
                    yield return (Comment)this.List[i];
                }
            }

            System.Collections.IEnumerator IEnumerable.GetEnumerator()

            {
                // The non-generic enumerator goes through the generic one above.
                foreach (var item in this)
                {
                    yield return item;
                }
            }

            #endregion IEnumberable Implementation

        public System.ComponentModel.AttributeCollection GetAttributes()
        {
            // These members pass this instance to the matching TypeDescriptor method.
            return System.ComponentModel.TypeDescriptor.GetAttributes(this);
        }

        public string GetClassName()
        {
            return System.ComponentModel.TypeDescriptor.GetClassName(this);
        }

        public string GetComponentName()
        {
            return System.ComponentModel.TypeDescriptor.GetComponentName(this);
        }

        public System.ComponentModel.TypeConverter GetConverter()
        {
            return System.ComponentModel.TypeDescriptor.GetConverter(this);
        }

        public System.ComponentModel.EventDescriptor GetDefaultEvent()
        {
            return System.ComponentModel.TypeDescriptor.GetDefaultEvent(this);
        }

        public System.ComponentModel.PropertyDescriptor GetDefaultProperty()
        {
            return System.ComponentModel.TypeDescriptor.GetDefaultProperty(this);
        }

        public object GetEditor(Type editorBaseType)
        {
            return System.ComponentModel.TypeDescriptor.GetEditor(this, editorBaseType);
        }

        public System.ComponentModel.EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return System.ComponentModel.TypeDescriptor.GetEvents(this, attributes);
        }

        public System.ComponentModel.EventDescriptorCollection GetEvents()
        {
            return System.ComponentModel.TypeDescriptor.GetEvents(this);
        }

        public System.ComponentModel.PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            return System.ComponentModel.TypeDescriptor.GetProperties(this, attributes);
        }
        internal System.ComponentModel.PropertyDescriptorCollection propertyDescriptors;

        public System.ComponentModel.PropertyDescriptorCollection GetProperties()
        {
            // Each call replaces the field with a new empty collection, so this overload always
            // reports no properties.
            propertyDescriptors = new System.ComponentModel.PropertyDescriptorCollection(null);

            return propertyDescriptors;
        }
        
        #endregion Redundant
    }
}
