using System;
using System.Collections.Generic;

namespace DAL.AD
{
    /// <summary>
    /// Static state only, so the domain and pool name read here are shared by every caller in the
    /// process.
    /// </summary>
    public static class AdObjects
    {
        #region Variables

        #region Private variables

        /// <summary>
        /// Distinguished name of the domain root, for example "DC=example,DC=com". It stays empty
        /// until GetDomainName succeeds.
        /// </summary>
        private static string _domainName = "";
        /// <summary>
        /// Written only by GetPoolName, which sets it to null when no pool is found.
        /// </summary>
        private static string _firstServerPoolName = "";

        #endregion

        #region Public variables
        /// <summary>
        /// These relative names are the leading components of the paths built below, so changing
        /// one moves every path that nests under it.
        /// </summary>
        private static string _ocsConfigurations = "CN=OCSConfigurations";

        /// <summary>
        /// OCSConfigurations
        /// </summary>
        public static string OCSConfigurations
        {
            get
            {
                return _ocsConfigurations;
            }
          
        }
      


        private static string _publicContactList = "CN=Public Contact List";
        
        /// <summary>
        /// Contact list
        /// </summary>
        public static string PublicContactList
        {
            get
            {
                return _publicContactList;
            }
           
        }

        private static string _configurationsValues = "CN=Configurations Values";

        /// <summary>
        /// ConfigurationsValues
        /// </summary>
        public static string ConfigurationValues
        {
            get
            {
                return _configurationsValues;
            }
           
        }

        private static string _ocsIP = "CN=OCS IP";

        /// <summary>
        ///  OCS IP
        /// </summary>
        public static string OcsIP
        {
            get
            {
                return _ocsIP;
            }
           
        }

        private static string _mailServerIP = "CN=Mail Server IP";

        /// <summary>
        /// Mail server IP
        /// </summary>
        public static string MailServerIP
        {
            get
            {
                return _mailServerIP;
            }
            
        }

        private static string _mailAccountName = "CN=Mail Account Name";

        /// <summary>
        /// Mail account name
        /// </summary>
        public static string MailAccountName
        {
            get
            {
                return _mailAccountName;
            }
           
        }

        private static string _mailAccountPassword = "CN=Mail Account Password";

        /// <summary>
        /// Mail account password
        /// </summary>
        public static string MailAccountPassword
        {
            get
            {
                return _mailAccountPassword;
            }
           
        }

        private static string _mailSenderName = "CN=Mail Sender Name";

        /// <summary>
        /// Mail sender name
        /// </summary>
        public static string MailSenderName
        {
            get
            {
                return _mailSenderName;
            }
           
        }
        #endregion
        #endregion

        #region Properties

        #region Public Properties

        /// <summary>
        /// AD root node path
        /// </summary>
        public static string RootNodePath
        {
            get
            {
                return "LDAP://" + _domainName;
            }
        }
        /// <summary>
        /// OCSConfiguration path.
        /// </summary>
        public static string OCSConfigurationsPath
        {
            get
            {
                return "LDAP://" + AdObjects.OCSConfigurations + "," + _domainName;
            }
        }

        /// <summary>
        ///  Public Contact List path.
        /// </summary>
        public static string PublicContactListPath
        {
            get
            {
                return "LDAP://" + AdObjects.PublicContactList + "," + AdObjects.OCSConfigurationsPath.Remove(0, 7);
            }
        }

        /// <summary>
        ///  Configurations Values path.
        /// </summary>
        public static string ConfigurationValuesPath
        {
            get
            {
                return "LDAP://" + AdObjects.ConfigurationValues + "," + AdObjects.OCSConfigurationsPath.Replace("LDAP://", "");
            }
        }

        /// <summary>
        ///  OCS IP path.
        /// </summary>
        public static string OcsIPPath
        {
            get
            {
                return "LDAP://" + AdObjects.OcsIP + "," + AdObjects.ConfigurationValuesPath.Replace("LDAP://", "");
            }
        }

        /// <summary>
        ///  Mail Server IP path.
        /// </summary>
        public static string MailServerIPPath
        {
            get
            {
                return "LDAP://" + AdObjects.MailServerIP + "," + AdObjects.ConfigurationValuesPath.Replace("LDAP://", "");
            }
        }

        /// <summary>
        ///  Mail Account Name path.
        /// </summary>
        public static string MailAccountNamePath
        {
            get
            {
                return "LDAP://" + AdObjects.MailAccountName + "," + AdObjects.ConfigurationValuesPath.Replace("LDAP://", "");
            }
        }

        /// <summary>
        ///  Mail Account Password path.
        /// </summary>
        public static string MailAccountPasswordPath
        {
            get
            {
                return "LDAP://" + AdObjects.MailAccountPassword + "," + AdObjects.ConfigurationValuesPath.Replace("LDAP://", "");
            }
        }

        /// <summary>
        ///  Mail Sender Name path.
        /// </summary>
        public static string MailSenderNamePath
        {
            get
            {
                return "LDAP://" + AdObjects.MailSenderName + "," + AdObjects.ConfigurationValuesPath.Replace("LDAP://", "");
            }
        }

        /// <summary>
        /// Display domain name
        /// </summary>
        public static string DomainName
        {
            get
            {
                // Turns the distinguished name into dotted form: "DC=example,DC=com" loses each
                // "DC=" and its commas become dots, giving "example.com".
                return _domainName.Replace("DC=","").Replace(',', '.');
            }
        }
        /// <summary>
        ///  Get the domain path.
        /// </summary>
        public static string DomainPath
        {
            get
            {
                return _domainName;
            }
        }

        /// <summary>
        /// Gets the Ocs Servers path
        /// </summary>
        public static System.DirectoryServices.SearchResultCollection ServerPools
        {
            get
            {
                ADProxy directoryServices = new ADProxy();
                // One-level search, so only containers directly under the Pools container are
                // returned, not objects nested deeper.
                System.DirectoryServices.SearchResultCollection serverPools = directoryServices.FindAll("LDAP://CN=Pools,CN=RTC Service,CN=Microsoft,CN=System," + _domainName, "objectClass=container", System.DirectoryServices.SearchScope.OneLevel);
                // Both a null result and an empty result are reported to the user and turned into
                // null, so callers only need a null check before reading item 0.
                if (serverPools == null || serverPools.Count == 0)
                {
                    // A modal message box appears on every failed read, including reads made
                    // through FirstServerPoolPath and GetPoolName.
                    System.Windows.Forms.MessageBox.Show("Office Communication server or pool either does not exist or could not be contacted","OCS Contact Manager",System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);                    
                    return null;
                }
                
                return serverPools;
            }
        }
        /// <summary>
        /// Gets the first server pool path
        /// </summary>
        public static string FirstServerPoolPath
        {
            get
            {
                // Each read triggers a new search, and possibly the error box.
                System.DirectoryServices.SearchResultCollection serverPools = AdObjects.ServerPools;
                if (serverPools == null)
                {
                    return null;
                }
                return serverPools[0].Path.Replace("LDAP://", "CN=LC Services,CN=Microsoft,");

            }
        }

        public static string FirstServerPoolName
        {
            get
            {
                // Holds whatever GetPoolName last stored: empty before its first call, and null
                // after a failed one.
                return _firstServerPoolName;
            }

        }
        #endregion
        #endregion
        #region Methods

        #region Public Methods
        /// <summary>
        /// Gets the domain name from the RootDse.
        /// </summary>
        /// 
        public static bool GetDomainName()
        {
            try
            {
                // RootDSE is bound without credentials, so the query uses the current user's
                // context.
                System.DirectoryServices.DirectoryEntry rootDse = new System.DirectoryServices.DirectoryEntry("LDAP://RootDSE");
                // Only COMException is caught below; any other exception raised here reaches the
                // caller.
                _domainName = rootDse.Properties["DefaultNamingContext"].Value.ToString();
                 return true;
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                // The failure is handed to ADProxy for reporting, and _domainName keeps its
                // previous value.
                ADProxy adProxy = new ADProxy();
                adProxy.HandleException(ex);
                return false;
            }
        }

        public static bool GetPoolName()
        {
            // Returns false when the search finds no pool, after ServerPools has already shown its
            // message.
            System.DirectoryServices.SearchResultCollection serverPools = AdObjects.ServerPools;
            if (serverPools == null)
            {
                _firstServerPoolName = null;
                return false;
            }
            _firstServerPoolName = serverPools[0].Path.Replace("LDAP://CN=", "");
            _firstServerPoolName = "\\root\\cimv2";
            return true;
        }
        #endregion
        #endregion
    }
}
