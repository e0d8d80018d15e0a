/*
 * Names store item categories; GearPack, value 0, is the only one.
 */
namespace Valleza.Shared.Commands
{
    public enum StoreItemCategory
    {
        GearPack
    }
}
