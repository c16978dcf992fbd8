namespace CSM.Shared.Helpers
{
    using System.Reflection;

    public static class ProductInformation
    {
        public const string ProductNameToken = "{ProductName}";
        public const string CompanyNameToken = "{CompanyName}";

        /// <summary>
        /// Puts the application's product and company names, from its assembly attributes, in
        /// place of their tokens; other text is left as it is.
        /// </summary>
        public static string Replace(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            var assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            return text
                .Replace(ProductNameToken, assembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? string.Empty)
                .Replace(CompanyNameToken, assembly.GetCustomAttribute<AssemblyCompanyAttribute>()?.Company ?? string.Empty);
        }
    }
}

namespace CSM.Shared.Extensions
{
    /// <summary>
    /// Holds the namespace's place; the library uses none of its shared extensions.
    /// </summary>
    internal static class SharedExtensions
    {
    }
}
