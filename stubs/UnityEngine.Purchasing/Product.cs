// Stand-in for UnityEngine.Purchasing.Product, the store product a purchase event is about.
namespace UnityEngine.Purchasing
{
    public class Product
    {
        internal Product()
        {
        }
    }
}
