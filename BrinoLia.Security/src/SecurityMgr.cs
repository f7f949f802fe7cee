/*
 * Keeps the process-wide lists of users and roles. It creates accounts, assigns roles, checks
 * passwords and answers permission requests by handing them to the user's Role. Methods that
 * change the lists lock the single, lazily created instance, and the lookup helpers they call lock
 * it again, which the reentrant Monitor allows. Serialize and Deserialize save and reload the
 * whole instance as SOAP in the file named by SerializationPath, which must be set first.
 * Deserialize swaps the singleton, so callers must read Instance again afterwards instead of
 * keeping an old reference.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Soap;

namespace BrinoLia.Security
{
    [Serializable()]
    sealed public class SecurityMgr
    {
        //
        // singelton
        //
        private static SecurityMgr m_Instance = null;
        /// <summary>
        /// This field is static, so Serialize does not write it, and it keeps its value across
        /// Deserialize, which replaces the instance.
        /// </summary>
        private static string m_SerializationPath = null;

        private SecurityMgr()
        {
        }

        static public SecurityMgr Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    // Double-checked: the outer test skips locking once the instance exists. The
                    // inner test stops two threads that both saw null from each creating an
                    // instance.
                    lock (typeof(SecurityMgr))
                    {
                        if (m_Instance == null)
                        {
                            m_Instance = new SecurityMgr();
                        }
                    }
                }

                return m_Instance;
            }
        }

        public string SerializationPath
        {
            get
            {
                return m_SerializationPath;
            }
            set
            {
                m_SerializationPath = value;
            }
        }

        public void Serialize()
        {
            lock (this)
            {
                // FileMode.Create overwrites any existing file. The formatter writes this object
                // and, through its fields, every User and Role with their rights and extra data.
                using (FileStream fileStream = new FileStream(m_SerializationPath, FileMode.Create))
                {
                    SoapFormatter formatter = new SoapFormatter();
                    formatter.Serialize(fileStream, this);
                }
            }
        }

        public void Deserialize()
        {
            lock (this)
            {
                using (FileStream fileStream = new FileStream(m_SerializationPath, FileMode.Open))
                {
                    SoapFormatter formatter = new SoapFormatter();
                    Object newObj = formatter.Deserialize(fileStream);
                    // Only the static field changes. The object this was called on keeps its old
                    // lists, and the lock taken on it does not guard the new instance.
                    m_Instance = ((SecurityMgr)newObj);
                }
            }
        }

        //
        // store roles and users in two seperate,
        // simple lists
        //
        private ArrayList m_Users = new ArrayList();
        private ArrayList m_Roles = new ArrayList();

        public ArrayList Roles
        {
            get
            {
                return m_Roles;
            }
        }

        public ArrayList Users
        {
            get
            {
                return m_Users;
            }
        }

        /// <summary>
        /// Returns null both for an unknown name and for a wrong password, so callers cannot tell
        /// the two apart.
        /// </summary>
        public User ValidateUser(string i_username, string i_password)
        {
            User u = GetUserByName(i_username);

            if ((u != null) && u.ValidatePassword(i_password))
            {
                return u;
            }

            return null;
        }


        /// <summary>
        /// True, if the request for the resource/right is met with the
        /// corresponding role that i_user is in. Otherwise false.
        /// </summary>
        public bool RequestPermission(User i_user, IResource i_res, Right.AccessLevel i_AccessLevel)
        {
            // The temporary Right carries the requested level. The user's role finds its first
            // right covering i_res and compares levels, so a grant on a parent path also covers
            // this resource.
            Right r = new Right(i_res, i_AccessLevel);
            return i_user.UserRole.HasAtLeastRight(r);
        }

        public bool CanRead(User i_user, IResource i_res)
        {
            return RequestPermission(i_user, i_res, Right.AccessLevel.Read);
        }

        public bool RequestPermission(Role i_role, IResource i_res, Right.AccessLevel i_AccessLevel)
        {
            Right r = new Right(i_res, i_AccessLevel);
            return i_role.HasAtLeastRight(r);
        }

        public Role GetRoleByName(string i_role)
        {
            // The comparison is exact and case-sensitive, unlike user names, which are lowercased
            // on both sides.
            foreach (Role r in Roles)
            {
                if (r.Name == i_role)
                {
                    return r;
                }

            }
            return null;
        }

        public User GetUserByName(string i_username)
        {
            // User names are stored lowercased, so lowering the query makes the lookup
            // case-insensitive: "Alice" finds "alice".
            i_username = i_username.ToLower();
            lock (this)
            {
                foreach (User u in Users)
                {
                    if (u.Name == i_username)
                    {
                        return u;
                    }

                }
            }
            return null;
        }

        public User GetUserByEmail(string i_useremail)
        {
            i_useremail = i_useremail.ToLower();
            lock (this)
            {
                foreach (User u in Users)
                {
                    if (u.Email == i_useremail)
                    {
                        return u;
                    }

                }
            }
            return null;
        }

        public void SetUserRole(string i_user, string i_role)
        {
            lock (this)
            {
                // The role is checked before the user, so a call where both are invalid reports
                // the role.
                Role r = GetRoleByName(i_role);

                if (r == null)
                {
                    throw new ArgumentException("Invalid role supplied");
                }

                User u = GetUserByName(i_user);

                if (u == null)
                {
                    throw new ArgumentException("Invalid User");
                }

                u.UserRole = r;
            }
        }

        public User AddUser(string i_username, string i_password, string i_email, string i_role, object i_extraData)
        {
            lock (this)
            {
                // Names of 1 to 50 characters pass. The same bound applies to the password and the
                // role name, but not to the e-mail.
                if ((i_username == "") || (i_username.Length > 50))
                {
                    throw new ArgumentOutOfRangeException("Invalid user name supplied", "Invalid user name supplied");
                }

                if ((i_password == "") || (i_password.Length > 50))
                {
                    throw new ArgumentOutOfRangeException("Invalid password supplied", "Invalid password supplied");
                }

                if ((i_role == "") || (i_role.Length > 50))
                {
                    throw new ArgumentOutOfRangeException("Invalid user Role supplied", "Invalid user Role supplied");
                }

                // Both lookups lowercase their argument, so duplicates are found regardless of
                // case.
                User existing = GetUserByName(i_username);
                User useremailexist = GetUserByEmail(i_email);

                if (existing != null)
                {
                    throw new ArgumentException("User " + i_username + " already exists");
                }

                if (useremailexist != null)
                {
                    throw new ArgumentException("User with e-mail " + i_email + " already exists");
                }

                Role r = GetRoleByName(i_role);

                if (r == null)
                {
                    throw new ArgumentException("Supplied role does not exist");
                }

                // i_extraData is stored as given, for example an ExtraUserData, and it must be
                // serializable for Serialize to succeed.
                User nu = new User(i_username, i_password, i_email, r, i_extraData);

                Users.Add(nu);

                return nu;
            }
        }

        public Role AddRole(string i_name, string i_description)
        {
            lock (this)
            {
                if ((i_name == "") || (i_name.Length > 50))
                {
                    throw new ArgumentException("You must provide a name for the new Role", "i_name");
                }

                Role existing = GetRoleByName(i_name);

                if (existing != null)
                {
                    // The duplicate check goes through the case-sensitive GetRoleByName, so
                    // "Admin" and "admin" can exist as separate roles.
                    throw new ArgumentException("Add Role failed! Role with this name already exists", i_name);
                }

                Role role = new Role(i_name, i_description);
                Roles.Add(role);

                return role;
            }
        }

        public void RemoveRole(string i_name)
        {
            lock (this)
            {
                if ((i_name == "") || (i_name.Length > 50))
                {
                    throw new ArgumentException("Invalid Role Specified");
                }

                Role role = GetRoleByName(i_name);

                if (role == null)
                {
                    throw new ArgumentOutOfRangeException("Invalid role name supplied", "Invalid role name supplied");
                }

                // Users already assigned this role keep their reference to it, so their permission
                // checks still use its rights.
                Roles.Remove(role);
            }
        }

        public void RemoveAllRoles()
        {
            lock (this)
            {
                // As with RemoveRole, users keep the Role objects they already reference.
                Roles.Clear();
            }
        }

        public void RemoveUser(string i_name)
        {
            lock (this)
            {
                if ((i_name == "") || (i_name.Length > 50))
                {
                    throw new ArgumentOutOfRangeException("Invalid user name supplied", "Invalid user name supplied");
                }

                // The lookup is case-insensitive, so "Alice" removes "alice". An unknown name
                // raises the same exception as a malformed one.
                User user = GetUserByName(i_name);

                if (user != null)
                {
                    Users.Remove(user);
                }
                else
                {
                    throw new ArgumentOutOfRangeException("Invalid user name supplied", "Invalid user name supplied");
                }
            }
        }

        public void RemoveAllUsers()
        {
            lock (this)
            {
                Users.Clear();
            }
        }

    }
}
