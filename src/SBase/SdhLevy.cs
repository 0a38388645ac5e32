/*
 * One SdLevies row, filled field by field by GarletorCache.Levies.
 */
namespace SBase
{
    public class SdhLevy
    {
        public int mLevyID;
        public string mName;
        public string mDescription;
        public bool mIsActive;
    }
}
