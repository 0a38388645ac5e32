/*
 * One SdExpenseTypes row as GarletorCache fills it, with both flags read from numeric columns.
 */
namespace GarletorUtils.Structs
{
    public class ExpenseType
    {
        public int ExpenseTypeID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool ShowAsRefund { get; set; }
        public bool IsActive { get; set; }
    }
}
