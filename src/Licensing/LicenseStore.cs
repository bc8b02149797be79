/*
 * Keeps license data in memory and mirrors it to one XML file: owner, product, edition, serial
 * number and note as root attributes, plus a name-to-serial map, an activated-license list and a
 * revoked-key list. The constructor loads the file that GetStorePath locates, or writes a fresh
 * one when the file is missing. Most mutators change memory and then call Save, which rewrites the
 * whole file from current state. The property setters change memory only, so their changes persist
 * only after a later Save, TrySave or Configure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Licensing
{
    /// <summary>
    /// Application Configuration class
    /// </summary>
    internal class LicenseStore
    {
        #region Private Fields

        /// <summary>
        /// Activated license numbers, kept in the upper-case form Activate stores and persisted as
        /// License elements.
        /// </summary>
        private List<string> _approvedLicenseList = new List<string>();
        /// <summary>
        /// Keys are unique, so a duplicate Name in the loaded file makes Dictionary.Add throw while
        /// the store is being constructed.
        /// </summary>
        internal Dictionary<string, string> StoredValues = new Dictionary<string, string>();
        /// <summary>
        /// Written as Module elements under ApprovedModuleList and read back from there; this class
        /// itself never adds to it.
        /// </summary>
        internal List<string> RevokedKeys = new List<string>();
        private string _LicenseOwner = "";
        private string _LicensedProduct = "";
        private string _LicenseEdition = "";
        private string _SerialNumber = "";
        public string Note = "";

       #endregion

        #region Constructor
       
        internal LicenseStore()
        {
            // Resolving the path may create a folder; a missing file is replaced by one holding
            // empty values and no list entries.
            string cfPath = GetStorePath();
            if (File.Exists(cfPath)) LoadConfiguration();
            else
            {
                Save();
                return;
            }
        }
               
        #endregion

        #region Public Methods

        /// <summary>
        /// An empty or unknown name yields an empty string instead of an exception.
        /// </summary>
        internal string GetValue(string _CompanyName)
        {
            if (_CompanyName.Length == 0) return "";
            try
            {
                if (StoredValues.ContainsKey(_CompanyName)) return StoredValues[_CompanyName];
                else return "";
            }
            catch { return ""; }
        }

        /// <summary>
        /// An empty name or serial is ignored and nothing is written; otherwise the entry is
        /// inserted or overwritten and the whole store is saved.
        /// </summary>
        internal void SetValue(string _CompanyName, string _SerialNumber)
        {
            if (_CompanyName.Length == 0 || _SerialNumber.Length == 0) return;
            if (StoredValues.ContainsKey(_CompanyName))
                StoredValues[_CompanyName] = _SerialNumber;
            else
                StoredValues.Add(_CompanyName, _SerialNumber);
            Save();
        }

        internal string GetSerialNumber()
        {
            try
            {
                return _SerialNumber;
            }
            catch { return ""; }
        }

        /// <summary>
        /// Unlike SetValue, this accepts an empty serial and saves it.
        /// </summary>
        internal void SetSerialNumber(string _SerialNumber)
        {
            this._SerialNumber = _SerialNumber;
            Save();
        }

        internal bool IsActivated(string _LicenseNumber)
        {
            // The lookup is case sensitive against the entries Activate stores, so "AB12" matches
            // but "ab12" does not.
            if (_LicenseNumber.Length == 0) return false;
            else if (_approvedLicenseList.Contains(_LicenseNumber)) return true;
            else return false;
        }

        internal void Activate(string _LicenseNumber)
        {
            // Activate("ab12") stores "AB12"; a number that is already present causes no write.
            _LicenseNumber = _LicenseNumber.ToUpper();
            if (_LicenseNumber.Length == 0) return;
            if (!_approvedLicenseList.Contains(_LicenseNumber))
            {
                _approvedLicenseList.Add(_LicenseNumber);
                Save();
            }
        }

        internal void Deactivate(string _LicenseNumber)
        {
            if (_LicenseNumber.Length == 0) return;
            if (_approvedLicenseList.Contains(_LicenseNumber))
            {
                _approvedLicenseList.Remove(_LicenseNumber);
                Save();
            }
        }

        /// <summary>
        /// Turns any exception from Save, such as an I/O or access error, into a false result
        /// instead of letting it propagate.
        /// </summary>
        internal bool TrySave()
        {
            try
            {
                Save();
                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Sets all three descriptive fields and saves once, whereas the individual property
        /// setters do not save.
        /// </summary>
        public void Configure(string _Owner, string _Product, string _Edition)
        {
            _LicenseOwner = _Owner;
            _LicensedProduct = _Product;
            _LicenseEdition = _Edition;
            Save();
        }
        public string LicenseOwner
        {
            get { return _LicenseOwner; }
            set { _LicenseOwner = value; }
        }

        public string LicensedProduct
        {
            get { return _LicensedProduct; }
            set { _LicensedProduct = value; }
        }

        public string LicenseEdition
        {
            get { return _LicenseEdition; }
            set { _LicenseEdition = value; }
        }

       #endregion

        #region Private Methods

        /// <summary>
        /// Builds a new document from memory and overwrites the file. UserName holds the serial
        /// number, UniqueID the note, Pass1 the owner, CName the product and Mod1 the edition.
        /// LoadConfiguration reads these same names back, so the two methods must change together.
        /// </summary>
        internal void Save()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("ApplicationConfig");
            doc.AppendChild(root);

            root.SetAttribute("UserName", _SerialNumber);
            root.SetAttribute("UniqueID", Note);
            root.SetAttribute("Pass1", _LicenseOwner);
            root.SetAttribute("CName", _LicensedProduct);
            root.SetAttribute("Mod1", _LicenseEdition);

            XmlElement nodeElement;

            //CompanyNameList Group
            nodeElement = doc.CreateElement("CompanyNameList");
            XmlNode _CompanyNameListGroup = root.AppendChild(nodeElement);

            foreach (string companyName in StoredValues.Keys)
            {
                nodeElement = doc.CreateElement("CompanyName");

                _CompanyNameListGroup.AppendChild(nodeElement);

                nodeElement.SetAttribute("Name", companyName);
                nodeElement.SetAttribute("SerialNumber", StoredValues[companyName]);
            }

            //ApprovedLicenseList Group
            nodeElement = doc.CreateElement("ApprovedLicenseList");
            XmlNode _ApprovedLicenseListGroup = root.AppendChild(nodeElement);

            foreach (string licenseNumber in _approvedLicenseList)
            {
                nodeElement = doc.CreateElement("License");

                _ApprovedLicenseListGroup.AppendChild(nodeElement);

                nodeElement.SetAttribute("Name", licenseNumber);
            }

            //ApprovedModuleList Group
            nodeElement = doc.CreateElement("ApprovedModuleList");
            XmlNode _ApprovedModuleListGroup = root.AppendChild(nodeElement);

            foreach (string revokedKey in RevokedKeys)
            {
                nodeElement = doc.CreateElement("Module");

                _ApprovedModuleListGroup.AppendChild(nodeElement);

                nodeElement.SetAttribute("Name", revokedKey);
            }

            // I/O exceptions reach the caller; only TrySave catches them.
            doc.Save(GetStorePath());
        }

        private void LoadConfiguration()
        {
            string cfPath = GetStorePath();
            if (!File.Exists(cfPath)) return;

            XmlDocument doc = new XmlDocument();
            // With no resolver, external DTDs or entities referenced by the file are not fetched
            // during Load.
            doc.XmlResolver = null;
            doc.Load(cfPath);
            // The cast expects the root element to be the first node; a leading declaration or
            // comment would throw InvalidCastException.
            XmlElement root = (XmlElement)doc.FirstChild;

            // An absent attribute reads as an empty string, because GetAttribute returns "" when
            // the attribute is missing.
            this._SerialNumber = root.GetAttribute("UserName");
            this.Note = root.GetAttribute("UniqueID");
            this._LicenseOwner = root.GetAttribute("Pass1");
            this._LicensedProduct = root.GetAttribute("CName");
            this._LicenseEdition = root.GetAttribute("Mod1");

            //CompanyNameList Group
            XmlNode _ListGroup = root.SelectSingleNode("CompanyNameList");
            // Each group is optional. An absent group leaves its collection empty, and entries are
            // appended to whatever the collections already hold.
            if (_ListGroup != null)
            {
                foreach (XmlElement _CompanyNameNode in _ListGroup.SelectNodes("CompanyName"))
                {
                    StoredValues.Add(_CompanyNameNode.GetAttribute("Name"), _CompanyNameNode.GetAttribute("SerialNumber"));
                }
            }

            //ApprovedLicenseList Group
            _ListGroup = root.SelectSingleNode("ApprovedLicenseList");
            if (_ListGroup != null)
            {
                foreach (XmlElement _LicenseNode in _ListGroup.SelectNodes("License"))
                {
                    _approvedLicenseList.Add(_LicenseNode.GetAttribute("Name"));
                }

            }

            //ApprovedModuleList Group
            _ListGroup = root.SelectSingleNode("ApprovedModuleList");
            if (_ListGroup != null)
            {
                foreach (XmlElement _ModuleNode in _ListGroup.SelectNodes("Module"))
                {
                    RevokedKeys.Add(_ModuleNode.GetAttribute("Name"));
                }
            }
        }

        /// <summary>
        /// Tries three folders in order and returns the config path in the first one that exists or
        /// can be created: common application data, a subfolder of the personal documents folder,
        /// then HOMEDRIVE plus HOMEPATH. Creation errors are swallowed and logged.
        /// </summary>
        internal static string GetStorePath()
        {
            List<string> lmList = new List<string>();
            lmList.Add(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
            lmList.Add(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\SYTAREX Software\\Invoice System");
            // A missing variable concatenates as empty. If both are missing, the candidate is "",
            // and the exception CreateDirectory throws for it is caught, so the loop moves on.
            lmList.Add(Environment.GetEnvironmentVariable("HOMEDRIVE") + Environment.GetEnvironmentVariable("HOMEPATH"));

            foreach (string lmPath in lmList)
            {
                if (Directory.Exists(lmPath))
                {
                    return BuildStorePath(lmPath);
                }
                else
                {
                    SecurityHelper.WriteLog("Creating Directory : " + lmPath);

                    try
                    {
                        Directory.CreateDirectory(lmPath);
                    }
                    catch
                    {
                    }
                    if (Directory.Exists(lmPath))
                    {
                        return BuildStorePath(lmPath);
                    }
                    else
                    {
                        SecurityHelper.WriteLog("Error creating Directory." + lmPath);
                    }

                }

            }

            // With no usable folder, a bare file name is returned, which file APIs resolve against
            // the current working directory.
            return "SYTAREX Serial Number.config";
        }

        private static string BuildStorePath(String folderPath)
        {
            // Joins with a literal backslash, so the result uses Windows separators.
            return folderPath + "\\SYTAREX Serial Number.config";
        }

        #endregion
    }
}
