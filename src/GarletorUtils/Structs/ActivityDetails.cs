/*
 * One SdActivityLog row as GarletorActivityLog fills it, where Tag and Category hold -1 for NULL.
 */
using System;

namespace GarletorUtils.Structs
{
    public struct ActivityDetails
    {
        public string UserName { get; set; }
        public DateTime ActionDate { get; set; }
        public int Tag { get; set; }
        public int Category { get; set; }
        public string Description { get; set; }
    }
}
