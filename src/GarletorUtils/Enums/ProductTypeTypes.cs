/*
 * Product type kinds whose numbers match the stored ProductTypeType column values.
 */
namespace GarletorUtils.Enums
{
    public enum ProductTypeTypes
    {
        AccCharge = 1,
        ConfCharge = 2,
        IndepCharge = 3
    }
}
