/*
 * Reads one PC file in the shape PCList.WritePC writes: its serial becomes the UUID and its Done
 * element gives IsChecked. Both are read once, when the object is made, while OpenStream reopens
 * the file on each call.
 */
using System;
using System.IO;
using System.Xml.XPath;
using jp.co.belnoria.ios.device;
using jp.co.belnoria.impl.ios.device;

namespace jp.co.belnoria.impl.device
{
    /// <summary>
    /// One PC file: UUID is its serial, IsChecked its Done (set by the client once it applied them).
    /// </summary>
    public class PCDeviceInfo : IDeviceInfo
    {
        readonly string _path;

        public PCDeviceInfo(string path)
        {
            _path = path;
            var nav = new XPathDocument(DeviceIO.ReadFile(path)).CreateNavigator();
            // A missing SerialNumber element leaves UUID null.
            UUID = nav.SelectSingleNode("/PC/SerialNumber")?.Value;
            // Only the exact text "true" counts, which is how XElement writes a true bool; a
            // missing Done element gives false.
            IsChecked = nav.SelectSingleNode("/PC/Done")?.Value == "true";
        }

        public string UUID { get; private set; }

        public bool IsChecked { get; private set; }

        public Stream OpenStream()
        {
            return DeviceIO.ReadFile(_path);
        }

        public string Name
        {
            get { throw new NotImplementedException(); }
        }

        public DateTime Registered
        {
            get { throw new NotImplementedException(); }
        }

        public bool IsMatched
        {
            get { throw new NotImplementedException(); }
        }

        public int UnMatchCount
        {
            get { throw new NotImplementedException(); }
        }

        public void CheckUnique()
        {
            throw new NotImplementedException();
        }
    }
}
