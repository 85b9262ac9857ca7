/*
 * Holds a settable list of SellListData; the list is null until assigned.
 */
using System.Collections.Generic;

namespace ViceController
{
    public class SellListDataAdapter
    {
        public List<SellListData> SellList { get; set; }
    }
}
