/*
 * One bill row: billNo identifies it, small and large are counts the controller prices into
 * amount, and zone and date are kept as text.
 */
using System;

namespace MvcApplication1.Models
{
    public class Record
    {
        public int billNo { get; set; }
        public string orderNo { get; set; }
        public string shopName { get; set; }
        public Nullable<int> large { get; set; }
        public Nullable<int> small { get; set; }
        public Nullable<double> amount { get; set; }
        public string zone { get; set; }
        public string date { get; set; }
    }
}
