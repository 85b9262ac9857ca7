/*
 * Holds one sale line plus a total and turns them into the key/value map that GetData returns.
 * Every setter ignores null or blank input, so a field keeps its last non-blank value, or empty if
 * it was never set. Only ItemNo can be read back. GetData lays down seven fixed keys, overlays the
 * extra pairs from SetOtherData, and finally forces enter_sell to an empty value.
 */
using System;
using System.Collections.Generic;

namespace ViceController
{
    public class SellData : BaseData
    {
        private String _itemNo = string.Empty; 
        private String _itemName = string.Empty; 
        private String _itemQty = string.Empty;
        private String _itemPrice = string.Empty; 
        private String _itemAmt = string.Empty;
        private String _itemPicPath = string.Empty;
        private String _totalAmt = string.Empty; 
        public String ItemNo
        {
            get 
            {
                return _itemNo;
            }
            set 
            {
                if (value != null && !String.IsNullOrEmpty(value.Trim()))
                {
                    _itemNo = value.Trim();
                }
            }
        }        
        public String ItemName
        {
            set
            {
                if (value != null && !String.IsNullOrEmpty(value.Trim()))
                {
                    _itemName = value.Trim();
                }
            }
        }
        /// <summary>
        /// Quantity, price and amount are stored untrimmed, as given, unlike the number, name,
        /// picture path and total.
        /// </summary>
        public String ItemQty
        {
            set 
            {
                if (value != null && !String.IsNullOrEmpty(value.Trim()))
                {
                    _itemQty = value;
                }
            }
        }
        public String ItemPrice
        {
            set 
            {
                if (value != null && !String.IsNullOrEmpty(value.Trim()))
                {
                    _itemPrice = value;
                }
            }
        }
        public String ItemAmt
        {
            set 
            {
                if (value != null && !String.IsNullOrEmpty(value.Trim()))
                {
                    _itemAmt = value;
                }
            }
        }
        public String ItemPicPath
        {
            set
            {
                if (value != null && !String.IsNullOrEmpty(value.Trim()))
                {
                    _itemPicPath = value.Trim();
                }
            }
        }
        public String TotalAmt
        {
            set 
            {
                if (value != null && !String.IsNullOrEmpty(value.Trim()))
                {
                    _totalAmt = value.Trim();
                }
            }
        }
        internal override Dictionary<String, String> GetData()
        {
            // Builds a new dictionary on each call, so callers may change the result without
            // touching this object's fields.
            Dictionary<String, String> reVal = new Dictionary<string, string>();
            reVal.Add("item_no", _itemNo);
            reVal.Add("item_name", _itemName);
            reVal.Add("item_qty", _itemQty);
            reVal.Add("item_price", _itemPrice);
            reVal.Add("item_amt", _itemAmt);            
            reVal.Add("total_amt", _totalAmt);
            reVal.Add("item_pic", _itemPicPath);
            // Extra pairs win over fixed keys: after SetOtherData("item_qty", "3") the map holds
            // "3", whatever ItemQty was set to.
            foreach(KeyValuePair<String, String> keyValue in _otherData)
            {
                if(reVal.ContainsKey(keyValue.Key))
                {
                    reVal.Remove(keyValue.Key);
                }
                reVal.Add(keyValue.Key, keyValue.Value);
            }
            // enter_sell is always present and empty, even if SetOtherData supplied a value for
            // it.
            if (reVal.ContainsKey("enter_sell"))
            {
                reVal.Remove("enter_sell");
            }
            reVal.Add("enter_sell", "");
            return reVal;
        }
    }
}
