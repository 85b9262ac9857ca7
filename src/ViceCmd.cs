/*
 * A serializable command object carrying a type, a target screen id, a string map of arguments,
 * and optional recommendation and QR code data. The numeric setters silently drop out-of-range
 * values. Cmds is created on first read, so reading it never yields null.
 */
using System;
using System.Collections.Generic;

namespace ViceController
{
    [Serializable]
    public class ViceCmd
    {
        private int _cmdType;
        public int CmdType
        {
            get { return _cmdType; }
            set 
            {
                // Only 0 and 1 are accepted; any other value keeps the previous type, which starts
                // at 0.
                if (-1 < value && value <2)
                {
                    _cmdType = value;
                }
            }
        }
        private int _screenId;
        public int ScreenId
        {
            get { return _screenId; }
            set 
            {
                // Accepts -1 and above; lower values are dropped.
                if (-2 < value)
                {
                    _screenId = value;
                }
            }
        }

        private Dictionary<String, String> _cmds;        
        public Dictionary<String, String> Cmds
        {
            get 
            {
                if (_cmds == null)
                {
                    _cmds = new Dictionary<string, string>();
                }
                return _cmds; 
            }
            set 
            {
                // A null or empty dictionary is ignored, so Cmds cannot be cleared by assignment;
                // a non-empty one is stored by reference, not copied.
                if (value != null && value.Count > 0)
                {
                    _cmds = value;
                }
            }
        }
        private bool _IsReSounds;
        public bool IsReSounds
        {
            get { return _IsReSounds; }
            set { _IsReSounds = value; }
        }
        public override string ToString()
        {
            // The output runs together as "cmdType:1key:a;value:b", with a newline after each
            // entry. Reading Cmds here creates the map if it was null.
            string str = "cmdType:" + this.CmdType.ToString();
            foreach (KeyValuePair<String, String> item in this.Cmds)
            {
                str += "key:" + item.Key + ";value:" + item.Value + Environment.NewLine;
            }
            return str;
        }

        /// <summary>
        /// 获取或设置推荐商品列表
        /// </summary>
        public List<RecommendItemInfo> RecommendItemInfos
        {
            get;
            set;
        }

        /// <summary>
        /// 获取或设置二维码图片路径
        /// </summary>
        public string QrCodeFilePath
        {
            get;
            set;
        }
        /// <summary>
        /// 获取或设置二维码图片标题
        /// </summary>
        public string QrCodeTitle
        {
            get;
            set;
        }
        /// <summary>
        /// 获取或设置红色字体提示说明
        /// </summary>
        public string RedFontTitle
        {
            get;
            set;
        }
        /// <summary>
        /// 获取或设置是否已经呈现的标记
        /// </summary>
        public bool IsDisplay {
            get;
            set;
        }
    }
}
