// TEMPORARY: namespaces that later areas fill; delete once Network and SendIM land.
namespace BelveNex.Plugins.Network.Binders.Network { internal class PlaceholderBinders { } }
