/*
 * Defines an abstract, XML-serializable collection of clash comments built on CollectionBase,
 * which raises notifications when a comment ID or a property changes. Derived classes supply
 * storage, the int indexer, Add and ID issuing, while this base adds an exact-match lookup by ID.
 * Static helpers produce numeric IDs from the shared clash document or the current user name.
 * xmlData writes the whole instance through XmlSerializer and reads it back as an XmlNode. The
 * remaining wrappers delegate to TypeDescriptor.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using Brasatro.Talsavio.CMSGlobal.Events;
using System.Xml.Serialization;
using System.Xml;
using System.ComponentModel;
using System.IO;
using System.Xml.Linq;
namespace Brasatro.Talsavio.CMSGlobal.ClashReports
{
    public abstract class CommentsBase : CollectionBase, INotifyPropertyChanged
    {
        private bool bAddClashComment;
        /// <summary>
        /// Backs the Comment property, which holds one Comment apart from the items in List; the ID
        /// indexer never searches it.
        /// </summary>
        private Comment cComment;
        private string sClashName;
        /// <summary>
        /// The parameterless constructor sets this to an empty collection and GetProperties()
        /// replaces it, but the XML-based constructors leave it null.
        /// </summary>
        internal PropertyDescriptorCollection propertyDescriptors;

        [XmlIgnore]
        public abstract bool IsReadOnly { get; }

        #pragma warning disable 1591

        public CommentsBase()
        {
            propertyDescriptors = new PropertyDescriptorCollection(null);
        }
        /// <summary>
        /// The XML-based constructors have empty bodies, so every field keeps its default value and
        /// any parsing falls to the derived class.
        /// </summary>
        public CommentsBase(XmlNode _xndClashComments, XmlNode _xmlParentNode)
        {
        }
        public CommentsBase(XmlNode _xndClashComments)
        {          
        }
        public CommentsBase(XElement _xClashComments)
        {
        }
   
        public abstract double GetNextID { get; }
        /// <summary>
        /// Evento cuando el ID del comentario es modificado
        /// </summary>
        public event ClashCommentEventhandler OnClashCommentIDUpdated;
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Metodo para agregar un Nuebo elemento.
        /// </summary>
        /// <param name="_newClashComment"></param>
        public abstract void Add(Comment _newClashComment);
        public abstract void Add(Status _resultStatus); 
        public abstract Comment this[int index] { get; }

        /// <summary>
        /// Counts every Comment element under Results/Clash/Comments in the shared clash document
        /// and offsets the count past 10000.
        /// </summary>
        public static double NextCommentID
        {
            get 
            {
                double dNextID = double.NaN;
                try
                {
                    // For example, 5 existing comments give 5 + 10000 + 1 = 10006; if the lookup
                    // throws, the catch below returns 1 instead.
                    dNextID = ClashResultsBase.XmlClashDocument.SelectNodes(@"Results/Clash/Comments/Comment").Count + 10000 + 1;
                }
                catch { dNextID = 1; }
                return dNextID; 
            }
        }


        public Comment Comment
        {
            get { return cComment; }
            set { this.cComment = value; }
        }
        /// <summary>
        /// XmlIgnore keeps the clash name out of the output that xmlData and other XmlSerializer
        /// calls produce.
        /// </summary>
        [XmlIgnore]
        public string ClashName { get { return sClashName; } set { this.sClashName = value; } }

        [XmlIgnore]
        public XmlNode xmlData
        {
            get
            {
                XmlDocument xmlTemp = new XmlDocument();
                // The serializer is built from the runtime type, so members declared by the
                // derived class are written as well.
                XmlSerializer xmlSerealizer = new XmlSerializer(this.GetType());
                using (MemoryStream msLog = new MemoryStream())
                {
                    xmlSerealizer.Serialize(msLog, this);
                    // The stream is rewound because Serialize leaves the position at the end and
                    // Load would otherwise read nothing.
                    msLog.Position = 0;
                    xmlTemp.Load(msLog);
                    msLog.Close();
                }
                // The result is null unless the serialized root element is named comments, which
                // depends on how the derived type is mapped.
                return xmlTemp.SelectSingleNode("comments");
            }
        }



        public static double UserID
        {
            get
            {
                // Only the first four characters of the lowercased user name are used. Names
                // shorter than four characters are padded with zero bytes. Users whose names share those
                // four characters get the same ID.
                byte[] b = System.Text.Encoding.ASCII.GetBytes(System.Environment.UserName.ToLower());
                if (b.Length < 4) Array.Resize(ref b, 4);
                // ToInt32 reads only the first four bytes in the machine's byte order; later
                // characters never affect the result.
                int i = BitConverter.ToInt32(b, 0);
                // The number is joined as text after the 200 prefix, so i = 1234 gives "2001234",
                // which parses to 2001234.
                return Convert.ToDouble("200" + i.ToString());
            }
        }
        #region Privado
        /// <summary>
        /// El metodo que se gatilla para la llave unica cuando un comentario se cambia
        /// </summary>
        /// <param name="sender">Objeto que envia</param>
        /// <param name="e">ClashKey </param>
        private void ClashIDCheck(Comment sender, ClashCommentEventArgs e)
        {
            // Re-raises a comment's ID-change notification to the collection's subscribers and
            // keeps the comment as the sender.
            if (this.OnClashCommentIDUpdated != null)
                OnClashCommentIDUpdated(sender, e);
        }
        private void OnCommentListPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Forwards the change with the collection as sender, so listeners bound to the
            // collection see it as the source.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, e);
        }
        #endregion

        /// <summary>
        /// Last comment as "string"
        /// </summary>
        public virtual string LastComment
        {
            // CollectionBase does not override ToString, so this returns the type name unless a
            // derived class overrides ToString.
            get { return this.ToString();}
        }

        /// <summary>
        /// Entrega un comentario segun su ID 
        /// </summary>
        /// <param name="sCommentID">Valor del ID</param>
        /// <returns>El comentario, null en caso de no encontrar el comentario.</returns>
        public Comment this[double sCommentID]
        {
            get
            {
                // Any exception during the scan, such as an item that cannot be cast to Comment,
                // makes the lookup return null.
                try
                {
                    // A linear scan that uses exact double equality, so the first comment with a
                    // given ID wins and later duplicates are hidden.
                    for (int i = 0; i < this.Count; i++)
                    {
                        Comment cComment = (Comment)this.List[i];
                        if (cComment.ID == sCommentID) return cComment;
                    }
                    return null;
                }
                catch { return null; }
                

            }
        }

        /// <summary>
        /// Converts XML text into XmlNode.
        /// </summary>
        /// <param name="_xeData">The text to convert.</param>
        /// <returns>The first node of the converted document.</returns>
        public static XmlNode ConvertToXmlNode(XElement _xeData)
        {
            try
            {
                XmlDocument xmlTempDocument = new XmlDocument();
                // The XElement is copied as text into a new, separate XmlDocument.
                xmlTempDocument.LoadXml(_xeData.ToString());
                // XElement.ToString writes no declaration, so FirstChild is the element itself; it
                // belongs to the temporary document and must be imported before it can be appended
                // to another document.
                return xmlTempDocument.FirstChild;
            }
            catch (Exception e) { throw e; }
        }
        #region NotImplemented Wrapper Methods
        public override int GetHashCode()
        {
            try { return base.GetHashCode(); }
            catch (Exception e) { throw e; }
        }


        /// <summary>
        /// These wrappers pass this instance to the matching TypeDescriptor call and rethrow any
        /// exception.
        /// </summary>
        public AttributeCollection GetAttributes()
        {
            try
            {
                return TypeDescriptor.GetAttributes(this);
            }
            catch (Exception e) { throw e; }
        }

        public string GetClassName()
        {
            try
            {
                return TypeDescriptor.GetClassName(this);
            }
            catch (Exception e) { throw e; }
        }

        public string GetComponentName()
        {
            try
            {
                return TypeDescriptor.GetComponentName(this);
            }
            catch (Exception e) { throw e; }
        }

        public TypeConverter GetConverter()
        {
            try
            {
                return TypeDescriptor.GetConverter(this);
            }
            catch (Exception e) { throw e; }
        }

        public EventDescriptor GetDefaultEvent()
        {
            try
            {
                return TypeDescriptor.GetDefaultEvent(this);
            }
            catch (Exception e) { throw e; }
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            try
            {
                return TypeDescriptor.GetDefaultProperty(this);
            }
            catch (Exception e) { throw e; }
        }

        public object GetEditor(Type editorBaseType)
        {
            try
            {
                return TypeDescriptor.GetEditor(this, editorBaseType);
            }
            catch (Exception e) { throw e; }
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            try
            {
                return TypeDescriptor.GetEvents(this, attributes);
            }
            catch (Exception e) { throw e; }
        }

        public EventDescriptorCollection GetEvents()
        {
            try
            {
                return TypeDescriptor.GetEvents(this);
            }
            catch (Exception e) { throw e; }
        }

        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            try
            {
                return TypeDescriptor.GetProperties(this, attributes);
            }
            catch (Exception e) { throw e; }
        }

        public PropertyDescriptorCollection GetProperties()
        {
            try
            {
                // Unlike the attribute overload above, this one returns a new empty collection on
                // each call and stores it in propertyDescriptors.
                this.propertyDescriptors = new PropertyDescriptorCollection(null);
                return this.propertyDescriptors;
            }
            catch (Exception e) { throw e; }
        }

        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            try
            {
                // Every call throws NotImplementedException; the catch only rethrows it.
                throw (new NotImplementedException());
            }
            catch (Exception e) { throw e; }
        }
        #endregion
        #pragma warning restore
    }
}
