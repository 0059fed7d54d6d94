/*
 * Declares a type that holds no state and whose only constructor does nothing.
 */
namespace Brasatro.Talsavio.Autocad.R200.Clashmanagement.Interface.Objects
{
    public class OpenModelList
    {
        public OpenModelList()
        {
        }
    }
}
