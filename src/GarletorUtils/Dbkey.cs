namespace GarletorUtils
{
    /// <summary>
    /// Fixed database keys of rows the program relies on.
    /// </summary>
    public static class Dbkey
    {
        public const int PROD_CNL_FEE = 1;

        public const int EXP_DIRECTCOST = 1;
        public const int EXP_FOOD = 2;
        public const int EXP_ADMIN = 3;
        public const int EXP_GS = 4;
    }
}
