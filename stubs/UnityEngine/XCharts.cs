/*
 * Stand-in for XCharts (XCharts.Runtime), a Unity chart renderer; see README. PageCController
 * names the namespace and uses nothing in it, so the namespace alone is kept here.
 */
namespace XCharts.Runtime
{
    internal static class Namespace { }
}
