using System;
using System.Xml.Serialization;

namespace Brasatro.Talsavio.CMSGlobal.Configuration
{
    /// <summary>
    /// The fields of a model name, in their order in the name.
    /// </summary>
    [XmlInclude(typeof(FieldObject))]
    [Serializable]
    public class FieldObjectCollection : ConfigurationItemCollection<FieldObject>
    {
    }
}
