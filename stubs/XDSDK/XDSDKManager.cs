// Stand-in for the publisher's XD SDK wrapper (XDSDKManager): plain stand-in; the SDK is never active.
/// <summary>The publisher SDK is absent: not active, and login, user centre and the policy pages do nothing.</summary>
public class XDSDKManager
{
    private static XDSDKManager instance;

    public static XDSDKManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new XDSDKManager();
            }
            return instance;
        }
    }

    public bool IsActive
    {
        get { return false; }
    }

    public void Login()
    {
    }

    public void OpenUserCenter()
    {
    }

    public static void OpenUserProtocal()
    {
    }

    public static void OpenUserPrivacy()
    {
    }
}
