using System;
using System.Collections.Generic;

namespace TorteBex
{
    /// <summary>
    /// A report ready to show: its titles, and each sheet row as the text its cells display.
    /// </summary>
    public class Report
    {
        public string Name { get; set; }
        public List<string> SubHeadings { get; set; }
        public List<string> Description { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public List<string[]> Rows { get; set; }
    }
}
