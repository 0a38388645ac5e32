/*
 * One SdTerminals row, filled by GarletorCache.Terminals on its first read.
 */
namespace SBase
{
    public class SdhTerminal
    {
        public string TermNo { get; set; }
        public string TermName { get; set; }
        public bool IsActive { get; set; }
    }
}
