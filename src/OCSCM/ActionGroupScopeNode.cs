using Microsoft.ManagementConsole;

namespace OCSCM
{
    /// <summary>
    /// Scope node of one contact list group; its view is GrouptListView.
    /// </summary>
    public class ActionGroupScopeNode : ScopeNode
    {
    }
}
