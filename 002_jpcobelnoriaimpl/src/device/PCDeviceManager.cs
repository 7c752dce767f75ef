/*
 * Device manager for PCs, registered as module PCDevice and obtained by actions through
 * DeviceManagerFactory. It reads XML files from client/data under WinDevice.GetClientDirectory():
 * common.xml becomes the common entry, and every other file becomes a device keyed by its UUID.
 * Only UpdateAll, DeleteAll, Get and List work; the other members throw NotImplementedException.
 * UpdateAll must run before Get, List or DeleteAll, since they read the dictionary it creates.
 */
using System;
using System.Collections.Generic;
using System.Text;
using jp.co.belnoria.ios.device;
using jp.co.belnoria.ios.check;
using jp.co.belnoria.ws;
using System.Security.Cryptography;

namespace jp.co.belnoria.impl.device
{
    [Module(Name = "PCDevice")]
    public class PCDeviceManager : IDeviceManager
    {
        const string licprefix = "W_";
        const string commonfile = "common.xml";

        /// <summary>
        /// Rebuilt from scratch on every UpdateAll, so devices whose files were removed drop out.
        /// </summary>
        Dictionary<string, IDeviceInfo> _devices;
        /// <summary>
        /// Stays null when the folder has no common.xml.
        /// </summary>
        IDeviceInfo _common;

        bool IDeviceManager.Save()
         {
             throw new NotImplementedException();
         }

        bool IDeviceManager.UpdateAll(bool force)
        {
            _devices = new Dictionary<string, IDeviceInfo>();
            _common = null;

            var clientdir = System.IO.Path.Combine(WinDevice.GetClientDirectory(), "client", "data");
            foreach (var fi in Util.FileUtil.GetFiles(clientdir, "*.xml", false))
            {
                // The common file is recognised by a case-insensitive name match.
                if (string.Compare(fi.Name, commonfile, true) == 0)
                {
                    _common = new PCDeviceInfo(fi.FullName);
                }
                else
                {
                    var info = new PCDeviceInfo(fi.FullName);
                    // Files without a UUID are skipped. Two files with the same UUID make
                    // Dictionary.Add throw.
                    if (!string.IsNullOrEmpty(info.UUID))
                    {
                        _devices.Add(info.UUID, info);
                    }
                }
            }

            return true;
        }

        bool IDeviceManager.Update(string UUID, bool force)
        {
            throw new NotImplementedException();
        }

        bool IDeviceManager.Delete(string UUID, bool removeFile)
        {
            throw new NotImplementedException();
        }

        bool IDeviceManager.DeleteAll(bool removeFile)
        {
            var clientdir = WinDevice.GetClientDirectory();
            // With no client directory there is nothing to delete, and the call reports success.
            if (string.IsNullOrEmpty(clientdir))
            {
                return true;
            }

            SHA1 sha1 = SHA1.Create();

            var dir = System.IO.Path.Combine(clientdir, "client", "data");

            foreach (var d in _devices.Values)
            {
                // The file name is the SHA-1 of the UUID's UTF-8 bytes as hex. BitConverter gives
                // "AB-CD-…" and the Replace below strips the dashes, leaving 40 uppercase hex
                // digits plus ".xml". Device files loaded under any other name are not deleted.
                var targetfile = System.BitConverter.ToString(sha1.ComputeHash(Encoding.UTF8.GetBytes(d.UUID)));
                string file = System.IO.Path.Combine(dir, targetfile.Replace("-", "") + ".xml");
                if (System.IO.File.Exists(file))
                {
                    System.IO.File.Delete(file);
                }
            }

            var commonfn = System.IO.Path.Combine(dir, commonfile);
            if (System.IO.File.Exists(commonfn))
            {
                System.IO.File.Delete(commonfn);
            }

            return true;
        }

        bool IDeviceManager.CheckHash()
        {
            throw new NotImplementedException();
        }

        void IDeviceManager.CheckAll(IChecker c)
        {
            throw new NotImplementedException();
        }

        IDeviceInfo IDeviceManager.Get(string uuid)
        {
            // A null or empty UUID selects the common entry, which may itself be null.
            if (string.IsNullOrEmpty(uuid))
            {
                return _common;
            }

            IDeviceInfo ret;
            if (_devices.TryGetValue(uuid, out ret))
            {
                return ret;
            }

            // An unknown UUID returns null, not an exception.
            return null;
        }

        IEnumerable<IDeviceInfo> IDeviceManager.List()
        {
            // This is the current dictionary's value view. A later UpdateAll builds a new
            // dictionary, so a view taken earlier keeps the old set.
            return _devices.Values;
        }

        int IDeviceManager.CountDevice()
        {
            throw new NotImplementedException();
        }

        int IDeviceManager.CountUnmatchDevice()
        {
            throw new NotImplementedException();
        }

        DateTime IDeviceManager.LastUpdate
        {
            get { throw new NotImplementedException(); }
        }

        DateTime IDeviceManager.LastCollation
        {
            get { throw new NotImplementedException(); }
        }

        void IDeviceManager.Set(Object o, bool? watchermode)
        {
            throw new NotImplementedException();
        }
    }
}
