// Stands in for the maker's platform (Welririx): namespaces the module imports but uses no type of.
namespace Welririx.Core.Permissions
{
	// only makes the imported namespace exist
	internal static class NamespaceAnchor { }
}

namespace Welririx.ExtensionModel
{
	// only makes the imported namespace exist
	internal static class NamespaceAnchor { }
}

namespace Welririx.Resources
{
	// only makes the imported namespace exist
	internal static class NamespaceAnchor { }
}

namespace Welririx.Data.FieldValidation
{
	// only makes the imported namespace exist
	internal static class NamespaceAnchor { }
}
