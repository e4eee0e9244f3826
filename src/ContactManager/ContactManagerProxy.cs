/*
 * Maps directory search results into OCSGroup and OCSUser objects and runs the matching
 * server-side contact operations. Most reads go through GetUserDetails, which turns one directory
 * entry into an OCSUser, and GetContactList, which builds the groups and fills each one from
 * GetContactListGroupUsers. The assign, move and delete methods combine those reads with OCSProxy
 * calls that create contact groups and add or remove contacts, and with ADProxy calls that change
 * the directory. Many failures are shown to the user in message boxes inside these methods, so
 * callers often see only a bool or a null. The only state kept between calls is the search text
 * used by SearchContactList.
 */
using System;
using System.Collections.Generic;
using DAL.AD;
using DAL.Base;
using System.DirectoryServices;
using DAL.OCS;
using System.Windows.Forms;
using System.Net.Mail;
using System.Collections;

namespace ContactManager
{
    /// <summary>
    /// A new ADProxy or OCSProxy is created for each directory or server call, so no connection or
    /// result is held across methods.
    /// </summary>
    public class ContactManagerProxy : IContactManager
    {
        /// <summary>
        /// Search text read by Contains; SearchContactList trims and stores it just before
        /// filtering, so Contains depends on that call having set it first.
        /// </summary>
        private string _userName = "";

        /// <summary>
        /// Returns null when the directory has no groups; otherwise each group gets its users from
        /// GetContactListGroupUsers, and only groups left with at least one user are returned. With
        /// checkValidUser true, loading the list can prompt the user and delete or re-enable
        /// accounts along the way.
        /// </summary>
        public List<OCSGroup> GetContactList(bool checkValidUser)
        {
            List<OCSGroup> ocsGroups = GetContactListGroups();
            if (ocsGroups == null || ocsGroups.Count == 0)
                return null;

            foreach (OCSGroup ocsGroup in ocsGroups)
            {
                // GetContactListGroupUsers returns null for a group with no directory entries;
                // HasUsers on the next step filters those groups out.
                ocsGroup.OCSUsers = GetContactListGroupUsers(ocsGroup.Name, checkValidUser);
            }
            return ocsGroups.FindAll(HasUsers);


        }

        /// <summary>
        /// Predicate for FindAll; a null user list is treated the same as an empty one.
        /// </summary>
        private bool HasUsers(OCSGroup ocsGroup)
        {
            return ocsGroup.OCSUsers != null && ocsGroup.OCSUsers.Count > 0;
        }

        /// <summary>
        /// Case-insensitive substring match of the user's CN against _userName; for example CN
        /// "Sales Desk" matches the search text "desk". An empty search text matches every user.
        /// </summary>
        private bool Contains(OCSUser ocsUser)
        {
            return ocsUser.CN.ToLower().Contains(_userName.ToLower());

        }

        /// <summary>
        /// Filters the contact list without validation (checkValidUser false) and returns new group
        /// objects holding only the matching users, so the groups read from GetContactList keep
        /// their full lists. Returns null when there is no contact list at all, but an empty list
        /// when nothing matches; a null userName makes Trim throw.
        /// </summary>
        public List<OCSGroup> SearchContactList(string userName)
        {
            List<OCSGroup> ocsGroups = GetContactList(false);

            if (ocsGroups == null || ocsGroups.Count == 0)
                return null;

            // Must be stored before FindAll(Contains) runs below.
            _userName = userName.Trim();
            List<OCSGroup> ocsSearchGroups = new List<OCSGroup>();
            
            foreach (OCSGroup ocsGroup in ocsGroups)
            {
                // OCSUsers is non-null here because GetContactList keeps only groups that passed
                // HasUsers.
                List<OCSUser> ocsUsers = ocsGroup.OCSUsers.FindAll(Contains);
                if (ocsUsers!=null && ocsUsers.Count>0)
                    {
                        OCSGroup ocsSearchGroup = new OCSGroup(ocsGroup.Name);
                        ocsSearchGroup.OCSUsers = ocsUsers;

                        ocsSearchGroups.Add(ocsSearchGroup);
                    }
            
            }
           return ocsSearchGroups;
        }

        /// <summary>
        /// Reads the whole public contact list as one flat directory result and rebuilds the groups
        /// by position: an entry with a description starts a new group, and each following entry
        /// without one is a user of that group. Each user costs a GetUserDetails lookup and a
        /// server instance-ID lookup; users whose details are not found are skipped.
        /// </summary>
        public List<OCSGroup> GetContactListTEST()
        {

            SearchResultCollection searchResults = new ADProxy().GetContactList();

            if (searchResults == null || searchResults.Count == 0)
                return null;
            List<OCSGroup> ocsGroups = new List<OCSGroup>();


            // Users read before the first group header collect here, but this list is replaced
            // without being attached when that header arrives, so they are dropped.
            List<OCSUser> ocsUsers =new List<OCSUser>();
            OCSGroup ocsGroup=null;

            //Remove the first element ,becasue the first element
            //is the group itself (pulic contact list)
            bool removeFirstElement = true;

            foreach (SearchResult searchResult in searchResults)
            {
                if (removeFirstElement)
                {
                    removeFirstElement = false;
                    continue;
                }

                //If this result is a group so add it
                if (searchResult.Properties["description"] != null && searchResult.Properties["description"].Count > 0)
                {
                    //If it's not the first group so add the list of  
                    //users to it , then add it to groups list and continue to the next group
                    if (ocsGroup != null)
                    {
                        // Closes the previous group: its collected users are attached before the
                        // list is replaced below.
                        ocsGroup.OCSUsers = ocsUsers;
                        ocsGroups.Add(ocsGroup);
                    }

                    //refresh the contact-users list
                    ocsUsers = new List<OCSUser>();

                    //create new group of users
                    ocsGroup = new OCSGroup();                    
                    ocsGroup.Name = searchResult.Properties["name"][0].ToString();

                }
                    // if it is a user then add it to its group(users list)
                else
                {
                    OCSUser ocsUser = new OCSUser();
                    //Get the user name
                    string userCn = searchResult.Properties["cn"][0].ToString();

                    ocsUser = GetUserDetails(userCn);
                    if (ocsUser != null)
                    {
                        ocsUser.CN = userCn;
                    
                        //OCS Method
                        ocsUser.UserInstanceID = new OCSProxy().GetUserInstanceID(ocsUser.Sip);
              
                        ocsUsers.Add(ocsUser);
                        
                    }

                }
            }

              // The last group is only closed after the loop, because no following header triggers
              // its flush; with no group at all the list stays empty.
              if (ocsGroup != null)
              {
                  ocsGroup.OCSUsers=ocsUsers ;
                  ocsGroups.Add(ocsGroup);
              }
            return ocsGroups ;
        }

        /// <summary>
        /// Returns one OCSGroup per directory result, named from the entry's name attribute, with
        /// no users loaded yet; null when the directory returns nothing.
        /// </summary>
        public List<OCSGroup> GetContactListGroups()
        {
            //AD Method
            SearchResultCollection searchResults = new ADProxy().GetContactListGroups();
            if (searchResults == null || searchResults.Count == 0)
                return null;
            List<OCSGroup> ocsGroups = new List<OCSGroup>();
            foreach (SearchResult searchResult in searchResults)
            {
                ocsGroups.Add(new OCSGroup(searchResult.Properties["name"][0].ToString()));
            }
            return ocsGroups;
        }

        /// <summary>
        /// Loads each member's details and keeps those enabled both as an account and for
        /// communication. With checkValidUser true, a member missing from the directory is reported
        /// and deleted from the group's contact-list entry, and a disabled member goes to
        /// ValidateUserStatus, which may delete or re-enable it and is kept only when that returns
        /// true. With checkValidUser false, invalid members are skipped silently. Returns null, not
        /// an empty list, when the group has no entries.
        /// </summary>
        public List<OCSUser> GetContactListGroupUsers(string groupName, bool checkValidUser)
        {
            //AD Method
            SearchResultCollection searchResults = new ADProxy().GetContactListGroupUsers(groupName);
            if (searchResults == null || searchResults.Count == 0)
                return null;

            List<OCSUser> ocsUsers = new List<OCSUser>();

            foreach (SearchResult searchResult in searchResults)
            {
               OCSUser ocsUser = GetUserDetails(searchResult.Properties["cn"][0].ToString());
               
               if (ocsUser == null || !ocsUser.OCSEnable || !ocsUser.Enable)
               {
                   //If this user doesn't exist in AD 
                   //remove it from contact list
                   //and show him message
                   
                   if (ocsUser == null && checkValidUser != false)
                    {

                        //Remove it from contact list in AD
                        string userCN = searchResult.Properties["cn"][0].ToString();
                        
                        CM.Show("'" + userCN + "' is already exist in contact list but not exist in Active Directory,"+Environment.NewLine +" So system will remove it ?", MessageBoxIcon.Error);
                        // The group's path is built by inserting "CN=<group>," at a fixed position
                        // in the public contact list path, as DeleteContactListUser also does; the
                        // success message appears only when Delete reports success.
                        if (new ADProxy().Delete(userCN, AdObjects.PublicContactListPath.Insert(7, "CN=" + groupName + ",")))
                        {
                            CM.Show("'" + userCN + "' is deleted successfully from contact list");
                        }

                    }
                   else if (checkValidUser && ValidateUserStatus(ocsUser, groupName))
                    {
                        // The kept object still carries the Enable and OCSEnable values read
                        // before ValidateUserStatus changed the account.
                        ocsUsers.Add(ocsUser);
                    }
               }
               else
               {
                   //else add this user to the returned list
                   ocsUsers.Add(ocsUser);
               }
             
            }

            return ocsUsers;
        }

        /// <summary>
        /// Raw directory count for the group with no detail lookup or validation, so disabled or
        /// missing members are counted too; null search results give 0.
        /// </summary>
        public int GetContactListGroupUsersCount(string groupName)
        {
            SearchResultCollection searchResults = new ADProxy().GetContactListGroupUsers(groupName);
            if (searchResults == null) return 0;
            return searchResults.Count;
        }

        /// <summary>
        /// Returns the contact-list users enabled both as an account and for communication, each
        /// with its server instance ID filled in. The first result is skipped as the list's own
        /// entry, as in the other flat reads.
        /// </summary>
        public List<OCSUser> GetContactListUsers()
        {
            SearchResultCollection searchResults = new ADProxy().GetContactListUsers();

            if (searchResults == null || searchResults.Count == 0)
                return null;

            List<OCSUser> ocsUsers = new List<OCSUser>();

            //Remove the first element ,becasue the first element
            //is the group itself (pulic contact list)
            bool removeFirstElement = true;

            foreach (SearchResult searchResult in searchResults)
            {
                if (removeFirstElement)
                {
                    removeFirstElement = false;
                    continue;
                }

                //else add this user to the returned list

                OCSUser ocsUser = GetUserDetails(searchResult.Properties["cn"][0].ToString());
                // Users not found, disabled, or not enabled for communication are left out rather
                // than reported.
                if (ocsUser != null && ocsUser.Enable && ocsUser.OCSEnable)
                {
                    ocsUser.UserInstanceID = new OCSProxy().GetUserInstanceID(ocsUser.Sip);
                    ocsUsers.Add(ocsUser);
                }
               
            }
            return ocsUsers;

        }

        /// <summary>
        /// Builds an OCSUser from one directory entry, copying only attributes that are present, so
        /// a missing attribute leaves the OCSUser default in place. Returns null when the directory
        /// finds no entry for the CN.
        /// </summary>
        public OCSUser GetUserDetails(string userCN)
        {
            SearchResult searchResult = new ADProxy().GetUserDetails(userCN);
            if (searchResult == null)
                return null;              
            
            OCSUser ocsUser = new OCSUser();
            ocsUser.CN = userCN;
            if (searchResult.Properties["displayName"] != null && searchResult.Properties["displayName"].Count > 0)
            {
                ocsUser.DisplayName = searchResult.Properties["displayName"][0].ToString();
            }
            if (searchResult.Properties["msRTCSIP-PrimaryUserAddress"] != null && searchResult.Properties["msRTCSIP-PrimaryUserAddress"].Count > 0)
            {
                ocsUser.Sip = searchResult.Properties["msRTCSIP-PrimaryUserAddress"][0].ToString();
                // The enabled flag is read only when a primary address exists, so a user without
                // one keeps the default OCSEnable; only the exact string "True" counts as enabled.
                if (searchResult.Properties["msRTCSIP-UserEnabled"] != null && searchResult.Properties["msRTCSIP-UserEnabled"].Count > 0)
                {
                    ocsUser.OCSEnable = searchResult.Properties["msRTCSIP-UserEnabled"][0].ToString() == "True";
                }
            }

            if (searchResult.Properties["SAMAccountName"] != null && searchResult.Properties["SAMAccountName"].Count > 0)
            {
                ocsUser.LogonName = searchResult.Properties["SAMAccountName"][0].ToString();
            }

            if (searchResult.Properties["userAccountControl"] != null && searchResult.Properties["userAccountControl"].Count > 0)
            {
                // Bit value 2 of userAccountControl is the directory's account-disabled flag, so
                // 512 gives Enable true and 514 (512 + 2) gives false.
                ocsUser.Enable = (((int)(searchResult.Properties["userAccountControl"][0])) & 2) != 2;
            }

            return ocsUser;

        }

        public byte IsUserExist(string userCN)
        {
            return new ADProxy().IsUserExist(userCN );
        }
        /// <summary>
        /// Collects the server instance ID of each contact-list user that has a primary address,
        /// skipping the first entry and any ID that comes back null. Returns null when the
        /// directory returns nothing, but an empty list when no ID is found; accounts are not
        /// checked for being enabled.
        /// </summary>
        public ArrayList GetContactListUserInstanceIDs()
        {
            SearchResultCollection searchResults = new ADProxy().GetContactListUsers();
            if (searchResults == null || searchResults.Count == 0)
                return null;
            bool removeFirstElement = true;
            ArrayList instanceIDs = new ArrayList();
            foreach (SearchResult searchResult in searchResults)
            {
                if (removeFirstElement)
                {
                    removeFirstElement = false;
                    continue;
                }
                SearchResult  userSearchResult =new ADProxy().GetUserDetails(searchResult.Properties["cn"][0].ToString());
                if (userSearchResult != null && userSearchResult.Properties["msRTCSIP-PrimaryUserAddress"] != null && userSearchResult.Properties["msRTCSIP-PrimaryUserAddress"].Count > 0)
                {
                    //OCS Method
                    string instanceID = new OCSProxy().GetUserInstanceID(userSearchResult.Properties["msRTCSIP-PrimaryUserAddress"][0].ToString());
                    if (instanceID !=null)
                        instanceIDs.Add(instanceID);
                }
            }
            return instanceIDs;
         }
        /// <summary>
        /// Collects the first mail address of each contact-list user, skipping the first entry.
        /// Returns null both when the directory returns nothing and, after showing a message, when
        /// no user has an address, so callers cannot tell the two cases apart.
        /// </summary>
        public MailAddressCollection GetContactListUserMails()
        {
            MailAddressCollection mails = new MailAddressCollection();
            SearchResultCollection searchResults = new ADProxy().GetContactListUsers();
            if (searchResults == null || searchResults.Count == 0)
                return null;
            
            bool removeFirstElement = true;
            foreach (SearchResult searchResult in searchResults)
            {
                if (removeFirstElement)
                {
                    removeFirstElement = false;
                    continue;
                }

                SearchResult userSearchResult = new ADProxy().GetUserDetails(searchResult.Properties["cn"][0].ToString());
                if (userSearchResult != null && userSearchResult.Properties["mail"] != null && userSearchResult.Properties["mail"].Count > 0)
                {
                    mails.Add(userSearchResult.Properties["mail"][0].ToString());
                }
            }
          
            if (mails.Count == 0)
                {
                MessageBox.Show("No mails found for users", "OCSCM", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return null;
                }

            return mails;
        }
        /// <summary>
        /// Mail settings are read before the recipients, so an incomplete configuration stops
        /// before any user lookup. Both helpers show their own messages and return null, so this
        /// method returns silently on either failure.
        /// </summary>
        public void SendMail(string mailBody)
        {
            ConfigurationValues conf = GetMailConfigurationValues();
            if (conf == null)
                return;
            MailAddressCollection mails = GetContactListUserMails();
            if (mails != null)
            {
                new OCSCM.MailManagerProxy().SendMail(mails, conf.MailSenderName, "OCSCM Notification", mailBody, conf.MailServerIP, conf.MailAccountName, conf.MailAccountPassword);
            }

        }

        /// <summary>
        /// Builds users straight from the search results without GetUserDetails, so Enable and
        /// LogonName are never set; CN is read unconditionally while the other attributes are
        /// optional. Returns null when nothing is found.
        /// </summary>
        public List<OCSUser> GetUnManagedUsers()
        {
            //AD Method
            SearchResultCollection searchResults = new ADProxy().GetUnManagedUsers();
            if (searchResults == null || searchResults.Count == 0)
                return null;
            List<OCSUser> ocsUsers = new List<OCSUser>();
            foreach (SearchResult searchResult in searchResults)
            {
                OCSUser ocsUser = new OCSUser();
                if (searchResult.Properties["msRTCSIP-PrimaryUserAddress"] != null && searchResult.Properties["msRTCSIP-PrimaryUserAddress"].Count > 0)
                {
                    ocsUser.Sip = searchResult.Properties["msRTCSIP-PrimaryUserAddress"][0].ToString();
                    if (searchResult.Properties["msRTCSIP-UserEnabled"] != null && searchResult.Properties["msRTCSIP-UserEnabled"].Count > 0)
                    {
                        ocsUser.OCSEnable = searchResult.Properties["msRTCSIP-UserEnabled"][0].ToString() == "True";
                    }
                }
                if (searchResult.Properties["displayName"] != null && searchResult.Properties["displayName"].Count > 0)
                {
                    ocsUser.DisplayName = searchResult.Properties["displayName"][0].ToString();
                }
                ocsUser.CN = searchResult.Properties["cn"][0].ToString();

                ocsUsers.Add(ocsUser);
            }


            return ocsUsers;
        }

        /// <summary>
        /// On success the SIP address comes back through the ref argument, and both it and the
        /// instance ID looked up from it are written into the caller's OCSUser; on failure the
        /// object is left unchanged.
        /// </summary>
        public bool EnableOcsUser(ref OCSUser ocsUser)
        {
            string sip = "";
            if (new ADProxy().EnableOCSOption(ocsUser.CN, ref sip))
            {
                ocsUser.Sip = sip;
                ocsUser.UserInstanceID = new OCSProxy().GetUserInstanceID(ocsUser.Sip);
                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Adds the user as a contact, in a server group named newGroup, to each contact-list
        /// user's list, then moves the user's directory entry between the groups. Returns false
        /// before the directory move if the user is not found or any member fails with a code other
        /// than the maximum-groups one; contacts already added for earlier members stay in place.
        /// </summary>
        public bool MoveOCSUser(string user, string oldGroup, string newGroup)
        {
            OCSUser userInfo = GetUserDetails(user);

            if (userInfo == null)
            {
                return false;
            }

            //Get groups users count
            List<OCSUser> groupMembers = GetContactListUsers();

            // With one member or fewer there is no other member to update on the server, so only
            // the directory move is made.
            if (groupMembers != null && groupMembers.Count >1)
            {

                //get the group number which is intended to move the user to
                uint groupNo = 0;
                // Counts members who already hold the maximum number of groups; they are skipped
                // and reported together after the loop instead of stopping the move.
                int numberOfExceptionGroupMembers = 0;
                foreach (OCSUser member in groupMembers)
                {
                    // groupNo is passed by ref and receives the group number that NewAddContact
                    // then uses for the same member.
                    byte errorNo = new OCSProxy().CreateGroup(ref groupNo, newGroup, member.UserInstanceID);
                    if (errorNo == 0)
                    {
                        errorNo = new OCSProxy().NewAddContact(member.UserInstanceID, userInfo.Sip, groupNo);
                        if (errorNo == 0)
                        {
                            continue;
                        }
                        else
                        {
                            // trialNo 1 selects the "during operation" wording in
                            // ShowExceptionMessage.
                            ShowExceptionMessage(errorNo, 1);
                            return false;

                        }
                    }
                    //That means this group conatins 200 contact (don't add a new user)
                    else if (errorNo == (byte)InternalErroCodes.ERROR_NO_MAX_NUMBER_OF_GROUPS)
                    {
                        numberOfExceptionGroupMembers = numberOfExceptionGroupMembers + 1;
                        continue;
                    }
                    else
                    {
                        ShowExceptionMessage(errorNo,1);
                        return false;
                    }
                }

                if (numberOfExceptionGroupMembers > 0)
                {
                    MessageBox.Show("("+numberOfExceptionGroupMembers +") OCS Users have aready the maximum number of groups, so system can't add this user to their contact list ", "OCS Contact Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                }
            }

            // The directory move runs even when some members were skipped for having too many
            // groups, and its result becomes the method's result.
            if (!new ADProxy().MoveOCSUser(user, oldGroup, newGroup))
            {
                return false;
            }

            return true;
        }

        public bool AddUserToContactGroup(string userCN, string GroupName)
        {
            return new ADProxy().AddUserToContactListGroup(userCN, GroupName);
        }

        /// <summary>
        /// Gives ocsUser a server group for each contact-list group, holding the other members, and
        /// adds ocsUser to each member's group named ocsUserGroupName, so the contacts run both
        /// ways. The instance ID is resolved from the SIP address when missing, and false is
        /// returned if it still cannot be found. An empty contact list counts as success.
        /// AddContact results are not checked, so only group-creation results can end the loop.
        /// </summary>
        public bool AssignContactListToOCSUser(OCSUser ocsUser, string ocsUserGroupName)
        {
            if (ocsUser.UserInstanceID == null)
            {
                ocsUser.UserInstanceID = GetUserInstanceID(ocsUser.Sip);
            }
            if (ocsUser.UserInstanceID == null)
            {
                return false;
            }

            List<OCSGroup> ocsGroups = GetContactList(false);

            if (ocsGroups == null || ocsGroups.Count == 0)
                return true;

            OCSProxy ocsProxy = new OCSProxy();

            foreach (OCSGroup ocsGroup in ocsGroups)
            {
                //First create OCS Group for the assigned user
                uint OcsUserGroupInstanceID = ocsProxy.CreateGroup(ocsGroup.Name, ocsUser.UserInstanceID);

                //If the group is created successfully then
                if (OcsUserGroupInstanceID != uint.MaxValue)
                {
                    // CreateGroup reports failure through uint.MaxValue, handled in the else
                    // branch with false and no message, and through uint.MaxValue - 1, which shows
                    // an error first; any other value is used as the group instance ID.
                    if (OcsUserGroupInstanceID == uint.MaxValue-1)
                    {
                        CM.Show("Error in executing this operation , please try again", MessageBoxIcon.Error);
                        return false;
                    }
                    foreach (OCSUser userInfo in ocsGroup.OCSUsers)
                    {
                        // The SIP comparison ignores case so the user is never added as their own
                        // contact.
                        if (userInfo.Sip.ToLower() != ocsUser.Sip.ToLower())
                        {
                             ocsProxy.AddContact(ocsUser.UserInstanceID, userInfo.Sip, OcsUserGroupInstanceID);

                            //Add the assigend user into the contact list of all users
                           
                            userInfo.UserInstanceID = ocsProxy.GetUserInstanceID(userInfo.Sip);

                            //Create OCS Group for the member in the current group
                    
                           uint groupMemberInstanceID = CreateContactGroup(ocsUserGroupName, userInfo.UserInstanceID);

                            //If the group is created successfully then
                            if (groupMemberInstanceID != uint.MaxValue)
                            {
                                // A member whose group creation returns uint.MaxValue only misses
                                // the reverse contact; the loop carries on with the next member.
                                ocsProxy.AddContact(userInfo.UserInstanceID, ocsUser.Sip, groupMemberInstanceID);
                            }
                        }
        
                    }
                }
                else
                {
                    return false;
                }
            }
            return true;
        
        }

        /// <summary>
        /// One-way version keyed by CN: after loading the details and resolving the instance ID, it
        /// adds the other members of each non-empty contact-list group to the user's server group
        /// of the same name, without touching the members' own lists. A group creation returning
        /// uint.MaxValue ends the work with false, leaving groups already filled in place.
        /// </summary>
        public bool AssignContactListToOCSUser(string userCN)
        {
            OCSUser ocsUser = GetUserDetails(userCN);
            if (ocsUser == null)
            {
                return false;
            }
            if (ocsUser.UserInstanceID == null)
            {
                ocsUser.UserInstanceID = GetUserInstanceID(ocsUser.Sip);
            }
            if (ocsUser.UserInstanceID == null)
            {
                return false;
            }

            List< OCSGroup> ocsGroups =GetContactList(false);

            if (ocsGroups == null || ocsGroups.Count == 0)
                return true;

            foreach (OCSGroup ocsGroup in ocsGroups)
            {
                if (ocsGroup.OCSUsers.Count == 0)
                    continue;
 
                //First create OCS Group for the assigned user
                uint OcsUserGroupInstanceID = CreateContactGroup(ocsGroup.Name, ocsUser.UserInstanceID);

                //If the group is created successfully then
                if (OcsUserGroupInstanceID != uint.MaxValue)
                {
                    foreach (OCSUser userInfo in ocsGroup.OCSUsers)
                    {
                        if (userInfo.Sip.ToLower() != ocsUser.Sip.ToLower())
                        {
                             //OCS Method
                             new OCSProxy().AddContact(ocsUser.UserInstanceID, userInfo.Sip,OcsUserGroupInstanceID);
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            return true;
        }


        public string GetUserInstanceID(string strPrimaryURI)
        {
            return new OCSProxy().GetUserInstanceID(strPrimaryURI );
        }

        public uint CreateContactGroup(string groupName,string userInstanceID)
        {
            return new OCSProxy().CreateGroup(groupName, userInstanceID);
        }

        

        /// <summary>
        /// Removes the user from the server first and from the group's directory entry second;
        /// because &amp;&amp; short-circuits, the directory entry is deleted only when the server
        /// deletion succeeds. Returns false when the CN has no directory entry.
        /// </summary>
        public bool DeleteContactListUser(string userCN,string groupName)
        {
            OCSUser userInfo = GetUserDetails(userCN);

            if (userInfo == null)
            {
                return false;
            }
            //Delete from OCS
            return DeleteOCSUser(new OCSProxy().GetUserInstanceID(userInfo.Sip)) &&  DeleteADUser(userCN, AdObjects.PublicContactListPath.Insert(7, "CN=" + groupName + ","));



        }

        public bool DeleteADUser(string userCN,string parentPath)
        {
            return new ADProxy().Delete(userCN, parentPath);
        }

        public bool DeleteOCSUser(string userInstanceID)
        {
            return new OCSProxy().DeleteOCSUser(userInstanceID);
        }



        public bool AddADUser(string userPath,string firstName, string initials, string lastName,
                               string displayName, string logonName, string preLogonName,
                               string password, string email, bool userMustChangePassword,
                               string sip)
        {
            //AD Method
            return new ADProxy().AddADUser(userPath, firstName, initials, lastName, 
                                          displayName, logonName, preLogonName, password, 
                                          email, userMustChangePassword, sip);
        }

        public bool AddGroup(string groupName)
        {
            //AD Method
            return  new ADProxy().AddGroup(groupName);
        }

        #region Validation
        public bool ValidateDomain()
        {
            return AdObjects.GetDomainName();
        }

        public bool ValidateOCSServer()
        {
            //OCS Method
            if (AdObjects.GetPoolName() == true)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Asks how to handle a contact-list user whose account is disabled, or whose account is
        /// enabled but not for communication. Yes deletes the user through DeleteContactListUser
        /// and returns false; No re-enables what is off and returns true only when that succeeds. A
        /// user enabled on both counts gets no prompt and false, and any other dialog answer also
        /// gives false.
        /// </summary>
        public bool ValidateUserStatus(OCSUser userInfo,string groupName)
        {
            if (!userInfo.Enable)
            {
                DialogResult result = CM.Show("'" + userInfo.CN + "' is already exist in Contact List but his account is disabled in Active Directory." + Environment.NewLine + " Do you like to remove him from contact list ?", MessageBoxIcon.Question, MessageBoxButtons.YesNo);
                if (DialogResult.Yes == result)
                {

                    if (DeleteContactListUser(userInfo.CN, groupName))
                    {
                        CM.Show("'" + userInfo.CN + "' is deleted successfully from contact list");
                    }
                }
                else if (DialogResult.No == result)
                {
                    // The directory account is enabled first; enabling the communication option
                    // afterwards is attempted without checking its result, so only the account
                    // result decides the return value.
                    bool activateADUser = new ADProxy().EnableADUser(userInfo.CN);
                    if (!userInfo.OCSEnable)
                    {
                        //Enable OCS
                        string sip = "";
                        new ADProxy().EnableOCSOption(userInfo.CN, ref sip);
                    }
                    if (activateADUser)
                    {
                        CM.Show("'" + userInfo.CN + "' account is enabled successfully in Active Directory");
                        return true;
                    }
                }
            }
            else
            {
                if (!userInfo.OCSEnable)
                {
                    DialogResult result = CM.Show("'" + userInfo.CN + "' is already exist in Contact List but disabled Live Communication option." +Environment.NewLine +" Do you like to remove him from contact list ?", MessageBoxIcon.Question, MessageBoxButtons.YesNo);
                    if (DialogResult.Yes == result)
                    {

                        if (DeleteContactListUser(userInfo.CN, groupName))
                        {
                            CM.Show("'" + userInfo.CN + "' is deleted successfully from contact list");
                        }
                    }

                    else if (DialogResult.No == result)
                    {
                      string sip="";
                      bool activateOcsUser = new ADProxy().EnableOCSOption(userInfo.CN, ref sip);
                        if (activateOcsUser)
                        {
                            CM.Show(userInfo.CN + " account is enabled successfully.");
                            return true;
                        }

                    }
                }
            }
            return false;

        }
        #endregion Validation

        #region Configration methods

        /// <summary>
        /// Lists the configured server pools by name; DirectoryEntry.Name has the form "CN=Pool1",
        /// so removing the first three characters leaves "Pool1".
        /// </summary>
        public ArrayList GetServerPoolValues()
        {
            //AD Method
            ArrayList pools = new ArrayList();
            foreach (SearchResult searchResult in AdObjects.ServerPools)
            {
                pools.Add(searchResult.GetDirectoryEntry().Name.Remove(0,3));
            }
            return pools;
        }
        /// <summary>
        /// Returns configuration item names (cn) mapped to their first proxyAddresses value, or ""
        /// when an item has none. Returns null when the container does not exist or cannot be
        /// recreated; a repeated cn would make Dictionary.Add throw.
        /// </summary>
        public Dictionary<string, string> GetConfigurationValues()
        {

            //AD Method
        
            SearchResultCollection searchResults = new ADProxy().GetConfigurationValues();
            //If this ocs config container is not exist
            if (searchResults == null)
                return null;

            //If there is configuration container without items ,then
            //Delete and insert it into the right way
            if (searchResults.Count != 4)
            {
                // Any count other than four is treated as damaged. The configuration-values
                // container is deleted and recreated, so existing values are lost and the user is
                // asked to enter them again; the public contact list stays.
                new ADProxy().DeleteConfiguration();
         
                if (new ADProxy().CreateOCSConfigurations())
                {
                    searchResults = new ADProxy().GetConfigurationValues();
                
                    // This warning appears only after a successful recreation; the re-read items
                    // are then mapped below.
                    MessageBox.Show("Some configuration values are empty,please insert them to make system work correctly", "OCS Contact Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                }
                else
                {
                    return null;
                }
               
            }

            Dictionary<string, string> items = new Dictionary<string, string>();
            string itemValue = "";
            foreach (SearchResult searchResult in searchResults)
            {

                // Reset for each item so a missing value cannot carry over from the previous one.
                itemValue = "";
                if (searchResult.Properties["proxyAddresses"] != null && searchResult.Properties["proxyAddresses"].Count > 0)
                {
                    itemValue = searchResult.Properties["proxyAddresses"][0].ToString();
                }
                items.Add(searchResult.Properties["cn"][0].ToString(), itemValue);
            }
            return items;

            

        }
        /// <summary>
        /// The AdObject value is cast to byte and passed as the item's identifier.
        /// </summary>
        public bool SetItemValue(AdObject item, string propertyValue)
        {
            //AD Method
            
            return new ADProxy().SetConfigurationItemValue((byte)item, propertyValue);
        }
        public void CreateOCSConfigurations()
        {
            new ADProxy().CreateOCSConfigurations();
        }
        #endregion Configuration methods

        #region Mail Methods

        /// <summary>
        /// Reads the mail items into ConfigurationValues by exact, case-sensitive cn match against
        /// four names. Any returned item with no proxyAddresses value aborts with an error message
        /// and null; an item whose cn matches none of the four is ignored, and a name that is not
        /// returned leaves its field unset.
        /// </summary>
        public ConfigurationValues GetMailConfigurationValues()
        {
            SearchResultCollection searchResults = new ADProxy().GetMailConfig();
            if (searchResults == null || searchResults.Count == 0)
            {
                MessageBox.Show("Error in sending notification mail,some mail configuration items is not set correctly", "OCSCM", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return null;
            }
            ConfigurationValues values = new ConfigurationValues();
            foreach (SearchResult searchResult in searchResults)
            {

                if (searchResult.Properties["proxyAddresses"].Count == 0)
                {
                    MessageBox.Show("Error in sending notification mail,some mail configuration items is not set correctly", "OCSCM", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    return null;
                }

                if (searchResult.Properties["cn"][0].ToString() == "Mail Account Name")
                {
                    values.MailAccountName = searchResult.Properties["proxyAddresses"][0].ToString();
                }
                if (searchResult.Properties["cn"][0].ToString() == "Mail Server IP")
                {
                    values.MailServerIP = searchResult.Properties["proxyAddresses"][0].ToString();
                }
                if (searchResult.Properties["cn"][0].ToString() == "Mail Sender Name")
                {
                    values.MailSenderName = searchResult.Properties["proxyAddresses"][0].ToString();
                }
                if (searchResult.Properties["cn"][0].ToString() == "Mail Account Password")
                {
                    values.MailAccountPassword = searchResult.Properties["proxyAddresses"][0].ToString();
                }
            }
            return values;

        }


        #endregion Mail Methods

        public void AddContact(string UserInstanceID, string contactSIP, uint groupID)
        {
            //OCS Method
            new OCSProxy().AddContact(UserInstanceID, contactSIP, groupID);
        }

        public bool DeleteOCSUserContacts(string userInstanceID)
        {

            return new OCSProxy().DeleteContacts(userInstanceID);
        }
        public bool DeleteOCSUserGroups(string UserInstanceID)
        {

            return new OCSProxy().DeleteGroups(UserInstanceID);

        }

        /// <summary>
        /// Removes the named group from each contact-list user's server list, ignoring each result,
        /// then deletes the directory group, whose result alone is returned. The server clean-up
        /// reaches only users that GetContactListUsers returns, that is, users enabled on both
        /// counts.
        /// </summary>
        public bool DeleteGroup(string groupName)
        {
            List<OCSUser> users = GetContactListUsers();
            if (users != null && users.Count > 0)
            {
                OCSProxy ocs = new OCSProxy();
                foreach (OCSUser user in users)
                {
                    ocs.DeleteGroup(user.UserInstanceID, groupName);
                    

                }
            }

            return new ADProxy().DeleteGroup(groupName);
            
        }




        public ArrayList GetLCSDomainsAddress()
        {
            return new OCSProxy().GetLCSDomainsAddress();

        }
        /// <summary>
        /// Like EnableOcsUser, but the option is enabled with an explicit server pool and domain
        /// address; the SIP address reaches the caller both through sip and through ocsUser.
        /// </summary>
        public bool EnableOCSUser(ref OCSUser ocsUser, ref string sip, string serverPool, string ocsDomainAddress)
        {
            if (new ADProxy().EnableLCSOption(ocsUser.CN, ref sip, serverPool, ocsDomainAddress))
            {
                ocsUser.Sip = sip;
                ocsUser.UserInstanceID = new OCSProxy().GetUserInstanceID(ocsUser.Sip);
                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Error-code form of the two-way AssignContactListToOCSUser: each CreateGroup and
        /// NewAddContact returns a byte where 0 means success and the group number comes back by
        /// ref. Members who already hold the maximum number of groups are counted, skipped and
        /// reported once at the end; any other failure shows a message and returns false, leaving
        /// earlier changes on the server.
        /// </summary>
        public bool NewAssignContactListToOCSUser(OCSUser ocsUser, string ocsUserGroupName)
        {
            if (ocsUser.UserInstanceID == null)
            {
                ocsUser.UserInstanceID = GetUserInstanceID(ocsUser.Sip);
            }
            if (ocsUser.UserInstanceID == null)
            {
                return false;
            }

            List<OCSGroup> ocsGroups = GetContactList(false);

            if (ocsGroups == null || ocsGroups.Count == 0)
                return true;

            OCSProxy ocsProxy = new OCSProxy();
          
            int numberOfExceptionGroupMembers = 0;
            foreach (OCSGroup ocsGroup in ocsGroups)
            {
                //First create OCS Group for the assigned user
                uint OcsUserGroupInstanceID =0;
                byte errorNo = ocsProxy.CreateGroup(ref OcsUserGroupInstanceID, ocsGroup.Name, ocsUser.UserInstanceID);

                //If the group is created successfully then:
                if (errorNo == 0)
                {
                   
                    foreach (OCSUser userInfo in ocsGroup.OCSUsers)
                    {
                        if (userInfo.Sip.ToLower() != ocsUser.Sip.ToLower())
                        {
                            errorNo = ocsProxy.NewAddContact(ocsUser.UserInstanceID, userInfo.Sip, OcsUserGroupInstanceID);
                            if (errorNo != 0)
                            {
                                ShowExceptionMessage(errorNo,1);
                                return false;
                            }
                            //Add the assigned user into the contact list of all users

                            userInfo.UserInstanceID = ocsProxy.GetUserInstanceID(userInfo.Sip);

                            //Create OCS Group for the member in the current group

                            uint groupMemberInstanceID=0;
                            errorNo = ocsProxy.CreateGroup(ref groupMemberInstanceID, ocsUserGroupName, userInfo.UserInstanceID);

                            //If the group is created successfully then
                            if (errorNo == 0)
                            {
                                errorNo = ocsProxy.NewAddContact(userInfo.UserInstanceID, ocsUser.Sip, groupMemberInstanceID);

                                //Continue to the next user
                                if (errorNo == 0)
                                    continue;
                                else
                                {
                                    ShowExceptionMessage(errorNo,1);
                                    return false;
                                }
                            }
                            //That means this group conatins 200 contact (don't add a new user)
                            else if (errorNo == (byte)InternalErroCodes.ERROR_NO_MAX_NUMBER_OF_GROUPS)
                            {
                                numberOfExceptionGroupMembers=numberOfExceptionGroupMembers+1;
                                continue;
                            }
                            else
                            {
                                ShowExceptionMessage(errorNo,1);
                                return false;
                            }
                        }

                    }
                }
                else
                {
                    // The group's index is passed as trialNo, so a failure on the first group
                    // (index 0) uses the "may be temporarily unavailable" wording and later groups
                    // use the "during operation" wording.
                    ShowExceptionMessage(errorNo, ocsGroups.IndexOf (ocsGroup));
                    return false;
                }
            }


            if (numberOfExceptionGroupMembers > 0)
            {
                MessageBox.Show("(" + numberOfExceptionGroupMembers + ") OCS Users have aready the maximum number of groups, so system can't add this user to their contact list ", "OCS Contact Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
           
            return true;
        }

        /// <summary>
        /// Maps three error codes to warning text; trialNo above 0 picks the "during operation"
        /// wording, and 0 or less the other one. Any other code shows nothing, so callers return
        /// false silently for it.
        /// </summary>
        private void ShowExceptionMessage(byte errorNo,int trialNo)
        {
            if (trialNo > 0)
            {
                if (errorNo == (byte)InternalErroCodes.ERROR_OCS_SERVER_DOESNOT_EXIST || errorNo == (byte)InternalErroCodes.ERROR_TEMPORAR_AVAILABILITY)
                {
                    MessageBox.Show("During operation OCS service become unavaiable.\nPlease check it and try again", "OCS Contact Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);

                }
                else if (errorNo == (byte)InternalErroCodes.ERROR_CREATING_CONTACT_GROUP)
                {
                    MessageBox.Show("Error in creating group for this user during assign operation server become unavaiable.\nPlease try again", "OCS Contact Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);

                }
            }
            else
            {
                if (errorNo == (byte)InternalErroCodes.ERROR_OCS_SERVER_DOESNOT_EXIST || errorNo == (byte)InternalErroCodes.ERROR_TEMPORAR_AVAILABILITY)
                {
                    MessageBox.Show("OCS service may be temporarily unavaiable ,Please check it and try again", "OCS Contact Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);

                }
                else if (errorNo == (byte)InternalErroCodes.ERROR_CREATING_CONTACT_GROUP)
                {
                    MessageBox.Show("Error in creating group for this user ,Please try later", "OCS Contact Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);

                }

            }
        
        }
        /// <summary>
        /// Starts the retrying lookup at trial 0 and reports only whether the group-number query
        /// succeeded; the number itself is not returned.
        /// </summary>
        public bool GetGroupNo(string groupName, string userInstanceID)
        {
            return GetGroupNo(groupName, userInstanceID, 0);
        }

        /// <summary>
        /// Calls OCSProxy.GetGroupNo until it returns 0 (true), 255 (false) or an
        /// unavailable-service code (message, then false). Any other code retries recursively: the
        /// first query runs with trialNo 0, and a failed query made with trialNo 29 raises it to
        /// 30, so at most 30 queries run before the failure message.
        /// </summary>
        private bool GetGroupNo(string groupName, string userInstanceID, byte trialNo)
        {
            byte opNo =new OCSProxy().GetGroupNo(groupName, userInstanceID);
            if (opNo == 0)
                return true;
            //Error in getting group number
            else if (opNo == 255)
                return false;
            //Service is unavaiable
            else if (opNo == (byte)InternalErroCodes.ERROR_OCS_SERVER_DOESNOT_EXIST || opNo == (byte)InternalErroCodes.ERROR_TEMPORAR_AVAILABILITY)
            {

               MessageBox.Show("OCS service is unavaiable ,Please try again.\nIf the problem persists,please contact your system administrator", "OCS Contact Manager", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return false;
            }
                   
            trialNo = (byte) (trialNo + 1);
            if (trialNo == 30)
            {

                 MessageBox.Show("Unalbe to assign contacts to this user.", "OCS Contact Manager", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return false;
            
            }
            return GetGroupNo(groupName, userInstanceID, trialNo);
        
        }
        }
}
