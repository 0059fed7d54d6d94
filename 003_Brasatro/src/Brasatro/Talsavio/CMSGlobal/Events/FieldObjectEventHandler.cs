/*
 * Declares callback signatures for field-object events, one taking a collection payload and one
 * taking a single-object payload.
 */
namespace Brasatro.Talsavio.CMSGlobal.Events
{
    public delegate void FieldObjectCollectionEventhandler(object sender, FieldObjectObjectCollectionEventArgs e);
    public delegate void FieldObjectEventHandler(object sender, FieldObjectEventArgs e);
}
