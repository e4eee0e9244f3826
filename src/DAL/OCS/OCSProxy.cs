/*
 * Reads and changes users' contact-list data on a server pool over WMI, using
 * AdObjects.FirstServerPoolName for every query and write. A user is first found by SIP address to
 * get an InstanceID, and that ID then filters the queries that find, create and delete the user's
 * contact groups and contacts. Caller-supplied values are passed through EscapeWql before being
 * placed in single-quoted WQL literals. Some methods pass exceptions to HandleException, which
 * shows a dialog and lets the method return false, null or a sentinel value. The byte-returning
 * methods instead map the exception to an InternalErroCodes value through NewHandleException or
 * GetGroupNoHandleException.
 */
using System;
using System.Collections;
using System.Management; // Important for WMI classes
using System.Windows.Forms;
using System.Runtime.InteropServices;
using DAL.AD;
using DAL.Base;
using OCS;

namespace DAL.OCS
{
    /// <summary>
    /// Implements IOCS and holds no fields, so each call builds its own WMI searcher or class and
    /// no state is shared between calls.
    /// </summary>
    public class OCSProxy : IOCS
    {
        /// <summary>
        /// Prepares a value for a single-quoted WQL literal by doubling each backslash and then
        /// putting a backslash before each single quote. Backslashes are handled first so that the
        /// ones added for quotes are not doubled again: a'b\c becomes a\'b\\c. A null value comes
        /// back as null.
        /// </summary>
        private static string EscapeWql(string value)
        {
            if (value == null) return null;
            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }
        /// <summary>
        /// Returns the InstanceID of the first user whose PrimaryURI equals the SIP address. It
        /// returns null both when nothing matches and when the query fails; in the failure case
        /// HandleException has already shown a dialog, so a null result alone does not tell the two
        /// apart.
        /// </summary>
        public string GetUserInstanceID(string sip)
        {
            ManagementObjectCollection moc;

            try
            {
                moc = (new ManagementObjectSearcher(AdObjects.FirstServerPoolName,
                    "SELECT * FROM MSFT_SIPESUserSetting WHERE PrimaryURI = '" + EscapeWql(sip) + "'")).Get();

                foreach (ManagementObject mo in moc)
                {
                    return mo["InstanceID"].ToString();
                }
            }
            catch (Exception excp)
            {
                HandleException(excp);
            }
            return null;
        }
        /// <summary>
        /// Creates a subscribed contact for the user in one group. Errors are shown through
        /// HandleException and are not reported to the caller. NewAddContact performs the same
        /// write but returns a status code.
        /// </summary>
        public void AddContact(string userInstanceID, string contactSIP, uint groupID)
        {
            try
            {
                ManagementObject mo = new ManagementClass(AdObjects.FirstServerPoolName,
                    "MSFT_SIPESUserContactData", null).CreateInstance();
                mo["SIPURI"] = contactSIP;
                mo["subscribed"] = true;
                mo["UserInstanceID"] = userInstanceID;
                // The property takes an array, so the single group is wrapped: a contact put in
                // group 5 gets GroupID {5}.
                mo["GroupID"] = new uint[] { groupID };
                mo.Put();
            }
            catch (Exception excp)
            {
                HandleException(excp);
            }
        }
        /// <summary>
        /// Returns the ID of the user's group whose name matches exactly (case-sensitive), creating
        /// the group first if there is no match. After the create, the same searcher is run again
        /// to read the ID the server assigned. It returns UInt32.MaxValue - 1 if that second query
        /// does not find the name, and UInt32.MaxValue after an exception has been caught and
        /// shown.
        /// </summary>
        public uint CreateGroup(string groupName, string userInstanceID)
        {
            ManagementClass classInstance = new ManagementClass(AdObjects.FirstServerPoolName,
                "MSFT_SIPESUserContactGroupData", null);

            // The searcher is kept so that the identical query can be rerun after the Put.
            string query = "SELECT * FROM MSFT_SIPESUserContactGroupData WHERE (UserInstanceID = '" + EscapeWql(userInstanceID) + "')";
            ManagementObjectSearcher objSearcher = new ManagementObjectSearcher(AdObjects.FirstServerPoolName, query);
            ManagementObjectCollection objCollection = objSearcher.Get();

            try
            {
                foreach (ManagementObject obj in objCollection)
                {
                    if (obj["Name"].ToString() == groupName)
                    {
                        return (uint)obj["GroupID"];
                    }
                }
            }
            catch (Exception excp)
            {
                HandleException(excp);
                return UInt32.MaxValue;
            }

            ManagementObject groupObject = classInstance.CreateInstance();
            groupObject["Name"] = groupName;
            groupObject["UserInstanceID"] = userInstanceID;
            // CreateOnly makes Put fail rather than update when the instance already exists.
            PutOptions putOptions = new PutOptions();
            putOptions.Type = PutType.CreateOnly;

            try
            {
                groupObject.Put(putOptions);
                objCollection = objSearcher.Get();
                foreach (ManagementObject obj in objCollection)
                {
                    if (obj["Name"].ToString() == groupName)
                    {
                        return (uint)obj["GroupID"];
                    }
                }
                // Reached when the re-query finds no group with the name; the caller receives
                // 4294967294.
                return UInt32.MaxValue-1;

            }
            catch (Exception excp)
            {
                HandleException(excp);
                return UInt32.MaxValue;
            }
        }
        /// <summary>
        /// Follows the same find-or-create steps as the uint overload, but the ID comes back
        /// through groupID and the return value is a status: 0, or the code from
        /// NewHandleException. If the group is found neither before nor after the Put, it still
        /// returns 0 and groupID keeps its passed-in value. The re-query loop does not stop at a
        /// match, so when several groups share the name, the last one's ID is kept.
        /// </summary>
        public byte CreateGroup(ref uint groupID, string groupName, string userInstanceID)
        {
            ManagementClass classInstance = new ManagementClass(AdObjects.FirstServerPoolName,
            "MSFT_SIPESUserContactGroupData", null);

            string query = "SELECT * FROM MSFT_SIPESUserContactGroupData WHERE (UserInstanceID = '" +
                EscapeWql(userInstanceID) + "')";
            ManagementObjectSearcher objSearcher = new ManagementObjectSearcher(AdObjects.FirstServerPoolName, query);
            ManagementObjectCollection objCollection = objSearcher.Get();

            try
            {
                foreach (ManagementObject obj in objCollection)
                {
                    if (obj["Name"].ToString() == groupName)
                    {
                        groupID = (uint)obj["GroupID"];
                        return 0;// returned 0 for SUCSESS
                    }
                }
            }
            catch (Exception excp)
            {
                // An exception while reading existing groups ends the call here, so no create is
                // attempted.
                return NewHandleException(excp);
            }

            ManagementObject groupObject = classInstance.CreateInstance();
            groupObject["Name"] = groupName;
            groupObject["UserInstanceID"] = userInstanceID;
            PutOptions putOptions = new PutOptions();
            putOptions.Type = PutType.CreateOnly;

            try
            {
                groupObject.Put(putOptions);
                objCollection = objSearcher.Get();
                foreach (ManagementObject obj in objCollection)
                {
                    if (obj["Name"].ToString() == groupName)
                    {
                        groupID = (uint)obj["GroupID"];
                    }
                }
                return 0;

            }
            catch (Exception excp)
            {
                return NewHandleException(excp);

            }
        }
        /// <summary>
        /// Deletes every contact of the user whose SIPURI matches, comparing case-insensitively. It
        /// returns true even when no contact matched. On an exception it stops, shows the error and
        /// returns false, and deletions already made stay in effect.
        /// </summary>
        public bool DeleteContact(string UserInstanceID, string SIPURI)
        {
            try
            {
                ManagementObjectCollection objCollection = new ManagementObjectSearcher(AdObjects.FirstServerPoolName,
                    "SELECT * FROM MSFT_SIPESUserContactData WHERE UserInstanceID = '" + EscapeWql(UserInstanceID) + "'").Get();

                foreach (ManagementObject contact in objCollection)
                {
                    if (contact["SIPURI"].ToString().ToLower() == SIPURI.ToLower())
                    {
                        contact.Delete();
                    }
                }
                return true;
            }
            catch (Exception exception)
            {
                HandleException(exception);
                return false;
            }
        }
        /// <summary>
        /// Deletes all of the user's contact entries, with the same true/false and partial-deletion
        /// behavior as DeleteContact.
        /// </summary>
        public bool DeleteContacts(string UserInstanceID)
        {
            try
            {
                string query = "SELECT * FROM MSFT_SIPESUserContactData WHERE UserInstanceID = '" + EscapeWql(UserInstanceID) + "'";
                ManagementObjectCollection objCollection = new ManagementObjectSearcher(AdObjects.FirstServerPoolName, query).Get();

                foreach (ManagementObject obj in objCollection)
                {
                    obj.Delete();
                }
                return true;
            }
            catch (Exception excp)
            {
                HandleException(excp);
                return false;
            }
        }
        /// <summary>
        /// Deletes the user's first group whose name matches case-insensitively, and returns true;
        /// it also returns true when no group matches. Only the Delete call is inside the try, so a
        /// failure while running the query or reading Name reaches the caller as an exception
        /// rather than as false.
        /// </summary>
        public bool DeleteGroup(string UserInstanceID, string GroupName)
        {
            string query = "SELECT * FROM MSFT_SIPESUserContactGroupData WHERE UserInstanceID = '" + EscapeWql(UserInstanceID) + "'";
            ManagementObjectCollection objCollection = new ManagementObjectSearcher(AdObjects.FirstServerPoolName, query).Get();

            foreach (ManagementObject obj in objCollection)
            {
                if (obj["Name"].ToString().ToLower() == GroupName.ToLower())
                {
                    try
                    {
                        // Returning here stops at the first match, so a second group with the same
                        // name is left in place.
                        obj.Delete();
                        return true;
                    }
                    catch (Exception excp)
                    {
                        HandleException(excp);
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Deletes all of the user's groups. A failed delete stops the loop and returns false, and
        /// groups not yet reached remain.
        /// </summary>
        public bool DeleteGroups(string UserInstanceID)
        {
            string query = "SELECT * FROM MSFT_SIPESUserContactGroupData WHERE UserInstanceID = '" + EscapeWql(UserInstanceID) + "'";
            ManagementObjectCollection objCollection = new ManagementObjectSearcher(AdObjects.FirstServerPoolName, query).Get();

            try
            {
                foreach (ManagementObject obj in objCollection)
                {
                    obj.Delete();
                }
            }
            catch (Exception excp)
            {
                HandleException(excp);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Shows one error dialog per exception. COM errors are matched against four codes, each
        /// with its own text, and any other code shows the exception's message.
        /// UnauthorizedAccessException, ManagementException and all other types get fixed texts.
        /// Matching uses the runtime type's simple name, so a subclass with a different name falls
        /// through to the last branch.
        /// </summary>
        private void HandleException(Exception exception)
        {
            if (exception.GetType().Name == "COMException")
            {
                // ErrorCode holds the HRESULT as a signed int, which is why the case values are
                // negative.
                switch (((COMException)exception).ErrorCode)
                {
                    case -2147023174:
                        {
                            MessageBox.Show("The OCS Server either does not exist or could not be contacted",
                                "OCS Contact Manager", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        } break;
                    case -1007781552:
                        {
                            MessageBox.Show("Error while deleteing group that still has contacts",
                                "OCS Contact Manager", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        } break;
                    case -1007200250:
                        {
                            MessageBox.Show("Unable to create contact group,please try again",
                                "OCS Contact Manager", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        } break;
                    case -1007200236:
                        {
                            MessageBox.Show("User have aready the Maximum number of groups",
                                         "OCS Contact Manager", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        } break;
                    default:
                        {
                            MessageBox.Show(exception.Message, "OCS Contact Manager",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                        } break;
                }
            }
            else if (exception.GetType().Name == "UnauthorizedAccessException")
            {
                MessageBox.Show("Server may be temporarily unavaiable ,Please try again.\n" +
                    "If the problem persists,please contact your system administrator", "OCS Contact Manager",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else if (exception.GetType().Name == "ManagementException")
            {
                MessageBox.Show("User Sip is not a valid address , please verify the address and try agin",
                    "OCS Contact Manager", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                MessageBox.Show("Error in executing this operation , please try agin",
                    "OCS Contact Manager", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Deletes the user setting whose InstanceID equals the given ID exactly. The query reads
        /// every user's InstanceID and the filtering happens in code, not in WQL. It returns true
        /// when no user matched as well, and false only after an exception has been shown.
        /// </summary>
        public bool DeleteOCSUser(string UserInstanceID)
        {
            try
            {
                string query = "SELECT InstanceID FROM MSFT_SIPESUserSetting";
                ManagementObjectCollection objCollections = new ManagementObjectSearcher(AdObjects.FirstServerPoolName, query).Get();

                foreach (ManagementObject obj in objCollections)
                {
                    if (obj["InstanceID"].ToString() == UserInstanceID)
                    {
                        obj.Delete();
                    }
                }
                return true;
            }
            catch (Exception excp)
            {
                HandleException(excp);
                return false;
            }
        }
        /// <summary>
        /// Collects domain addresses from MSFT_SIPDomainData. Objects with more than one property
        /// are added only when DefaultDomain is true; objects with a single property are added as
        /// they are. On an exception the addresses gathered so far are returned, so a partial or
        /// empty list can follow a shown error.
        /// </summary>
        public ArrayList GetLCSDomainsAddress()
        {
            ArrayList domainAddresses = new ArrayList();
            try
            {
                string query = "SELECT * FROM MSFT_SIPDomainData";
                ManagementObjectCollection objCollection = new
                    ManagementObjectSearcher(AdObjects.FirstServerPoolName, query).Get();

                foreach (ManagementObject obj in objCollection)
                {
                    if (obj.Properties.Count > 1)
                    {
                        // A boolean formats as "True", so the comparison is made on the string
                        // form.
                        if (obj["DefaultDomain"].ToString() == "True")
                        {
                            domainAddresses.Add(obj["Address"].ToString());
                        }
                    }
                    else
                    {
                        domainAddresses.Add(obj["Address"].ToString());
                    }
                }

                return domainAddresses;
            }
            catch (Exception excp)
            {
                HandleException(excp);
                return domainAddresses;
            }

        }
       
        /// <summary>
        /// Writes the same contact as AddContact but reports the outcome: 0 on success, otherwise
        /// the code from NewHandleException, which may also show a dialog for unexpected errors.
        /// </summary>
        public byte NewAddContact(string userInstanceID, string contactSIP, uint groupID)
        {
            try
            {
                ManagementObject mo = new ManagementClass(AdObjects.FirstServerPoolName,
                    "MSFT_SIPESUserContactData", null).CreateInstance();
                mo["SIPURI"] = contactSIP;
                mo["subscribed"] = true;
                mo["UserInstanceID"] = userInstanceID;
                mo["GroupID"] = new uint[] { groupID };
                mo.Put();
                return 0;//returned 0 for SUCCESS
            }
            catch (Exception excp)
            {
                return NewHandleException(excp);
            }
        }
        /// <summary>
        /// Runs the user's group query and returns 0 whether or not any group comes back. A failure
        /// is mapped to a code by GetGroupNoHandleException.
        /// </summary>
        public byte GetGroupNo(string groupName, string userInstanceID)
        {
            string query = "SELECT * FROM MSFT_SIPESUserContactGroupData WHERE (UserInstanceID = '" + EscapeWql(userInstanceID) + "')";
            ManagementObjectSearcher objSearcher = new ManagementObjectSearcher(AdObjects.FirstServerPoolName, query);
            ManagementObjectCollection objCollection;

            try
            {
                objCollection = objSearcher.Get();
                foreach (ManagementObject obj in objCollection)
                {
                    {
                        return 0;// returned 0 for SUCSESS
                    }
                }

                return 0;
            }
            catch (Exception excp)
            {
                return GetGroupNoHandleException(excp);
            }
        }
        /// <summary>
        /// Maps an exception to an InternalErroCodes value cast to byte, using the same type and
        /// COM code tests as HandleException. Only the unknown-COM-code case shows a dialog. Every
        /// other case returns without a dialog, and any unmatched exception type yields
        /// OPERATION_NOT_EXECUTABLE.
        /// </summary>
        private byte GetGroupNoHandleException(Exception exception)
        {
            if (exception.GetType().Name == "COMException")
            {
                switch (((COMException)exception).ErrorCode)
                {
                    case -2147023174:
                        {
                            return (byte)InternalErroCodes.ERROR_OCS_SERVER_DOESNOT_EXIST ;     //"The OCS Server either does not exist or could not be contacted", 
                        }
                    case -1007781552:
                        {
                            return (byte)InternalErroCodes.ERROR_GROUP_CONTAIN_CONTACTS ;   //"Error while deleteing group that still has contacts",
                        }
                    case -1007200250:
                        {
                            return (byte)InternalErroCodes.ERROR_CREATING_CONTACT_GROUP;//"Unable to create contact group,please try again",
                        }
                    case -1007200236:
                        {
                            return (byte) InternalErroCodes.ERROR_NO_MAX_NUMBER_OF_GROUPS ;//"User have aready the Maximum number of groups"
                        }
                   default:
                        {
                            MessageBox.Show("Unexpected Error" + exception.Message , "OCS Contact Manager",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return (byte)InternalErroCodes.FAILURE_CAUSE_UNKNOWN;
                        }
                }
            }

            else if (exception.GetType().Name == "UnauthorizedAccessException") 
            {
                return (byte)InternalErroCodes.ERROR_TEMPORAR_AVAILABILITY;//"Server may be temporarily unavaiable ,Please try again.",
            }

            else if (exception.GetType().Name == "ManagementException")
            {
                return (byte)InternalErroCodes.ERROR_NOT_VALID_ADDRESS;//"User Sip is not a valid address , please verify the address and try agin"
            }
            else
            {
                return (byte)InternalErroCodes.OPERATION_NOT_EXECUTABLE;//"Error in executing this operation , please try agin"
            }
        }
        /// <summary>
        /// Uses the same mapping as GetGroupNoHandleException except in the last branch. There, any
        /// other exception type shows its type name and message, then a generic dialog, and returns
        /// byte.MaxValue (255) instead of an enum value.
        /// </summary>
        private byte NewHandleException(Exception exception)
        {
            if (exception.GetType().Name == "COMException")
            {
                switch (((COMException)exception).ErrorCode)
                {
                    case -2147023174:
                        {
                            return (byte) InternalErroCodes.ERROR_OCS_SERVER_DOESNOT_EXIST ;     //"The OCS Server either does not exist or could not be contacted", 
                        }
                    case -1007781552:
                        {
                            return (byte) InternalErroCodes.ERROR_GROUP_CONTAIN_CONTACTS ;   //"Error while deleteing group that still has contacts",
                        }
                    case -1007200250:
                        {
                            return (byte) InternalErroCodes.ERROR_CREATING_CONTACT_GROUP;//"Unable to create contact group,please try again",
                        }
                    case -1007200236:
                        {
                            return (byte) InternalErroCodes.ERROR_NO_MAX_NUMBER_OF_GROUPS ;//"User have aready the Maximum number of groups"
                        }
                    default:
                        {
                            MessageBox.Show("Unexpected Error" + exception.Message , "OCS Contact Manager",
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return (byte) InternalErroCodes.FAILURE_CAUSE_UNKNOWN ;//"Failure Cause Unknown"
                        }
                }
            }

            else if (exception.GetType().Name == "UnauthorizedAccessException") 
            {
                return (byte) InternalErroCodes.ERROR_TEMPORAR_AVAILABILITY ;//"Server may be temporarily unavaiable ,Please try again.",
            }

            else if (exception.GetType().Name == "ManagementException")
            {
                return (byte) InternalErroCodes.ERROR_NOT_VALID_ADDRESS ;//"User Sip is not a valid address , please verify the address and try agin"
            }
            else
            {
                MessageBox.Show(exception.GetType().Name + "\n" + exception.Message);
                MessageBox.Show("Error in executing this operation , please try agin",
                    "OCS Contact Manager", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return byte.MaxValue;//"Error in executing this operation , please try agin"
            }
        }
    }
}
