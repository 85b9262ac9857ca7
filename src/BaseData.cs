/*
 * RecommendItemInfo carries one recommended item's number, name and two prices. BaseData keeps
 * free-form name/value pairs, and subclasses fold them into the dictionary their GetData returns.
 */
using System;
using System.Collections.Generic;

namespace ViceController
{
    [Serializable]
    public class RecommendItemInfo
    {
        public String ItemNo { get; set; }
        public String ItemName { get; set; }
        public String ItemOrigionPrice { get; set; }
        public String ItemSpecPrice { get; set; }

        /// <summary>
        /// Hashes by ItemNo alone, so ItemNo must be set before the item goes into a hash-based
        /// collection; otherwise this throws NullReferenceException.
        /// </summary>
        public override int GetHashCode()
        {
            return ItemNo.GetHashCode();
        }
        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }
    }


    public class BaseData
    {       
        public void SetOtherData(string cmdName, string cmdValue)
        {
            if (cmdName == null || String.IsNullOrEmpty(cmdName.Trim()) || cmdValue == null)
            {
                return;
            }
            cmdName = cmdName.Trim();
            cmdValue = cmdValue.Trim();
            // Remove-then-Add makes a repeated name overwrite its earlier value instead of
            // throwing.
            if (this._otherData.ContainsKey(cmdName))
            {
                this._otherData.Remove(cmdName);
            }
            this._otherData.Add(cmdName, cmdValue);
        }
        protected Dictionary<string, string> _otherData = new Dictionary<string, string>();
        /// <summary>
        /// Returns the live dictionary rather than a copy, so changes made by the caller show up in
        /// later SetOtherData and GetData calls.
        /// </summary>
        internal virtual Dictionary<String, String> GetData()
        {

            return this._otherData;
        }

    }
}
