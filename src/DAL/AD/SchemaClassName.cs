namespace DAL.AD
{
    /// <summary>
    /// Enum to declare Class's from the Active Directory Schemea
    /// </summary>
    public enum SchemaClassName
    {
        /// <summary>
        /// Member names are kept in lowercase because they are used as the schema class names.
        /// </summary>
        container,
        user
    }
}
