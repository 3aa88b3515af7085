/*
 * Declares an order-return type with no members, which Newtonsoft serializes as an empty JSON
 * object.
 */
namespace Client.MasterDelivery.Models.Order
{
    public class ReturnOrderEntity
    {
        
    }
}
