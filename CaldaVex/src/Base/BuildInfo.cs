namespace CaldaVex.Base
{
    public class BuildInfo
    {
        public static bool IsDebug()
        {
#if DEBUG
            return true;
#else
            return false;
#endif
        }
    }
}
