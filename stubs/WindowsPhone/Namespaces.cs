// Stand-in for the WP8 SDK namespaces that src/ names in using directives but takes no type from (Ink, Shapes, Effects, Interop, Resources, Automation, Microsoft.Phone, Microsoft.Phone.Controls.Primitives): each is declared by one empty internal type.
namespace System.Windows.Ink { internal static class NamespaceDeclared { } }
namespace System.Windows.Shapes { internal static class NamespaceDeclared { } }
namespace System.Windows.Media.Effects { internal static class NamespaceDeclared { } }
namespace System.Windows.Interop { internal static class NamespaceDeclared { } }
namespace System.Windows.Resources { internal static class NamespaceDeclared { } }
namespace System.Windows.Automation { internal static class NamespaceDeclared { } }
namespace System.Windows.Automation.Peers { internal static class NamespaceDeclared { } }
namespace System.Windows.Automation.Provider { internal static class NamespaceDeclared { } }
namespace Microsoft.Phone { internal static class NamespaceDeclared { } }
namespace Microsoft.Phone.Controls.Primitives { internal static class NamespaceDeclared { } }
