// Stand-in for the messaging server behind System.Management (WMI), which is not on these machines.
// Users and SIP domains are read from the directory (the System.DirectoryServices stand-in); contacts
// and contact groups are kept in one text file named by OCSCM_SERVER (default: server.txt beside this
// assembly), written on every change.
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace System.Management
{
    /// <summary>
    /// Answers queries, puts and deletes for a few WMI class names. User and domain instances are
    /// built from a fresh directory search on every call. Group and contact instances live as
    /// tab-separated lines in the file: each successful Put or Delete reads the whole file, changes
    /// the list in memory and writes it all back. User instance IDs are an MD5 hash of the
    /// lowercased directory path, so they stay the same between calls. A new group's ID is one more
    /// than the user's highest in use, and file errors come out as a COMException with the
    /// Unreachable code.
    /// </summary>
    internal static class Server
    {
        internal const int Unreachable = -2147023174, MaximumGroups = -1007200236, GroupHasContacts = -1007781552;
        private const int GroupLimit = 64;

        private static string FilePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("OCSCM_SERVER");
                return string.IsNullOrEmpty(path) ? Path.Combine(Path.GetDirectoryName(typeof(Server).Assembly.Location), "server.txt") : path;
            }
        }

        /// <summary>The instances of a class: users and domains from the directory, groups and contacts from the file.</summary>
        public static List<Dictionary<string, object>> Instances(string className)
        {
            switch (className.ToLowerInvariant())
            {
                case "msft_sipesusersetting":
                    return Users();
                case "msft_sipdomaindata":
                    return Directory("(objectClass=msRTCSIP-Domain)").Select(r => Instance("Address", r.Properties["msRTCSIP-DomainName"][0],
                        "DefaultDomain", bool.Parse(r.Properties["msRTCSIP-DefaultDomain"][0].ToString()))).ToList();
                case "msft_sipesusercontactgroupdata":
                case "msft_sipesusercontactdata":
                    return Read().Where(i => i["__CLASS"].ToString().Equals(className, StringComparison.OrdinalIgnoreCase)).ToList();
                default:
                    throw new ManagementException("Invalid class " + className);
            }
        }

        private static List<SearchResult> Directory(string filter)
        {
            string domain = new DirectoryEntry("LDAP://RootDSE").Properties["defaultNamingContext"].Value.ToString();
            return new DirectorySearcher(new DirectoryEntry("LDAP://" + domain), filter).FindAll().Cast<SearchResult>().ToList();
        }

        /// <summary>Every directory user enabled for the server; the instance ID stays the same for a user.</summary>
        private static List<Dictionary<string, object>> Users()
        {
            return Directory("(&(objectClass=user)(msRTCSIP-UserEnabled=TRUE)(msRTCSIP-PrimaryUserAddress=*))").Select(r =>
            {
                using (MD5 md5 = MD5.Create())
                {
                    Guid id = new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(r.Path.ToLowerInvariant())));
                    Dictionary<string, object> user = Instance("InstanceID", id.ToString("B").ToUpperInvariant(),
                        "PrimaryURI", r.Properties["msRTCSIP-PrimaryUserAddress"][0].ToString());
                    user["__PATH"] = r.Path;
                    return user;
                }
            }).ToList();
        }

        private static Dictionary<string, object> Instance(params object[] properties)
        {
            Dictionary<string, object> instance = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < properties.Length; i += 2)
                instance[(string)properties[i]] = properties[i + 1];
            return instance;
        }

        private static List<Dictionary<string, object>> Read()
        {
            try
            {
                if (!File.Exists(FilePath))
                    File.WriteAllText(FilePath, "");
                return File.ReadAllLines(FilePath).Where(l => l.Length > 0).Select(l => l.Split('\t')).Select(f => f[0] == "group"
                    ? Instance("__CLASS", "MSFT_SIPESUserContactGroupData", "UserInstanceID", f[1], "GroupID", uint.Parse(f[2]), "Name", f[3])
                    : Instance("__CLASS", "MSFT_SIPESUserContactData", "UserInstanceID", f[1], "SIPURI", f[2], "subscribed", bool.Parse(f[3]),
                        "GroupID", f[4].Split(',').Select(uint.Parse).ToArray())).ToList();
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                throw new COMException("The RPC server is unavailable.", Unreachable);
            }
        }

        private static void Write(List<Dictionary<string, object>> instances)
        {
            try
            {
                File.WriteAllLines(FilePath, instances.Select(i => i.ContainsKey("Name")
                    ? string.Join("\t", "group", i["UserInstanceID"], i["GroupID"], i["Name"])
                    : string.Join("\t", "contact", i["UserInstanceID"], i["SIPURI"], i["subscribed"], string.Join(",", (uint[])i["GroupID"]))));
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                throw new COMException("The RPC server is unavailable.", Unreachable);
            }
        }

        private static bool Same(Dictionary<string, object> a, Dictionary<string, object> b, string property)
        {
            return string.Equals(a[property].ToString(), b[property].ToString(), StringComparison.OrdinalIgnoreCase);
        }

        private static List<Dictionary<string, object>> GroupsOf(List<Dictionary<string, object>> all, object userInstanceID)
        {
            return all.Where(i => i.ContainsKey("Name") && string.Equals(i["UserInstanceID"].ToString(), userInstanceID.ToString(), StringComparison.OrdinalIgnoreCase)).ToList();
        }

        /// <summary>Creates a contact group, numbered by the server, or puts a contact into a group of its user.</summary>
        public static void Put(string className, Dictionary<string, object> instance)
        {
            List<Dictionary<string, object>> all = Read();
            object userInstanceID;
            if (!instance.TryGetValue("UserInstanceID", out userInstanceID) || userInstanceID == null
                || !Users().Any(u => string.Equals(u["InstanceID"].ToString(), userInstanceID.ToString(), StringComparison.OrdinalIgnoreCase)))
                throw new ManagementException("Not found: no user has the instance ID " + userInstanceID);
            List<Dictionary<string, object>> groups = GroupsOf(all, userInstanceID);
            if (className.Equals("MSFT_SIPESUserContactGroupData", StringComparison.OrdinalIgnoreCase))
            {
                if (groups.Count >= GroupLimit)
                    throw new COMException("The user already has the maximum number of contact groups.", MaximumGroups);
                all.Add(Instance("UserInstanceID", userInstanceID, "GroupID", groups.Select(g => (uint)g["GroupID"]).DefaultIfEmpty(0u).Max() + 1,
                    "Name", instance["Name"]));
            }
            else if (className.Equals("MSFT_SIPESUserContactData", StringComparison.OrdinalIgnoreCase))
            {
                object sip, groupIDs;
                instance.TryGetValue("SIPURI", out sip);
                instance.TryGetValue("GroupID", out groupIDs);
                if (sip == null || !sip.ToString().StartsWith("sip:", StringComparison.OrdinalIgnoreCase) || sip.ToString().Length <= 4)
                    throw new ManagementException("Invalid parameter: SIPURI " + sip);
                if (!(groupIDs is uint[]) || ((uint[])groupIDs).Any(id => !groups.Any(g => (uint)g["GroupID"] == id)))
                    throw new ManagementException("Not found: no such contact group");
                all.RemoveAll(i => !i.ContainsKey("Name") && Same(i, instance, "UserInstanceID") && Same(i, instance, "SIPURI"));
                object subscribed;
                all.Add(Instance("UserInstanceID", userInstanceID, "SIPURI", sip, "subscribed",
                    instance.TryGetValue("subscribed", out subscribed) && subscribed is bool && (bool)subscribed, "GroupID", groupIDs));
            }
            else
                throw new ManagementException("Not supported: Put on " + className);
            Write(all);
        }

        /// <summary>Deletes a contact, an empty contact group, or takes a user off the server.</summary>
        public static void Delete(string className, Dictionary<string, object> instance)
        {
            List<Dictionary<string, object>> all = Read();
            if (className.Equals("MSFT_SIPESUserSetting", StringComparison.OrdinalIgnoreCase))
            {
                all.RemoveAll(i => string.Equals(i["UserInstanceID"].ToString(), instance["InstanceID"].ToString(), StringComparison.OrdinalIgnoreCase));
                DirectoryEntry user = new DirectoryEntry(instance["__PATH"].ToString());
                user.Properties["msRTCSIP-UserEnabled"].Value = false;
                user.CommitChanges();
            }
            else if (className.Equals("MSFT_SIPESUserContactGroupData", StringComparison.OrdinalIgnoreCase))
            {
                if (all.Any(i => !i.ContainsKey("Name") && Same(i, instance, "UserInstanceID") && ((uint[])i["GroupID"]).Contains((uint)instance["GroupID"])))
                    throw new COMException("The contact group still has contacts.", GroupHasContacts);
                all.RemoveAll(i => i.ContainsKey("Name") && Same(i, instance, "UserInstanceID") && (uint)i["GroupID"] == (uint)instance["GroupID"]);
            }
            else if (className.Equals("MSFT_SIPESUserContactData", StringComparison.OrdinalIgnoreCase))
                all.RemoveAll(i => !i.ContainsKey("Name") && Same(i, instance, "UserInstanceID") && Same(i, instance, "SIPURI"));
            else
                throw new ManagementException("Not supported: Delete on " + className);
            Write(all);
        }
    }
}
