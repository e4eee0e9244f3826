namespace OCS
{
    /// <summary>
    /// Data access contract for the messaging server. Apart from CreateGroup, every member is keyed
    /// by the user instance ID that GetUserInstanceID returns.
    /// </summary>
    public interface IOCS
    {
        /// <summary>
        /// Gets the user instance ID.
        /// </summary>
        /// <param name="DisplayName">Display Name of user.</param>
        string GetUserInstanceID(string DisplayName);
        /// <summary>
        /// Creates the group.
        /// </summary>
        /// <param name="groupName">Name of the group.</param>
        /// <param name="userInstanceID">The user instance ID.</param>
        /// <returns>GroupID</returns>
        uint CreateGroup(string groupName, string userInstanceID);
        /// <summary>
        /// Deletes the contact.
        /// </summary>
        /// <param name="UserInstanceID">The user instance ID.</param>
        /// <param name="SIPURI">The SIP URI.</param>
        /// <returns>Success</returns>
        bool DeleteContact(string UserInstanceID, string SIPURI);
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
        bool DeleteContacts(string UserInstanceID);
        /// <summary>
        /// Deletes the group.
        /// </summary>
        /// <param name="UserInstanceID">The user instance ID.</param>
        /// <param name="GroupName">Name of the group.</param>
        bool DeleteGroup(string UserInstanceID, string GroupName);
        /// <summary>
        /// Deletes the OCS user.
        /// </summary>
        /// <param name="UserInstanceID">The user instance ID.</param>
        bool DeleteOCSUser(string UserInstanceID);
    }
}
