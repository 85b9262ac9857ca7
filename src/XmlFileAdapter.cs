using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace ViceController
{
    /// <summary>
    /// Keeps the settings in one XML file in the program's own folder.
    /// </summary>
    public static class XmlFileAdapter
    {
        private static string _filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SettingInfo.xml");
        private static XmlSerializer _serializer = new XmlSerializer(typeof(SettingInfo));

        /// <summary>
        /// Returns true once the file is saved and false when saving fails.
        /// </summary>
        public static bool Write(SettingInfo settingInfo)
        {
            bool rlt = false;
            try
            {
                using (StreamWriter writer = new StreamWriter(_filePath))
                {
                    _serializer.Serialize(writer, settingInfo);
                }
                rlt = true;
            }
            catch (Exception)
            {
            }
            return rlt;
        }

        /// <summary>
        /// Returns what was last saved, or the defaults when there is no file or it can't be read.
        /// The serializer fills the lists' getters, which hand out copies, so the lists are read
        /// from the file on their own.
        /// </summary>
        public static SettingInfo Read()
        {
            SettingInfo rlt = new SettingInfo();
            try
            {
                if (File.Exists(_filePath))
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(_filePath);
                    using (XmlNodeReader reader = new XmlNodeReader(document))
                    {
                        rlt = (SettingInfo)_serializer.Deserialize(reader);
                    }
                    rlt.PlayFileList = ReadList(document, "PlayFileList");
                    rlt.AdvertList = ReadList(document, "AdvertList");
                }
            }
            catch (Exception)
            {
                rlt = new SettingInfo();
            }
            return rlt;
        }

        private static List<String> ReadList(XmlDocument document, string listName)
        {
            List<String> rlt = new List<String>();
            foreach (XmlNode node in document.SelectNodes("/SettingInfo/" + listName + "/string"))
            {
                rlt.Add(node.InnerText);
            }
            return rlt;
        }
    }
}
