/*
 * Reads and grants NTFS permissions for the installer. GetFileSystemAccessRules lists a path's
 * access rules, and HasFullControlAccessRule searches that list for a full-control entry for one
 * account. SetFullControlAccessRule runs that check first, so it can skip the work, and otherwise
 * adds an Allow FullControl rule and writes the ACL back. Each public method swallows exceptions
 * and reports failure as an empty list or false.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Collections.Generic;

namespace PEAddInDeployment.Install.Installer
{
    public class AccessControlHelper
    {
        /// <summary>
        /// Both explicit and inherited rules are returned, with identities resolved to NTAccount
        /// names of the form DOMAIN\name; an exception leaves only the rules collected before it,
        /// which is an empty list when reading the ACL itself fails.
        /// </summary>
        public static List<FileSystemAccessRule> GetFileSystemAccessRules(string filePath)
        {
            List<FileSystemAccessRule> accessRules = new List<FileSystemAccessRule>();
            try
            {
                DirectorySecurity folderSecurity = Directory.GetAccessControl(filePath);
                AuthorizationRuleCollection collection = folderSecurity.GetAccessRules(true, true, typeof(NTAccount));
                foreach (AuthorizationRule item in collection)
                {
                    FileSystemAccessRule accessRule = item as FileSystemAccessRule;
                    if (accessRule != null)
                        accessRules.Add(accessRule);
                }
            }
            catch
            {
            }

            return accessRules;
        }

        public static void Test()
        {
            string filePath = @"C:\Users\sampleuser\Desktop\PDF Editor 6 Pro";
            var rais = GetFileSystemAccessRules(filePath);
        }

        public static bool HasFullControlAccessRule(string userName, string path, bool pathIsFolder)
        {
            try
            {
                if (string.IsNullOrEmpty(path))
                    return false;

                if (pathIsFolder && !Directory.Exists(path))
                    return false;

                if (!pathIsFolder && !File.Exists(path))
                    return false;

                var rais = GetFileSystemAccessRules(path);
                // Only the first rule whose identity ends with userName is examined: for "Users",
                // "BUILTIN\Users" passes the segment check below, while a first hit of
                // "BUILTIN\PowerUsers" fails it and the method returns false.
                var rai = rais.Find(o => o.IdentityReference.Value.EndsWith(userName));
                if (rais.Count < 1 || rai == null)
                    return false;

                string value = rai.IdentityReference.Value;
                var values = value.Split('\\');
                if (values.Length < 1 || values[values.Length - 1] != userName)
                    return false;

                // The rights must equal FullControl exactly, so a rule granting only Modify does
                // not count.
                return rai.FileSystemRights == FileSystemRights.FullControl;
            }
            catch
            {
                return false;
            }
        }

        public static bool SetFullControlAccessRule(string userName, string path, bool pathIsFolder)
        {
            try
            {
                if (HasFullControlAccessRule(userName, path, pathIsFolder))
                    return true;

                DirectorySecurity folderSecurity = Directory.GetAccessControl(path);
                // Turns off inheritance but keeps the inherited rules as explicit copies; this
                // reaches disk only if the rule below is added and the ACL is written.
                folderSecurity.SetAccessRuleProtection(true, true);
                // Created without inheritance flags, so the rule applies to this object itself and
                // is not propagated to children.
                FileSystemAccessRule accessRule = new FileSystemAccessRule(userName,
                                                                           FileSystemRights.FullControl,
                                                                           AccessControlType.Allow);

                bool isModified = false;
                folderSecurity.ModifyAccessRule(AccessControlModification.Add, accessRule, out isModified);
                // The ACL is written only when the in-memory copy changed, and the returned flag
                // tells the caller whether that write happened.
                if (isModified)
                    Directory.SetAccessControl(path, folderSecurity);
                return isModified;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
