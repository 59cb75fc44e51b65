/*
 * Lazily fetches the current operator once per instance and exposes it, along with its
 * organisation id, to derived application services.
 */
using Newtouch.Common.Operator;

namespace FrameworkBase.MultiOrg.Application
{
    public class AppBase
    {
        private OperatorModel _operatorModel;

        protected string OrganizeId
        {
            get
            {
                if (UserIdentity == null) return null;
                return UserIdentity.orgId;
            }
        }

        protected internal OperatorModel UserIdentity
        {
            get
            {
                // A null result is not cached, so GetCurrent is called again on the next access.
                if (_operatorModel == null) { _operatorModel = OperatorProvider.Provider.GetCurrent(); }
                return _operatorModel;
            }
        }
    }
}
