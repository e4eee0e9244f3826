namespace DAL.Base
{
    /// <summary>
    /// Error codes that the messaging-server calls return as bytes; 0 is success and 255 an error
    /// already reported.
    /// </summary>
    public enum InternalErroCodes : byte
    {
        ERROR_OCS_SERVER_DOESNOT_EXIST = 10,
        ERROR_GROUP_CONTAIN_CONTACTS = 20,
        ERROR_CREATING_CONTACT_GROUP = 30,
        ERROR_NO_MAX_NUMBER_OF_GROUPS = 40,
        ERROR_NOT_VALID_ADDRESS = 50,
        OPERATION_NOT_EXECUTABLE = 60,
        FAILURE_CAUSE_UNKNOWN = 100,
        ERROR_TEMPORAR_AVAILABILITY = 110
    }
}
