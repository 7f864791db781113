// Stand-in for Mono.Android: namespaces the app imports before their types are filled in.
namespace Android.Provider { class NamespaceAnchor { } }
namespace Java.Sql { class NamespaceAnchor { } }
