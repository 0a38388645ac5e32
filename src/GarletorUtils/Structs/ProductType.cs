/*
 * One SdProductTypes row from GarletorCache, where ProductTypeType is the stored number cast to
 * the ProductTypeTypes enum.
 */
using GarletorUtils.Enums;

namespace GarletorUtils.Structs
{
    public class ProductType
    {
        public int ProductTypeID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public ProductTypeTypes ProductTypeType { get; set; }
        public bool IsActive { get; set; }
    }
}
