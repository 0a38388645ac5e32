/*
 * One SdPaymentTypes row, filled by GarletorCache.PaymentTypes when that list is first read.
 */
namespace GarletorUtils.Structs
{
    public class PaymentType
    {
        public int PaymentTypeID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }
    }
}
