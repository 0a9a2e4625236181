// TEMPORARY: namespaces that later areas fill; delete once Network and SendIM land.
namespace BelveNex.Plugins.Core { internal class PlaceholderCore { } }
