/*
 * Carries no data and, unlike its siblings, does not derive from EventArgs.
 */
namespace Brasatro.Talsavio.CMSGlobal.Events
{
    public class ClashResultsViewModelEventArgs
    {
        public ClashResultsViewModelEventArgs()
        {

        }
    }
}
