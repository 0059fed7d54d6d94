/*
 * Lists ribbon button IDs; two match the strings the command handler dispatches on.
 */
namespace Brasatro.Talsavio.Navisworks.Plugins.ClashManagement.UI.Ribbon
{
    public enum ActiveButton
    {
        ID_CMSA_TLCL_HELP,
        ID_CMSA_TLCL_ABOUT,
        ID_CMSA_TLCL_REGISTER,
        ID_CMSA_TLCL_CKUPD,
        ID_CMSA_TLCL_CONFIGAI,
        ID_CMSA_TLCL_REVIEW,
        ID_CMSA_TLCL_CONFIG,
    }
}
