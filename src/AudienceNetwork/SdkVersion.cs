/*
 * Exposes a fixed SDK build string through a read-only static property.
 */
namespace AudienceNetwork
{
    public class SdkVersion
    {
        public static string Build
        {
            get { return "4.22.0"; }
        }
    }
}
