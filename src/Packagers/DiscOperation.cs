/*
 * Internal list of three disc operations: burn, verify and erase.
 */
namespace Obrabex.Sdx.DemLibrary.Packagers
{
    enum DiscOperation
    {
        Burn,
        Verify,
        Erase,
    }
}
