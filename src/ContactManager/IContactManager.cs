namespace ContactManager
{
    /// <summary>
    /// Contract that spans directory user creation and contact list management. Its contact calls
    /// use the instance ID that GetUserInstanceID returns for a display name.
    /// </summary>
    public interface IContactManager
    {
        /// <summary>
        /// Adds an Active Directory user.
        /// </summary>
        /// <param name="userPath">The user path.</param>
        /// <param name="firstName">First name.</param>
        /// <param name="initials">Initials.</param>
        /// <param name="lastName">Last name.</param>
        /// <param name="displayName">Display name.</param>
        /// <param name="logonName">Logon name.</param>
        /// <param name="preLogonName">Pre logon name.</param>
        /// <param name="password">The password.</param>
        /// <param name="email">The email address.</param>
        /// <param name="userMustChangePassword">if set to <c>true</c> [user must change password].</param>
        /// <param name="domainAddress">The domain address.</param>
        bool AddADUser(string userPath, string firstName, string initials, string lastName, string displayName, string logonName, string preLogonName, string password, string email, bool userMustChangePassword, string domainAddress);
        /// <summary>
        /// Adds the group.
        /// </summary>
        /// <param name="groupName">Name of the group.</param>
        bool AddGroup(string groupName);
        /// <summary>
        /// Deletes the group.
        /// </summary>
        /// <param name="groupName">Name of the group.</param>
        bool DeleteGroup(string groupName);
        /// <summary>
        /// Deletes the contact list user.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="groupName">Name of the group.</param>
        bool DeleteContactListUser(string user, string groupName);
        /// <summary>
        /// Adds the user to contact group.
        /// </summary>
        /// <param name="newUser">The new user.</param>
        /// <param name="GroupName">Name of the group.</param>
        bool AddUserToContactGroup(string newUser, string GroupName);
        /// <summary>
        /// Gets the user details.
        /// </summary>
        /// <param name="displayName">Display Name of user.</param>
        /// <returns>OCS User object</returns>
        OCSUser GetUserDetails(string displayName);
        /// <summary>
        /// Gets the user instance ID.
        /// </summary>
        /// <param name="DisplayName">Display Name of user.</param>
        /// <returns>User instance id</returns>
        string GetUserInstanceID(string DisplayName);
        /// <summary>
        /// Creates the contact group.
        /// </summary>
        /// <param name="groupName">Name of the group.</param>
        /// <param name="userInstanceID">The user instance ID.</param>
        /// <returns>GroupID</returns>
        uint CreateContactGroup(string groupName, string userInstanceID);
        /// <summary>
        /// Adds the contact.
        /// </summary>
        /// <param name="UserInstanceID">The user instance ID.</param>
        /// <param name="contactSIP">The contact SIP.</param>
        /// <param name="groupID">The group ID.</param>
        void AddContact(string UserInstanceID, string contactSIP, uint groupID);
        /// <summary>
        /// Deletes the contacts.
        /// </summary>
        /// <param name="UserInstanceID">The user instance ID.</param>
        bool DeleteOCSUserContacts(string UserInstanceID);
    }
}
