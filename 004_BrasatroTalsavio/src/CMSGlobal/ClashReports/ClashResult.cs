using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Xml;
using System.ComponentModel;
using System.Xml.Serialization;
using Brasatro.Talsavio.CMSGlobal.ClashReports.Converters;
using Brasatro.Talsavio.CMSGlobal.Controls.Converters;
using Brasatro.Talsavio.CMSGlobal.Events;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace Brasatro.Talsavio.CMSGlobal.ClashReports
{
    [XmlRootAttribute("clashresult")]
    [XmlInclude(typeof(ClashObjects))]
    [XmlInclude(typeof(Comments))]
    [XmlInclude(typeof(ClashPoint))]
    [XmlInclude(typeof(CreatedDate))]
    [TypeConverter(typeof(ClashResultConverter))]
    [TypeDescriptionProvider(typeof(ClashResultDescriptor))]
    [Serializable]

    public class ClashResult : ClashResultBase, ICustomTypeDescriptor
    {

        /// <summary>
        /// This is used by  ClashResultDescriptor
        /// </summary>
        public override event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Event that is fired when the status of a clash result
        /// has been changed.
        /// </summary>
        public event ClashPropertyEventhandler OnStatusChanged;

        /// <summary>
        /// Event that is fired when one of the models is loaded.
        /// </summary>
        public event ClashPropertyEventhandler OnEntityHandleLoaded;

        /// <summary>
        /// Event that is fired when the HighlightColor of a model has changed.
        /// </summary>
        public override event ClashMemberEventhandler OnColorHighlightColorChanged;

        /// <summary>
        /// Event that is fired when the HighlightColor of a model 
        /// has been enabled.
        /// </summary>
        public override event ClashMemberEventhandler OnColorHighlightColorEnabled;

        /// <summary>
        /// Event that is fired when the HighlightColor of a model 
        /// has been disabled.
        /// </summary>
        public override event ClashMemberEventhandler OnColorHighlightColorDisabled;

        /// <summary>
        /// Event that is fired when a clash comment
        /// has been removed from a clash.
        /// </summary>
        public event ClashCommentsEventhandler OnClashCommentRemoved;

        /// <summary>
        /// Event that is fired when a clash comment
        /// has been edited on a clash.
        /// </summary>
        public event ClashCommentsEventhandler OnClashCommentEdited;

        /// <summary>
        /// Event that is fired when a clash comment
        /// has been added to a clash.
        /// </summary>
        public event ClashCommentsEventhandler OnClashCommentAdded;

        /// <summary>
        /// Event that is fired when a clash comment ID
        /// has been updated following a reload from the database.
        /// </summary>
        public override event ClashCommentEventhandler OnClashCommentIDUpdated;

        #region Property Changed & Event Handlers
        private void Member01_OnCustomHighlightColorEnabled(object sender, ClashMemberEventArgs e)
        {
            if (OnColorHighlightColorEnabled != null)
            {
                OnColorHighlightColorEnabled(sender, e);
            }
        }
        private void Member01_OnCustomHighlightColorDisabled(object sender, ClashMemberEventArgs e)
        {
            if (OnColorHighlightColorDisabled != null)
            {
                OnColorHighlightColorDisabled(sender, e);
            }
        }
        private void Member01_OnCustomHighlightColorChanged(object sender, ClashMemberEventArgs e)
        {
            if (OnColorHighlightColorChanged != null)
            {
                // The colour-changed event passes this clash as sender. The enabled and disabled
                // events forward the member's own sender instead.
                OnColorHighlightColorChanged(this, e);
            }
        }
        private void Member02_OnCustomHighlightColorEnabled(object sender, ClashMemberEventArgs e)
        {
            if (OnColorHighlightColorEnabled != null)
            {
                OnColorHighlightColorEnabled(sender, e);
            }
        }
        private void Member02_OnCustomHighlightColorDisabled(object sender, ClashMemberEventArgs e)
        {
            if (OnColorHighlightColorDisabled != null)
            {
                OnColorHighlightColorDisabled(sender, e);
            }
        }
        private void Member02_OnCustomHighlightColorChanged(object sender, ClashMemberEventArgs e)
        {
            if (OnColorHighlightColorChanged != null)
            {
                // As for Member01, the colour-changed event passes this clash as sender.
                OnColorHighlightColorChanged(this, e);
            }
        }
        private void Comments_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A Reset is reported as an added comment, and a Remove as a removed one. Every other
            // action raises nothing.
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                if (OnClashCommentRemoved != null)
                {
                    OnClashCommentRemoved(this.Comments, new ClashCommentsEventArgs());
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                if (OnClashCommentAdded != null)
                {
                    OnClashCommentAdded(this.Comments, new ClashCommentsEventArgs());
                }
            }
        }

        protected override void Comments_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.PropertyChanged != null)
            {
                // The change is raised again from this clash under the same property name, so
                // bindings on the clash see comment changes.
                PropertyChanged(this, new PropertyChangedEventArgs(e.PropertyName));
            }
        }
        protected void Comments_OnClashCommentIDUpdated(Comment sender, ClashCommentEventArgs e)
        {
            // An ID update marks the report as needing a save before listeners run.
            ClashResultsBase.SaveRequired = true;

            if (OnClashCommentIDUpdated != null)
            {
                OnClashCommentIDUpdated(sender, e);
            }

            if (this.PropertyChanged != null)
            {
                // Listeners are told that the ClashComments property changed.
                PropertyChanged(this, new PropertyChangedEventArgs("ClashComments"));
            }

        }

        protected void Comments_OnClashCommentRemoved(Comments sender, ClashCommentsEventArgs e)
        {
            ClashResultsBase.SaveRequired = true;
            // The clash is stamped on the args so listeners can tell which clash the comment
            // belongs to.
            e.ClashResult = this;
            if (OnClashCommentRemoved != null)
            {
                OnClashCommentRemoved(this.Comments, e);
            }
        }

        protected void Comments_OnClashCommentEdited(Comments sender, ClashCommentsEventArgs e)
        {
            ClashResultsBase.SaveRequired = true;
            // The clash is stamped on the args so listeners can tell which clash the comment
            // belongs to.
            e.ClashResult = this;
            if (OnClashCommentEdited != null)
            {
                OnClashCommentEdited(this.Comments, e);
            }
        }
        /// <summary>
        /// Event fires when a comment has been added to the clash.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Comments_OnClashCommentAdded(Comments sender, ClashCommentsEventArgs e)
        {
            try
            {
                ClashResultsBase.SaveRequired = true;
                e.ClashResult = this;
                if (OnClashCommentAdded != null)
                {
                    OnClashCommentAdded(this.Comments, e);
                }
            }
            catch (Exception ex)
            {
                // Exceptions thrown by subscribers are written to the console and not passed on.
                Console.WriteLine(ex.Message);
            }
            // The report is marked as needing a save even when a subscriber threw.
            ClashResultsBase.SaveRequired = true;
        }

        #endregion

        protected Comments _ClashComments;
        protected Comments _HasNewComments;

        public ClashResult()
        {
        }

        /// <summary>
        /// Creates a new instance of Clash Result.
        /// </summary>
        /// <param name="_ClashResult"></param>
        public ClashResult(XmlNode _ClashResult, bool bUseEvents = true)
        {

            //For some strange reason this event is being called twice.
            if (bUseEvents)
            {
                try
                {
                    // Handlers left on any existing Comments are detached first, so each is
                    // attached only once below. Any failure here, such as Comments not yet being
                    // set, is ignored.
                    this.Comments.OnClashCommentAdded -= Comments_OnClashCommentAdded;
                    this.Comments.OnClashCommentEdited -= Comments_OnClashCommentEdited;
                    this.Comments.OnClashCommentRemoved -= Comments_OnClashCommentRemoved;
                }
                catch
                { }
            }

            // xmlData must be set before the else branch, which reads base.xmlData.OwnerDocument
            // to create the element.
            xmlData = _ClashResult;

            XmlElement _Status = _ClashResult["status"];

            // This is the way it should be structured in the first place.
            if (_ClashResult["comments"] != null)
            {
                this.Comments = new Comments(_ClashResult["comments"]);
            }
            else
            {
                // Clash comments does not exists...... so create it.
                XmlElement _comments = base.xmlData.OwnerDocument.CreateElement("comments");
                // A missing comments element is created and appended, so Comments always wraps a
                // node that lives in the report document.
                this.Comments = new Comments(_ClashResult.AppendChild(_comments));
            }

            // There was an issue with multiple search events being registered at
            // the same time. Create an instance of the comments and then setup 
            // the search events following it.
            if (bUseEvents)
            {
                // Handlers are attached only after Comments holds its final instance, so they
                // never sit on a replaced collection.
                Comments.OnClashCommentAdded += new ClashCommentsEventhandler(Comments_OnClashCommentAdded);
                Comments.OnClashCommentEdited += new ClashCommentsEventhandler(Comments_OnClashCommentEdited);
                Comments.OnClashCommentRemoved += new ClashCommentsEventhandler(Comments_OnClashCommentRemoved);
                Comments.OnClashCommentIDUpdated += new ClashCommentEventhandler(Comments_OnClashCommentIDUpdated);
                Comments.PropertyChanged += new PropertyChangedEventHandler(Comments_PropertyChanged);
            }

        }


        #region Model Properties

        /// <summary>
        /// Whether the clash has new comments since the last update.
        /// </summary>
        [ReadOnly(true),
        DisplayName("Has New Comments"),
        Category("Information"),
        Description("Clash Has New Comments"),
        PropertyOrder(3),
        Browsable(false)]
        public bool HasNewComments
        {
            get
            {
                bool NewComments = false;
                try
                {
                    for (int i = 0; i < this.Comments.Count; i++)
                    {
                        // Any comment whose ID is 10000 or more counts as new. The scan stops at
                        // the first one, and any exception leaves the result false.
                        if (this.Comments[i].ID >= 10000)
                        {
                            NewComments = true;
                            break;
                        }
                    }
                }
                catch
                { }

                return NewComments;
            }
        }

        /// <summary>
        /// Clash Name as an attribute to the clash result
        /// </summary>
        [XmlAttribute(AttributeName = "name")]
        public override string Name
        {
            get
            {
                return _sName;
            }

            set
            {

                try
                {
                    XmlSerializer _commentSerializer = new XmlSerializer(typeof(Comments));
                    // The comments are read from the shared document by clash name. If the lookup
                    // or deserialising fails, the earlier Comments stay in place without new
                    // handlers.
                    XmlNode _ClashComments = ClashResultsBase.XmlClashDocument.SelectSingleNode(string.Format(ClashResultsBase.C_SCLASHCOMMENTSNODEPATH, value));
                    Comments = (Comments)_commentSerializer.Deserialize(new XmlNodeReader(_ClashComments));
                    Comments.ClashName = value;

                    Comments.OnClashCommentEdited += new ClashCommentsEventhandler(Comments_OnClashCommentEdited);
                    Comments.OnClashCommentAdded += new ClashCommentsEventhandler(Comments_OnClashCommentAdded);
                    Comments.OnClashCommentRemoved += new ClashCommentsEventhandler(Comments_OnClashCommentRemoved);
                    Comments.OnClashCommentIDUpdated += new ClashCommentEventhandler(Comments_OnClashCommentIDUpdated);

                }
                catch
                { }


                try
                {

                    // Every child of the objects node is deserialised and appended to
                    // ClashObjects, and existing entries are kept. A missing node throws and is
                    // ignored.
                    IEnumerator _ClashObjectsEnumerator = ClashResultsBase.XmlClashDocument.SelectSingleNode(string.Format(ClashResultsBase.C_SCOBJECTSNODEPATH, value)).ChildNodes.GetEnumerator();
                    XmlNode _Node;
                    while (_ClashObjectsEnumerator.MoveNext())
                    {
                        _Node = (XmlNode)_ClashObjectsEnumerator.Current;
                        XmlSerializer _objectSerializer = new XmlSerializer(typeof(ClashObject));
                        ClashObjects.Add((ClashObject)_objectSerializer.Deserialize(new XmlNodeReader(_Node)));

                    }

                }
                catch
                { }

                // The name is stored last, whether or not the loads above succeeded.
                _sName = value;
            }
        }

        /// <summary>
        /// Member Object 1 - There could be a filter applied to
        /// the object so this exposes whatever is returned from the
        /// ClashObjects collection.
        /// </summary>
        public override ClashObject Member01
        {

            get
            {
                // The first entry of ClashObjects, which must not be empty.
                ClashObject Member = this.ClashObjects[0];

                // Detached first, as the Comments indexer does, so each read leaves one handler of each kind.
                Member.OnCustomHighlightColorEnabled -= Member01_OnCustomHighlightColorEnabled;
                Member.OnCustomHighlightColorDisabled -= Member01_OnCustomHighlightColorDisabled;
                Member.OnCustomHighlightColorChanged -= Member01_OnCustomHighlightColorChanged;
                Member.OnCustomHighlightColorEnabled += new ClashMemberEventhandler(Member01_OnCustomHighlightColorEnabled);
                Member.OnCustomHighlightColorDisabled += new ClashMemberEventhandler(Member01_OnCustomHighlightColorDisabled);
                Member.OnCustomHighlightColorChanged += new ClashMemberEventhandler(Member01_OnCustomHighlightColorChanged);

                return Member;
            }

            set
            {
                this.ClashObjects[0] = value;
            }
        }

        /// <summary>
        /// Member Object 2 - There could be a filter applied to
        /// the object so this exposes whatever is returned from the
        /// ClashObjects collection.
        /// </summary>
        public override ClashObject Member02
        {
            get
            {
                // The second entry, so ClashObjects needs at least two objects.
                ClashObject Member = this.ClashObjects[1];

                // Detached first, as the Comments indexer does, so each read leaves one handler of each kind.
                Member.OnCustomHighlightColorEnabled -= Member02_OnCustomHighlightColorEnabled;
                Member.OnCustomHighlightColorDisabled -= Member02_OnCustomHighlightColorDisabled;
                Member.OnCustomHighlightColorChanged -= Member02_OnCustomHighlightColorChanged;
                Member.OnCustomHighlightColorEnabled += new ClashMemberEventhandler(Member02_OnCustomHighlightColorEnabled);
                Member.OnCustomHighlightColorDisabled += new ClashMemberEventhandler(Member02_OnCustomHighlightColorDisabled);
                Member.OnCustomHighlightColorChanged += new ClashMemberEventhandler(Member02_OnCustomHighlightColorChanged);

                return Member;
            }

            set
            {
                this.ClashObjects[1] = value;
            }
        }

        /// <summary>
        /// Returns the user that last modified the comments.
        /// </summary>
        public string LastModifiedBy
        {
            get
            {
                return this.Comments.LastModifiedBy;
            }
        }

        /// <summary>
        /// returns the date of the last comment
        /// </summary>
        public string LastModifiedDate
        {
            get
            {

                // The date is converted with the current culture's default format.
                DateTime _date = this.Comments.LastModifiedDate;
                return _date.ToString();
            }
        }

        /// <summary>
        /// returns the text of the last comment.
        /// </summary>
        public string LastComment
        {
            get
            {
                return this.Comments.LastComment;
            }
        }

        /// <summary>
        /// Retrieves a collection of new comments.
        /// </summary>
        public Comments NewComments
        {
            get
            {
                // If no comments exist yet, an empty collection is created so the getter never
                // returns from null.
                if (_ClashComments == null)
                {
                    _ClashComments = new Comments();
                }
                return _ClashComments.GetNewComments();
            }
        }

        /// <summary>
        /// Determine if the user is able to modify clash comments.
        /// Comments cannot be modified once the clash result is
        /// approved or disabled.
        /// </summary>
        public bool UserCanModifyComments
        {
            get
            {
                bool Editable = false;
                // APPROVED and DISABLED block edits, every other status allows them, and any
                // exception denies them.
                try
                {
                        // Is the authenticated user able to modify comments considering
                        // the state of the clash result.
                        switch (ResultStatus)
                        {
                            case Status.Approved:
                            case Status.Disabled:
                                Editable = false;
                                break;
                            default:
                                Editable = true;
                                break;
                        }
                }
                catch 
                {
                    Editable = false;
                }

                return Editable;
            }
        }
        
        /// <summary>
        /// Getting or setting the clash comments.
        /// </summary>
        [
        ReadOnly(false),
        XmlElement("comments"),
        Description("Clash Comments"),
        DisplayName("Comments"),
        Category("Edit"),
        PropertyOrder(1)]
        public Comments Comments
        {
            get
            {
                try
                {
                    return _ClashComments;
                }
                catch
                {
                    _ClashComments = new Comments();
                    return _ClashComments;
                }
            }
            set
            {
                _ClashComments = value;
            }
        }
        
        /// <summary>
        /// Simple getting or setting of the Status.  As the object is
        /// created the searializer calls this with the node data.  As
        /// users select items we call this with a value which calls the
        /// update code. The clash result class does this.
        /// </summary>
        [TypeConverter(typeof(StringToStatusConverter))]
        [XmlAttribute(AttributeName = "status")]
        [PropertyOrder(0)]
        [ReadOnly(false),
        Description("Clash Result Status"),
        DisplayName("Result Status"),
        Category("Edit")]
        public override Status ResultStatus
        {
            get
            {
                return _Status;
            }

            set
            {
                ClashPropertyEventArgs _Args = new ClashPropertyEventArgs();
                // The previous status is captured before any assignment, so listeners can compare
                // old and new values.
                _Args.PreviousResultStatus = _Status;
                _Args.ClashName = Name;

                // This recursion is killing me.  Simply check on disabled
                // status.
                if (value != Status.Disabled)
                {
                    _Status = value;

                    if (OnStatusChanged != null)
                    {
                        // update the associated xmlnode
                        char initial = char.ToUpper(value.ToString()[0]);
                        // The enum name is written as capitalised text, so APPROVED becomes
                        // "Approved": the first letter is upper case and the rest lower case.
                        string sData = initial.ToString() + value.ToString().Substring(1).ToLower();

                        // The status node of the clash is found by name in the shared report
                        // document. This XML write only happens when OnStatusChanged has
                        // listeners, so without listeners only the field changes.
                        ClashResultsBase.XmlClashDocument.SelectSingleNode(string.Format(ClashResultsBase.S_SCLASHRESULT, Name) + "/status").InnerText = sData;

                        _Args.IsStatusValid = true;
                        _Args.ResultStatus = value;
                        ClashResultsBase.SaveRequired = true;
                        OnStatusChanged(this, _Args);
                    }
                }
                else
                {
                    if (OnStatusChanged != null)
                    {
                        _Args.IsStatusValid = false;
                        _Args.ResultStatus = value;
                        _Args.PreviousResultStatus = _Status;
                        OnStatusChanged(this, _Args);
                    }
                    else
                    {
                        _Status = value;
                    }
                    // Special processing required for disabled status
                    ClashResultBase.ActiveStatus = value;
                }

            }
        }

        #endregion

        #region Clash Result Descriptor
        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);

        }

        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(this);

        }


        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this);

        }

        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);

        }


        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this);

        }


        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this);
        }


        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType);

        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes);

        }

        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this);
        }

        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {

            // The attribute filter is not applied. The cast holds because GetProperties() fills
            // every slot with a ClashResultDescriptor.
            PropertyDescriptorCollection _oldPdc = GetProperties();

            Converters.ClashResultDescriptor[] _propertyDescriptors =
               new Converters.ClashResultDescriptor[_oldPdc.Count];
            for (int i = 0; i < _oldPdc.Count; i++)
            {
                _propertyDescriptors[i] = (Converters.ClashResultDescriptor)_oldPdc[i];
            }

            return new PropertyDescriptorCollection(_propertyDescriptors);
        }

        public PropertyDescriptorCollection GetProperties()
        {
            PropertyDescriptorCollection _oldPdc = TypeDescriptor.GetProperties(this, true);

            Converters.ClashResultDescriptor[] _propertyDescriptors =
               new Converters.ClashResultDescriptor[_oldPdc.Count];

            for (int i = 0; i < _oldPdc.Count; i++)
            {
                PropertyDescriptor pd = _oldPdc[i];
                // Path1 is shown as a plain model when Member01 is the active model. Otherwise it
                // is shown as an xref with its path.
                if (pd.Name == "Path1")
                {
                    if (Member01.Name == base.ActiveModel)
                    {
                        _propertyDescriptors[i] =
                            new Converters.ClashResultDescriptor(pd, this, "False", "False");
                    }
                    else // its an xref
                    {
                        // Reading the properties also marks the member as an xref, a side effect
                        // on Member01.
                        Member01.IsXref = true;
                        FileInfo fi = new FileInfo(Member01.Name);

                        _propertyDescriptors[i] =
                            new Converters.ClashResultDescriptor(pd, this, "True", Member01.Path);
                    }
                }
                else if (pd.Name == "Path2")
                {
                    // Path2 follows the same rule as Path1, using Member02.
                    if (Member02.Name == base.ActiveModel)
                    {
                        _propertyDescriptors[i] =
                            new Converters.ClashResultDescriptor(pd, this, "False", "False");
                    }
                    else // its an xref
                    {
                        // Reading the properties also marks Member02 as an xref.
                        Member02.IsXref = true;
                        FileInfo fi = new FileInfo(Member02.Name);

                        _propertyDescriptors[i] =
                            new Converters.ClashResultDescriptor(pd, this, "True", Member02.Path);
                    }

                }
                else
                {
                    // Every other property is wrapped as well, so each slot holds a
                    // ClashResultDescriptor.
                    _propertyDescriptors[i] =
                            new Converters.ClashResultDescriptor(pd, this);
                }

            }

            return new PropertyDescriptorCollection(_propertyDescriptors);
        }

        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            // This clash is the owner of every property descriptor.
            return this;

        }



        #endregion

        #region Overrides
        public override int GetHashCode()
        {
            // The hash comes from the base, not from the fields compared in Equals.
            return base.GetHashCode();
        }
        /// <summary>
        /// Test for the objects to determine equality
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Two clashes are equal when name, status and comments all match.
            bool retValue = true;
            try
            {
                // Compare another clash result object.
                if (obj is ClashResult)
                {
                    ClashResult _bTest = (ClashResult)obj;

                    // check the clash name and status...
                    retValue = (this.Name == _bTest.Name
                                && this.ResultStatus == _bTest.ResultStatus
                                && this.Comments.Equals(_bTest.Comments));

                }
                else if (obj is XmlNode)
                {
                    // Compare this object to an xmlnode.
                    XmlNode _node = (XmlNode)obj;

                    // check the clash name and status... The status setter writes the name with
                    // only its first letter upper case (FalsePositive as "Falsepositive"), so
                    // case is ignored, as when the status is read.
                    retValue = (this.Name == _node.Attributes["name"].Value
                                && string.Equals(this.ResultStatus.ToString(), _node["status"].InnerText, StringComparison.OrdinalIgnoreCase)
                                && this.Comments.Equals(_node.SelectSingleNode("comments")));
                }
                else
                {
                    // Any other type uses the base comparison.
                    retValue = base.Equals(obj);
                }
            }
            catch
            {
                retValue = base.Equals(obj);
            }

            return retValue;
        }
        #endregion
    }
}
