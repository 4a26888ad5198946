// Stand-ins for namespaces of the maker's libraries that the DEM library imports but takes no type
// from: Obrabex.Version, Obrabex.Sdx.ClientServer.CSLib.logging, Obrabex.Sdx.Micro and
// Obrabex.Sdx.Project.Container.
namespace Obrabex.Version
{
    internal static class Namespace
    {
    }
}

namespace Obrabex.Sdx.ClientServer.CSLib.logging
{
    internal static class Namespace
    {
    }
}

namespace Obrabex.Sdx.Micro
{
    internal static class Namespace
    {
    }
}

namespace Obrabex.Sdx.Project.Container
{
    internal static class Namespace
    {
    }
}
