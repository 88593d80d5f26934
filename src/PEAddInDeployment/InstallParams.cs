/*
 * Reads install or uninstall from the lowercased first argument, and an optional product name and
 * type from the next two, with missing arguments left as empty strings.
 */
namespace PEAddInDeployment
{
    /// <summary>
    /// The command line: install|uninstall [productName [productType]]
    /// </summary>
    class InstallParams
    {
        /// <summary>
        /// Static, so each new instance overwrites these values for every reader.
        /// </summary>
        public static string ProductName { get; private set; }
        public static string ProductType { get; private set; }

        public bool IsValid { get; private set; }
        public bool IsUnstall { get; private set; }

        public InstallParams(string[] args)
        {
            var command = args != null && args.Length > 0 ? args[0].ToLower() : "";
            IsUnstall = command == "uninstall";
            IsValid = IsUnstall || command == "install";
            ProductName = args != null && args.Length > 1 ? args[1] : "";
            ProductType = args != null && args.Length > 2 ? args[2] : "";
        }
    }
}
