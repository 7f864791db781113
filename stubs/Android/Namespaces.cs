// Stand-in for Mono.Android: namespaces the app imports before their types are filled in.
namespace Android { class NamespaceAnchor { } }
namespace Android.App { class NamespaceAnchor { } }
namespace Android.Content { class NamespaceAnchor { } }
namespace Android.Content.PM { class NamespaceAnchor { } }
namespace Android.Content.Res { class NamespaceAnchor { } }
namespace Android.Graphics { class NamespaceAnchor { } }
namespace Android.Media { class NamespaceAnchor { } }
namespace Android.Net { class NamespaceAnchor { } }
namespace Android.Provider { class NamespaceAnchor { } }
namespace Android.Runtime { class NamespaceAnchor { } }
namespace Android.Views { class NamespaceAnchor { } }
namespace Android.Widget { class NamespaceAnchor { } }
namespace Android.Support.V4.App { class NamespaceAnchor { } }
namespace Android.Support.V4.View { class NamespaceAnchor { } }
namespace Java.Sql { class NamespaceAnchor { } }
namespace Square.Picasso { class NamespaceAnchor { } }
