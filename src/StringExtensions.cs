public static class StringExtensions {

    /// <summary>string.Format with the string as the format: "{0}/{1}".F(a, b).</summary>
    public static string F(this string _format, params object[] _args) {
        return string.Format(_format, _args);
    }
}
