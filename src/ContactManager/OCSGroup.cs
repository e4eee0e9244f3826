using System.Collections.Generic;

namespace ContactManager
{
    /// <summary>
    /// A contact list group and its members.
    /// </summary>
    public class OCSGroup
    {
        public OCSGroup()
        {
        }

        public OCSGroup(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
        public List<OCSUser> OCSUsers { get; set; }
    }
}
