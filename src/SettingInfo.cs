/*
 * Holds display and playback settings as plain properties with defaults. String setters ignore
 * null or blank input and store trimmed text, so a setting can be changed but not cleared.
 * PlayPicSpeed snaps its input to a multiple of 0.5. Both list properties copy on the way in and
 * on the way out, so no caller shares the stored list.
 */
using System;
using System.Collections.Generic;

namespace ViceController
{
    public class SettingInfo
    {
        private bool _isUseVice = false;

        public bool IsUseVice
        {
            get { return _isUseVice; }
            set { _isUseVice = value; }
        }
        private bool _isFullScreenPlay;
        public bool IsFullScreenPlay
        {
            get { return _isFullScreenPlay; }
            set { _isFullScreenPlay = value; }
        }
        private bool _isUseItemPic;
        public bool IsUseItemPic
        {
            get { return _isUseItemPic; }
            set { _isUseItemPic = value; }
        }

        private bool _isShowItemList = true;
        public bool IsShowItemList
        {
            get { return _isShowItemList; }
            set { _isShowItemList = value; }
        }

        private decimal _playPicSpeed = 1.5m;
        public decimal PlayPicSpeed
        {
            get { return _playPicSpeed; }
            set 
            {
                // Values at or below 0.5 are ignored and the previous speed is kept.
                if (value > 0.5m)
                {
                    try
                    {
                        // Counts 0.5 steps, rounds to one decimal, then takes the ceiling: 1.2
                        // gives 2.4, so 3 steps and 1.5; 1.01 gives 2.02, rounded to 2.0, so 2
                        // steps and 1.0; 0.51 gives 1.02, so 1 step and 0.5.
                        int steps = Convert.ToInt32(Math.Ceiling(Math.Round(value / 0.5m, 1)));
                        if (steps > 0)
                        {
                            _playPicSpeed = steps * 0.5m;
                        }                        
                    }
                    catch (Exception)
                    {
                        // A value too large for the division or for an Int32 step count throws
                        // OverflowException, and the speed resets to 1.5.
                        _playPicSpeed = 1.5m;                       
                    }
                }
            }
        }

        private String _itemPicPath = String.Empty;
        public String ItemPicPath
        {
            get { return _itemPicPath; }
            set 
            {
                if (value != null && !String.IsNullOrEmpty(value.Trim()))
                {
                    _itemPicPath = value.Trim();
                }
            }
        }

        private String _itemPicFormat = ".JPG";
        public String ItemPicFormat
        {
            get { return _itemPicFormat; }
            // Unlike the other string setters, this one has no null check, so assigning null
            // throws NullReferenceException and blank input is stored as empty.
            set { _itemPicFormat = value.Trim(); }
        }
        private String _qrCodePath = String.Empty;

        public String QRCodePath
        {
            get { return _qrCodePath; }
            set 
            {
                if (value != null && !String.IsNullOrEmpty(value.Trim()))
                {
                    _qrCodePath = value.Trim();
                }
            }
        }
        /// <summary>
        /// Has no initializer, so LogoPath reads null until a non-blank path is set.
        /// </summary>
        private String _logoPath;
        public String LogoPath
        {
            get { return _logoPath; }
            set 
            {
                if (value != null && !String.IsNullOrEmpty(value.Trim()))
                {
                    _logoPath = value.Trim();
                }
            }
        }

        private String _welcomeMsg = "欢迎光临本店！";
        public String WelcomeMsg
        {
            get { return _welcomeMsg; }
            set 
            {
                if (value != null && !string.IsNullOrEmpty(value.Trim()))
                {
                    _welcomeMsg = value.Trim();
                }
            }
        }


        private List<String> _playFileList;
        public List<String> PlayFileList
        {
            get 
            {
                // Returns a fresh copy each time, so adding to the result does not change the
                // setting; an unset list reads as empty.
                List<String> temp = new List<string>();
                if (_playFileList != null && _playFileList.Count > 0)
                {
                    foreach (String filePath in _playFileList)
                    {
                        temp.Add(filePath);
                    }
                }
                return temp; 
            }
            set 
            {
                // Stores a copy of the given list; null or empty input becomes an empty list.
                List<String> temp = new List<string>();
                if (value != null && value.Count > 0)
                {
                    foreach (String filePath in value)
                    {
                        temp.Add(filePath);
                    }
                }
                _playFileList = temp; 
            }
        }


        private List<String> _advertList;
        public List<String> AdvertList
        {
            // Uses the same copy-in, copy-out handling as PlayFileList.
            get
            {
                List<String> temp = new List<string>();
                if (_advertList != null && _advertList.Count > 0)
                {
                    foreach (String filePath in _advertList)
                    {
                        temp.Add(filePath);
                    }
                }
                return temp;
            }
            set
            {
                List<String> temp = new List<string>();
                if (value != null && value.Count > 0)
                {
                    foreach (String filePath in value)
                    {
                        temp.Add(filePath);
                    }
                }
                _advertList = temp;
            }
        }
    }
}
