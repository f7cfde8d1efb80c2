namespace Assets.Casino.Scripts.Common
{
    /// <summary>
    /// String helpers for names built at run time.
    /// </summary>
    public static class StringHelper
    {
        public static string ConcatString(string first, string second)
        {
            return string.Concat(first, second);
        }
    }
}
