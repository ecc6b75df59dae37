// Stand-in for Unity IAP: only the ProductType enum that the game's product list uses.
namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable
    }
}
