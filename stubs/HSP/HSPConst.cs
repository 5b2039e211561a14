// Stand-in for the HSP platform SDK (HSPConst): the sign-out listener.
namespace HSPConst
{
	public interface HSPAfterLogoutListener
	{
		void OnAfterLogout();
	}
}
