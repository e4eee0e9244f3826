using System;
using System.Collections.Generic;

using System.DirectoryServices;

using System.Windows.Forms;
using ContactManager;
namespace DAL.AD
{
    public class ADProxy
    {
        #region Generic Services AD Management

        #region Generic functions
        /// <summary>
        /// this function provides a way to create an object in AD without worring to check if the parent path is invalid
        /// </summary>
        /// <param name="name">name of object to be created</param>
        /// <param name="path">path of parent object</param>
        /// <param name="schemaClassName">Schema Class Name</param>
        /// <returns></returns>
        public bool Create(string name, string path, string schemaClassName)
        {
            // Without a domain path nothing is attempted and false is returned.
            if (AdObjects.DomainPath == null)
                return false;
            try
            {
                // name is inserted as-is for the existence check and passed as-is to Children.Add,
                // so it must already be a complete relative name with its attribute prefix. An
                // object that already exists counts as success, which makes repeated calls
                // harmless.
                if (!DirectoryEntry.Exists(path.Insert(7, name + ",")))
                {
                    DirectoryEntry newObject = new DirectoryEntry(path);
                    DirectoryEntries entries = newObject.Children;
                    newObject = entries.Add(name, schemaClassName);
                    newObject.CommitChanges();

                }
                return true;
            }
            catch (System.Runtime.InteropServices.COMException comException)
            {
                HandleException(comException);

                return false;

            }
        }
        /// <summary>
        /// this function will delete an object from active directory
        /// </summary>
        /// <param name="objectName"></param>
        /// <param name="parentPath">path of parent object wich will hold our child object </param>
        /// <returns></returns>
        public bool Delete(string objectName, string parentPath)
        {

            // The object name is DN-escaped before it is placed ahead of the parent path, so
            // commas or plus signs in it stay part of the name.
            string childPath = parentPath.Insert(7, "CN=" + EscapeDnValue(objectName) + ",");
            if (DirectoryEntry.Exists(childPath))
            {

                try
                {
                    DirectoryEntry parent = new DirectoryEntry(parentPath);
                    parent.Children.Remove(new DirectoryEntry(childPath));
                    parent.CommitChanges();
                    return true;
                }
                catch (System.Runtime.InteropServices.COMException comException)
                {
                    HandleException(comException);

                    return false;

                }
            }
            else
            {
                // A missing object is reported with a plain Windows Forms box rather than through
                // the console, and counts as failure.
                MessageBox.Show(objectName + " doesn't exist");
                return false;
            }
        }
        /// <summary>
        /// this function will search and return result based on our search criteria
        /// </summary>
        /// <param name="objectPath">AD object path</param>
        /// <param name="filter">search filter </param>
        /// <param name="searchScope">search scope</param>
        /// <returns></returns>
        public SearchResultCollection FindAll(string objectPath, string filter, SearchScope searchScope)
        {
            // On a COM error the message is shown and null is returned, so a null result here
            // means the search failed rather than that it found nothing.
            DirectoryEntry root = new DirectoryEntry(objectPath);
            DirectorySearcher searcher = new DirectorySearcher(root, filter);
            searcher.SearchScope = searchScope;
            try
            {
                return searcher.FindAll();
            }
            catch (System.Runtime.InteropServices.COMException comException)
            {
                HandleException(comException);

                return null;
            }
        }
        /// <summary>
        /// this function will search and return one result from ad
        /// </summary>
        /// <param name="objectPath">AD object path</param>
        /// <param name="filter">search filter </param>
        /// <param name="searchScope">search scope</param>
        /// <returns></returns>
        public SearchResult FindOne(string objectPath, string filter, SearchScope searchScope)
        {
            DirectoryEntry root = new DirectoryEntry(objectPath);
            DirectorySearcher searcher = new DirectorySearcher(root, filter);
            searcher.SearchScope = searchScope;
            try
            {
                // Null comes back both when nothing matches and after a handled COM error.
                return searcher.FindOne();
            }
            catch (System.Runtime.InteropServices.COMException comException)
            {
                HandleException(comException);

                return null;
            }
        }

        /// <summary>
        /// Escapes a value for an LDAP search filter. The backslash is replaced first so that the
        /// backslashes added by the later replacements are not escaped again; for example "a*(b)"
        /// becomes "a\2a\28b\29". Null or empty input is returned unchanged.
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            return value.Replace("\\", "\\5c").Replace("*", "\\2a").Replace("(", "\\28").Replace(")", "\\29").Replace("\0", "\\00");
        }

        /// <summary>
        /// Escapes a value for use inside a distinguished-name component, replacing the backslash
        /// first for the same reason; for example "Smith, John" becomes "Smith\, John".
        /// </summary>
        private static string EscapeDnValue(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            return value.Replace("\\", "\\\\").Replace(",", "\\,").Replace("+", "\\+").Replace("\"", "\\\"").Replace("<", "\\<").Replace(">", "\\>").Replace(";", "\\;").Replace("=", "\\=");
        }
        #endregion

        #region Search AD Users
        /// <summary>
        /// this function will search and tell us whether the user exists
        /// </summary>
        /// <param name="userCN">employee name</param>
        /// <returns></returns>
        public byte IsUserExist(string userCN)
        {
            // Returns 0 when no user with that cn exists under the root, 1 when one does, and
            // otherwise the code from HandleException, so any value above 1 means the search
            // failed.
            DirectoryEntry root = new DirectoryEntry(AdObjects.RootNodePath);
            DirectorySearcher searcher = new DirectorySearcher(root, "(&(objectClass=user)(cn=" + EscapeFilterValue(userCN) + "))");
            searcher.SearchScope = SearchScope.Subtree;
            try
            {
                SearchResult userDetails = searcher.FindOne();
                if (userDetails == null) //employee does not exist
                    return 0;
                else
                    return 1;
            }
            catch (System.Runtime.InteropServices.COMException comException)
            {
                return HandleException(comException);

            }
        }

        #endregion

        #region Configurations

        /// <summary>
        /// Builds the tree top-down: the root configuration container, then the contact-list and
        /// configuration-values containers under it, then one container per mail setting. Because
        /// Create returns true for existing objects, the method can be rerun. Its result reports
        /// only whether the root step succeeded, not whether the children did.
        /// </summary>
        public bool CreateOCSConfigurations()
        {

            if (Create(AdObjects.OCSConfigurations, "LDAP://" + AdObjects.DomainPath, "container"))
            {
                Create(AdObjects.PublicContactList, AdObjects.OCSConfigurationsPath, "container");
                //Configurations section
                if (Create(AdObjects.ConfigurationValues, AdObjects.OCSConfigurationsPath, "container"))
                {
                    // The mail-setting containers are created only when their parent exists or was
                    // just created.
                    Create(AdObjects.MailServerIP, AdObjects.ConfigurationValuesPath, "container");
                    Create(AdObjects.MailAccountName, AdObjects.ConfigurationValuesPath, "container");
                    Create(AdObjects.MailAccountPassword, AdObjects.ConfigurationValuesPath, "container");
                    Create(AdObjects.MailSenderName, AdObjects.ConfigurationValuesPath, "container");
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Ensures the configuration-values container exists, creating it when missing, and then
        /// lists its direct child containers. Null means either step failed. This relies on the
        /// root configuration container already being there.
        /// </summary>
        public SearchResultCollection GetConfigurationValues()
        {
            if (Create(AdObjects.ConfigurationValues, AdObjects.OCSConfigurationsPath, "container"))
            {
                return FindAll(AdObjects.ConfigurationValuesPath, "(&(objectClass=container))", SearchScope.OneLevel);

            }
            return null;
        }
        public bool SetConfigurationItemValue(byte item, string propertyValue)
        {
            // The byte item is compared against AdObject members to pick a container name and
            // path; the value is then written into that container's proxyAddresses attribute.
            string configurationItem = "";
            string configurationItemPath = "";
            switch (item)
            {
                case (byte)AdObject.PublicContactList:
                    configurationItem = AdObjects.PublicContactList;
                    configurationItemPath = AdObjects.PublicContactListPath;
                    break;
                case (byte)AdObject.ConfigurationValues:
                    configurationItem = AdObjects.ConfigurationValues;
                    configurationItemPath = AdObjects.ConfigurationValuesPath;
                    break;
                case (byte)AdObject.MailAccountName:
                    configurationItem = AdObjects.MailAccountName;
                    configurationItemPath = AdObjects.MailAccountNamePath;
                    break;
                case (byte)AdObject.MailAccountPassword:
                    configurationItem = AdObjects.MailAccountPassword;
                    configurationItemPath = AdObjects.MailAccountPasswordPath;
                    break;
                case (byte)AdObject.MailSenderName:
                    configurationItem = AdObjects.MailSenderName;
                    configurationItemPath = AdObjects.MailSenderNamePath;
                    break;
                case (byte)AdObject.MailServerIP:
                    configurationItem = AdObjects.MailServerIP;
                    configurationItemPath = AdObjects.MailServerIPPath;
                    break;
                default:
                    break;
            }
            // Each level is created only if its parent step succeeded, because a child cannot be
            // added under a missing parent.
            if (Create(AdObjects.OCSConfigurations, "LDAP://" + AdObjects.DomainPath, "container"))
                if (Create(AdObjects.ConfigurationValues, AdObjects.OCSConfigurationsPath, "container"))
                    if (Create(configurationItem, AdObjects.ConfigurationValuesPath, "container"))
                    {
                        DirectoryEntry configuration = new DirectoryEntry(configurationItemPath);
                        // The value replaces whatever proxyAddresses held before. Close runs only
                        // after a successful commit.
                        configuration.Properties["proxyAddresses"].Value = propertyValue;
                        try
                        {
                            configuration.CommitChanges();
                            configuration.Close();

                            return true;
                        }
                        catch (System.Runtime.InteropServices.COMException comException)
                        {
                            // After a failed commit the error is shown and execution falls through
                            // to return false.
                            HandleException(comException);
                        }

                    }
            return false;
        }
        public SearchResultCollection GetMailConfig()
        {
             // The one-operand OR around the NOT simply excludes containers whose description
             // matches the literal value in the filter; all other configuration values are
             // returned.
             return FindAll(AdObjects.ConfigurationValuesPath, "(&(objectClass=container)(|(!(description='OCS IP'))) )", SearchScope.OneLevel);
        }

        #endregion

        #region Contact List

        public SearchResultCollection GetContactList()
        {
            // Subtree scope returns the contact-list container itself as well as every group and
            // user container under it.
            return FindAll(AdObjects.PublicContactListPath, "(&(objectClass=container))", SearchScope.Subtree);

        }
        public SearchResultCollection GetContactListGroups()
        {
            // One-level scope returns only the direct children, which are the groups AddGroup
            // creates.
            return FindAll(AdObjects.PublicContactListPath, "(&(objectClass=container))", SearchScope.OneLevel);

        }
        public SearchResultCollection GetContactListGroupUsers(string groupName)
        {
            // The group path is the contact-list path with CN=groupName inserted after the prefix.
            // Its direct child containers are the user entries added by AddUserToContactListGroup.
            string groupPath = AdObjects.PublicContactListPath.Insert(7, "CN=" + groupName + ",");
            return FindAll(groupPath, "(&(objectClass=container))", SearchScope.OneLevel);
        }
        public SearchResultCollection GetContactListUsers()
        {
            // AddGroup gives groups a description and AddUserToContactListGroup gives user entries
            // none, so filtering on a missing description keeps the user entries.
            return FindAll(AdObjects.PublicContactListPath, "(&(objectClass=container)(|(!(description=*))) )", SearchScope.Subtree);


        }
        public SearchResult GetUserDetails(string userCN)
        {
            // Null comes back both when no user has that cn and after a handled search error.
            return FindOne(AdObjects.RootNodePath, "(&(objectClass=user)(cn=" + EscapeFilterValue(userCN) + "))", SearchScope.Subtree);
        }
        public SearchResultCollection GetUnManagedUsers()
        {
            // Builds one exclusion clause per contact-list entry. With entries named Ann and Bob
            // the filter becomes "(|(!(name=Ann)))(|(!(name=Bob)))", and the outer AND drops both
            // users. With no entries, or after a failed search, filter stays empty and every
            // matching user is returned.
            string filter = "";

            SearchResultCollection result = FindAll(AdObjects.PublicContactListPath, "(&(objectClass=container)(|(!(description=*))) )", SearchScope.Subtree);
            if (result != null && result.Count > 0)
            {
                foreach (SearchResult item in result)
                {
                    filter += "(|(!(name=" + EscapeFilterValue(item.Properties["name"][0].ToString()) + ")))";
                }
            }

            // Keeps user objects that have a userPrincipalName, whose userAccountControl does not
            // have bit 2 set (tested with the LDAP bitwise-AND matching rule), and whose name
            // matches none of the excluded ones.
            return FindAll(AdObjects.RootNodePath,
                "(&(objectClass=user) (|(userPrincipalName=*)) (!(userAccountControl:1.2.840.113556.1.4.803:=2)) "
                + filter + " )", SearchScope.Subtree);
        }

        public bool EnableOCSOption(string userName, ref string sip)
        {
            // Looks the user up by cn across the whole root and builds the SIP address from
            // sAMAccountName; for example "jdoe" gives "sip:jdoe@" followed by
            // AdObjects.DomainName. The home server, address and enabled flag go out in one
            // commit. sip is assigned before any commit, so the caller receives it even when the
            // commit fails.
            SearchResult user = FindOne(AdObjects.RootNodePath, "(&(cn=" + EscapeFilterValue(userName) + ")(objectClass=user))", SearchScope.Subtree);
            if (user != null)
            {
                DirectoryEntry userObject = user.GetDirectoryEntry();
                sip = "sip:" + userObject.Properties["sAMAccountName"].Value.ToString() + "@" + AdObjects.DomainName;

                userObject.Properties["msRTCSIP-PrimaryHomeServer"].Value = AdObjects.FirstServerPoolPath;
                userObject.Properties["msRTCSIP-PrimaryUserAddress"].Value = sip;
                userObject.Properties["msRTCSIP-UserEnabled"].Value = true;
                try
                {
                    userObject.CommitChanges();
                    // The option flags are written in a separate commit whose failure is ignored,
                    // so the user stays enabled even if this second write is rejected.
                    try
                    {
                        userObject.Properties["msRTCSIP-OptionFlags"].Value = 256;
                        userObject.CommitChanges();
                    }
                    catch
                    {
                    }


                }
                catch (System.Runtime.InteropServices.COMException comException)
                {
                    HandleException(comException);

                    return false;

                }
                userObject.Close();
                return true;
            }
            // Reached when no user matched or the search failed; a search failure has already
            // shown its own message.
            MessageBox.Show("User is not exist or can not be enabled " +
                "Office Communication option ", "OCS Contact Manager", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            return false;

        }
        public bool EnableADUser(string userName)
        {
            SearchResult user = FindOne(AdObjects.RootNodePath, "(&(cn=" + EscapeFilterValue(userName) + ")(objectClass=user))", SearchScope.Subtree);
            if (user != null)
            {
                // The attribute is cast to int below, so it must be present. For example, a value
                // of 514 becomes 514 & ~2 = 512.
                DirectoryEntry userObject = user.GetDirectoryEntry();
                // Only the disabled bit (2) is cleared; the account's other flags stay.
                userObject.Properties["userAccountControl"].Value = (int)userObject.Properties["userAccountControl"].Value & ~2;
                try
                {
                    userObject.CommitChanges();
                }
                catch (System.Runtime.InteropServices.COMException comException)
                {
                    HandleException(comException);

                    return false;

                }
                userObject.Close();
                return true;
            }
            MessageBox.Show("User is not exist or can not be enabled " +
               "Office Communication option ", "OCS Contact Manager", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            return false;

        }

        #endregion

        #region Users

        /// <summary>
        /// this function will move contact list user from old group to new one 
        /// </summary>
        /// <param name="user">user cn</param>
        /// <param name="oldGroup">group cn</param>
        /// <param name="newGroup">group cn</param>
        /// <returns></returns>
        public bool MoveOCSUser(string user, string oldGroup, string newGroup)
        {
            try
            {
                DirectoryEntry oldPath = new DirectoryEntry(AdObjects.PublicContactListPath.Insert(7, "CN=" + oldGroup + ",").Insert(7, "CN=" + EscapeDnValue(user) + ","));
                // MoveTo takes the new group's container as the new parent, and the entry keeps
                // its name.
                oldPath.MoveTo(new DirectoryEntry(AdObjects.PublicContactListPath.Insert(7, "CN=" + newGroup + ",")));
                oldPath.CommitChanges();
                return true;
            }
            catch (System.Runtime.InteropServices.COMException comException)
            {
                HandleException(comException);

                return false;

            }


        }

        #endregion
        #region Groups

        #region Catch List
        public bool AddUserToContactListGroup(string userCN, string groupName)
        {

            // Path of the group folder; the user entry is looked for and created directly under
            // it.
            string cnFolder = AdObjects.PublicContactListPath.Insert(7, "CN=" + groupName + ",");

            try
            {
                if (!DirectoryEntry.Exists(cnFolder.Insert(7, "CN=" + EscapeDnValue(userCN) + ",")))
                {

                    DirectoryEntry sipContact = new DirectoryEntry(cnFolder);
                    DirectoryEntries entry = sipContact.Children;
                    // The user entry is a plain container named after the user and given no
                    // description, which is how the user queries tell it apart from groups.
                    DirectoryEntry targetSipUser
                        = entry.Add("CN=" + EscapeDnValue(userCN), "container");

                    targetSipUser.CommitChanges();

                    return true;
                }
                else
                {
                    // A duplicate is reported and refused rather than overwritten.
                    MessageBox.Show("' " + userCN + " ' is already exists in this group", "OCS Contact Manager", MessageBoxButtons.OK, MessageBoxIcon.Stop,
                  MessageBoxDefaultButton.Button1);
                    return false;
                }
            }
            catch (System.Runtime.InteropServices.COMException comException)
            {
                HandleException(comException);

                return false;

            }

        }
        public bool AddGroup(string groupName)
        {
            try
            {
                if (!DirectoryEntry.Exists(AdObjects.PublicContactListPath.Insert(7, "CN=" + groupName + ",")))
                {
                    DirectoryEntry group = new DirectoryEntry(AdObjects.PublicContactListPath);
                    DirectoryEntry child = group.Children.Add("CN=" + groupName, "container");
                    // The description is what marks this container as a group for the user
                    // queries, which keep only entries without one.
                    child.Properties["description"].Value = groupName;
                    child.CommitChanges();
                    return true;
                }
                else
                {
                    MessageBox.Show("'" + groupName + "' is already exist in Contact List");
                    return false;
                }
            }
            catch (System.Runtime.InteropServices.COMException comException)
            {
                HandleException(comException);

                return false;

            }

        }
        #endregion
        #endregion


        #region New User

        public bool AddADUser(string userPath, string firstName, string initials, string lastName, string displayName
            , string logonName, string preLogonName, string password, string email, bool userMustChangePassword, string sip)
        {
            DirectoryEntry newUser = new DirectoryEntry();
            try
            {
                DirectoryEntry dirNode = new DirectoryEntry("LDAP://" + userPath);
                DirectoryEntries entries = dirNode.Children;
                try
                {
                    newUser = entries.Add("CN=" + EscapeDnValue(displayName), "user");
                }
                catch (System.Runtime.InteropServices.COMException comException)
                {
                    HandleException(comException);

                    return false;

                }

                if (firstName != string.Empty)
                {
                    newUser.Properties["givenName"].Value = firstName;
                }
                if (initials != string.Empty)
                {
                    newUser.Properties["initials"].Value = initials;
                }
                if (lastName != string.Empty)
                {
                    newUser.Properties["sn"].Value = lastName;
                }
                newUser.Properties["displayName"].Value = displayName;
                newUser.Properties["sAMAccountName"].Value = preLogonName;
                // The logon name becomes the userPrincipalName by appending the domain name; for
                // example "jdoe" gives "jdoe@" plus AdObjects.DomainName. preLogonName becomes
                // sAMAccountName.
                newUser.Properties["userPrincipalName"].Value = logonName + "@" + AdObjects.DomainName;
                if (email != string.Empty)
                {
                    newUser.Properties["mail"].Value = email;
                }
                try
                {
                    // This first commit creates the object; if it fails nothing has been written,
                    // so nothing is deleted.
                    newUser.CommitChanges();
                }
                catch (Exception comException)
                {
                    HandleNewUserExceptions(comException);

                    return false;

                }
                try
                {
                    newUser.Invoke("SetPassword", new object[] { password });
                }
                catch
                {
                    // A rejected password removes the account just created, so no account without
                    // a password is left behind.
                    newUser.DeleteTree();
                    MessageBox.Show("Password doesn't meet the password policy requirments.", "OCS Contact Manager", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return false;
                }
                if (userMustChangePassword)
                {
                    // A pwdLastSet of 0 makes the user change the password at the next logon.
                    newUser.Properties["pwdLastSet"].Value = 0;
                }
                newUser.Properties["userAccountControl"].Value = 512;
                // This commit is outside any inner try, so its failure lands in the outer handler,
                // which deletes the account.
                newUser.CommitChanges();

                newUser.Properties["msRTCSIP-PrimaryHomeServer"].Value = AdObjects.FirstServerPoolPath;
                newUser.Properties["msRTCSIP-PrimaryUserAddress"].Value = "sip:" + sip;
                newUser.Properties["msRTCSIP-UserEnabled"].Value = true;
                try
                {
                    newUser.CommitChanges();
                    try
                    {
                        // As in EnableOCSOption, a failure while writing the option flags is
                        // ignored.
                        newUser.Properties["msRTCSIP-OptionFlags"].Value = 256;
                        newUser.CommitChanges();

                    }
                    catch
                    {
                    }

                }
                catch (Exception comException)
                {
                    HandleNewUserExceptions(comException);
                    // If the SIP attributes cannot be saved, the account created above is removed
                    // before returning false.
                    newUser.DeleteTree();
                    return false;

                }
                newUser.Close();
                return true;
            }
            catch (Exception comException)
            {
                HandleNewUserExceptions(comException);
                newUser.DeleteTree();
                return false;
            }
        }
        #endregion

        #region Exception handling Services

        private void HandleNewUserExceptions(Exception exception)
        {
            // Type names are compared so that DirectoryServicesCOMException, which carries an
            // extended error code, is matched before its base COMException. Each listed extended
            // code gets its own message and any other code gets a generic one. Non-COM exceptions
            // show their own message.
            if (exception.GetType().Name == "DirectoryServicesCOMException")
                switch (((DirectoryServicesCOMException)exception).ExtendedError)
                {
                    case 1316:
                    case 87:
                        MessageBox.Show("logon name already exist, please enter another one.", "OCS Contact Manager", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        break;
                    case 8305:
                        MessageBox.Show("User with this name is already exist, please enter another one.", "OCS Contact Manager", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        break;
                    case 1315:
                        MessageBox.Show("You can not create the user because :" + Environment.NewLine +
                            "The name provided is not a property formed account name."
                            , "OCS Contact Manager", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                        break;
                    case 8335:
                        MessageBox.Show("Invlaid User Name", "OCS Contact Manager", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                        break;
                    default:
                        MessageBox.Show("Unhandled exception", "OCS Contact Manager", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                        break;
                }
            else if (exception.GetType().Name == "COMException")
            {
                HandleException((System.Runtime.InteropServices.COMException)exception);
            }
            else
            {
                MessageBox.Show(exception.Message, "OCS Contact Manager", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }

        }

        #endregion

        public bool DeleteGroup(string groupName)
        {
            // Delete escapes the group name and shows a message if the group is missing.
            return Delete(groupName, AdObjects.PublicContactListPath);
        }


        public bool DeleteConfiguration()
        {
            try
            {
                // DeleteTree removes the configuration-values container with all its setting
                // containers. The root configuration and contact-list containers remain, and
                // GetConfigurationValues or CreateOCSConfigurations can recreate it.
                new DirectoryEntry(AdObjects.ConfigurationValuesPath).DeleteTree();
                return true;
            }
            catch (System.Runtime.InteropServices.COMException comException)
            {
                HandleException(comException);

                return false;

            }
        }

        public byte HandleException(System.Runtime.InteropServices.COMException comException)
        {
            // Shows a message chosen by the COM error code and returns a small code: 10, 9, 30,
            // 20, or 255 for any other error. None of these is 0 or 1, so callers of IsUserExist
            // can tell them from its own results; the other methods here ignore the code.
            switch (comException.ErrorCode)
            {
                case -2147463168:
                    MessageBox.Show("The user path isn't correct", "OCS Contact Manager", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return 10;
                case -2147016646:
                case -2147016689:
                case -2147023541:
                    MessageBox.Show("The domain either does not exist or could not be contacted", "OCS Contact Manager", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return 9;
                case -2147016656:
                    MessageBox.Show(" Error in loading data , please close system and open it again", "OCS Contact Manager", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return 30;
                case -2147016654:
                    MessageBox.Show("Invalid group name syntax,please enter a valid group name.", "OCS Contact Manager", MessageBoxButtons.OK, MessageBoxIcon.Stop);

                    return 20;
                default:
                    MessageBox.Show(comException.Message, "OCS Contact Manager", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return 255;
            }

        }

        public bool EnableLCSOption(string userName, ref string sip, string serverPool, string ocsDomainAddress)
        {
            // Follows the same steps as EnableOCSOption, except that the SIP domain part comes
            // from ocsDomainAddress. The home server is still taken from
            // AdObjects.FirstServerPoolPath.
            SearchResult user = FindOne(AdObjects.RootNodePath, "(&(cn=" + EscapeFilterValue(userName) + ")(objectClass=user))", SearchScope.Subtree);
            if (user != null)
            {
                DirectoryEntry userObject = user.GetDirectoryEntry();
                sip = "sip:" + userObject.Properties["sAMAccountName"].Value.ToString() + "@" + ocsDomainAddress;

                userObject.Properties["msRTCSIP-PrimaryHomeServer"].Value = AdObjects.FirstServerPoolPath;
                userObject.Properties["msRTCSIP-PrimaryUserAddress"].Value = sip;
                userObject.Properties["msRTCSIP-UserEnabled"].Value = true;
                try
                {
                    userObject.CommitChanges();
                    try
                    {
                        userObject.Properties["msRTCSIP-OptionFlags"].Value = 256;
                        userObject.CommitChanges();
                    }
                    catch
                    {
                    }


                }
                catch (System.Runtime.InteropServices.COMException comException)
                {
                    HandleException(comException);

                    return false;

                }
                userObject.Close();
                return true;
            }
            MessageBox.Show("User is not exist or can not be enabled " +
                "Office Communication option ", "OCS Contact Manager", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            return false;

        }
        #endregion
    }
}
