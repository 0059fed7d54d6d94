/*
 * Declares the callback signature for events that carry a DisciplineObjectEventArgs payload.
 */
namespace Brasatro.Talsavio.CMSGlobal.Events
{
    public delegate void DisciplineObjectEventHandler(object sender, DisciplineObjectEventArgs e);
}
