/*
 * Extends the AccountManagement UserPrincipal with directory attributes it does not map, read and
 * written through ExtensionGet and ExtensionSet. Most single-valued getters return null unless the
 * attribute holds exactly one value. The multi-valued getters copy the values into a string array,
 * which is empty when the attribute is absent. The FindByIdentity overloads return this subclass.
 * AdvancedSearchFilter exposes a filter type that adds a LogonCount condition for query-by-example
 * searches.
 */
using System;
using System.DirectoryServices.AccountManagement;

namespace CaltaFen.App.ActiveDirectory
{
    /// <summary>
    /// These attributes tell the framework to search and create objects of class user, naming new
    /// ones with a CN= relative name.
    /// </summary>
    [DirectoryRdnPrefix("CN")]
    [DirectoryObjectClass("user")]
    public class User : UserPrincipal
    {
        /// <summary>
        /// New instances are bound to the given context; changes made through setters are written
        /// only when Save is called.
        /// </summary>
        public User(PrincipalContext context) : base(context) { }

        // Implement the constructor using the base class constructor. 

        [DirectoryProperty("mobile")]
        public string MobilePhone
        {
            get
            {
                // Zero values (attribute unset) and several values both give null, so callers
                // can't tell those two cases apart.
                if (this.ExtensionGet("mobile").Length != 1)
                    return null;

                // The cast throws if the stored value is not a string.
                return (string)this.ExtensionGet("mobile")[0];
            }
            set
            {
                this.ExtensionSet("mobile", value);
            }
        }

        /// <summary>
        /// Same single-value rule as MobilePhone, for the fax attribute.
        /// </summary>
        [DirectoryProperty("facsimileTelephoneNumber")]
        public string Fax
        {
            get
            {
                if (this.ExtensionGet("facsimileTelephoneNumber").Length != 1)
                    return null;

                return (string)this.ExtensionGet("facsimileTelephoneNumber")[0];
            }
            set
            {
                this.ExtensionSet("facsimileTelephoneNumber", value);
            }
        }

        [DirectoryProperty("homePhone")]
        public string HomePhone
        {
            get
            {
                if (this.ExtensionGet("homePhone").Length != 1)
                    return null;

                return (string)this.ExtensionGet("homePhone")[0];
            }
            set
            {
                this.ExtensionSet("homePhone", value);
            }
        }

        [DirectoryProperty("company")]
        public string Company
        {
            get
            {
                if (this.ExtensionGet("company").Length != 1)
                    return null;

                return (string)this.ExtensionGet("company")[0];
            }
            set
            {
                this.ExtensionSet("company", value);
            }
        }

        [DirectoryProperty("department")]
        public string Department
        {
            get
            {
                if (this.ExtensionGet("department").Length != 1)
                    return null;

                return (string)this.ExtensionGet("department")[0];
            }
            set
            {
                this.ExtensionSet("department", value);
            }
        }

        [DirectoryProperty("title")]
        public string JobTitle
        {
            get
            {
                if (this.ExtensionGet("title").Length != 1)
                    return null;

                return (string)this.ExtensionGet("title")[0];
            }
            set
            {
                this.ExtensionSet("title", value);
            }
        }

        [DirectoryProperty("assistant")]
        public string Assistant
        {
            get
            {
                if (this.ExtensionGet("assistant").Length != 1)
                    return null;

                return (string)this.ExtensionGet("assistant")[0];
            }
            set
            {
                this.ExtensionSet("assistant", value);
            }
        }

        /// <summary>
        /// Returns the raw attribute value as the directory stores it; no lookup of the referenced
        /// user is done.
        /// </summary>
        [DirectoryProperty("manager")]
        public string Manager
        {
            get
            {
                if (this.ExtensionGet("manager").Length != 1)
                    return null;

                return (string)this.ExtensionGet("manager")[0];
            }
            set
            {
                this.ExtensionSet("manager", value);
            }
        }

        [DirectoryProperty("employeeType")]
        public string EmployeeType
        {
            get
            {
                if (this.ExtensionGet("employeeType").Length != 1)
                    return null;

                return (string)this.ExtensionGet("employeeType")[0];
            }
            set
            {
                this.ExtensionSet("employeeType", value);
            }
        }

        [DirectoryProperty("ipPhone")]
        public string IPPhone
        {
            get
            {
                if (this.ExtensionGet("ipPhone").Length != 1)
                    return null;

                return (string)this.ExtensionGet("ipPhone")[0];
            }
            set { this.ExtensionSet("ipPhone", value); }
        }

        [DirectoryProperty("otherIpPhone")]
        public string[] OtherIPPhone
        {
            get
            {
                // ExtensionGet is called twice; the length comes from the first call and the
                // values from the second.
                int iSize = this.ExtensionGet("otherIpPhone").Length;
                string[] strResult = new string[iSize];
                object[] objAD = this.ExtensionGet("otherIpPhone");
                for (int i = 0; i < iSize; i++)
                {
                    // Two stored values give an array of length 2 in the same order; each value is
                    // cast to string.
                    strResult[i] = (string)objAD[i];
                }
                return strResult;
            }
            set { this.ExtensionSet("otherIpPhone", value); }
        }

        [DirectoryProperty("directReports")]
        public string[] DirectReports
        {
            get
            {
                // Same copying pattern as OtherIPPhone; an absent attribute yields an empty array,
                // not null.
                int iSize = this.ExtensionGet("directReports").Length;
                string[] strResult = new string[iSize];
                object[] objAD = this.ExtensionGet("directReports");
                for (int i = 0; i < iSize; i++)
                {
                    strResult[i] = (string)objAD[i];
                }
                return strResult;
            }
            set { this.ExtensionSet("directReports", value); }
        }

        [DirectoryProperty("physicalDeliveryOfficeName")]
        public string Office
        {
            get
            {
                if (this.ExtensionGet("physicalDeliveryOfficeName").Length != 1)
                    return null;

                return (string)this.ExtensionGet("physicalDeliveryOfficeName")[0];
            }
            set
            {
                this.ExtensionSet("physicalDeliveryOfficeName", value);
            }
        }

        [DirectoryProperty("adminCount")]
        public string AdminCount
        {
            get
            {
                if (this.ExtensionGet("adminCount").Length != 1)
                    return null;

                // Convert.ToString turns a non-string stored value, such as the number 1, into
                // "1".
                return Convert.ToString(this.ExtensionGet("adminCount")[0]);
            }
            set
            {
                this.ExtensionSet("adminCount", value);
            }
        }

        [DirectoryProperty("whenCreated")]
        public DateTime? WhenCreated
        {
            get
            {
                if (this.ExtensionGet("whenCreated").Length != 1)
                    return null;

                // The stored value is unboxed as DateTime; any other stored type throws here.
                return (DateTime)this.ExtensionGet("whenCreated")[0];
            }
            set
            {
                this.ExtensionSet("whenCreated", value);
            }
        }

        /// <summary>
        /// Cache behind AdvancedSearchFilter, created on first access.
        /// </summary>
        ADUserSearchFilter searchFilter;

        // Implement the overloaded search method FindByIdentity. 
        public static new User FindByIdentity(PrincipalContext context,
                                               string identityValue)
        {
            // Passing typeof(User) makes the base search return User instances, so the cast holds;
            // no match gives null.
            return (User)FindByIdentityWithType(context, typeof(User), identityValue);
        }

        public static new User FindByIdentity(PrincipalContext context,
                                   IdentityType identityType,
                                   string identityValue)
        {
            // Same as above, but identityType states how identityValue is read, for example as a
            // SAM account name or a GUID.
            return (User)FindByIdentityWithType(
                                  context, typeof(User), identityType, identityValue);
        }

        /// <summary>
        /// Hides the base property so callers get ADUserSearchFilter; the same instance is reused,
        /// so conditions set on it accumulate.
        /// </summary>
        public new ADUserSearchFilter AdvancedSearchFilter
        {
            get
            {
                if (this.searchFilter == null)
                    this.searchFilter = new ADUserSearchFilter(this);

                return this.searchFilter;
            }
        }

        /// <summary>
        /// Read-only; the name matches the one used by ADUserSearchFilter.LogonCount.
        /// </summary>
        [DirectoryProperty("LogonCount")]
        public int? LogonCount
        {
            get
            {
                if (this.ExtensionGet("LogonCount").Length != 1)
                    return null;

                // The stored value must unbox to int, otherwise the cast throws.
                return (int?)this.ExtensionGet("LogonCount")[0];
            }
        }
    }

    /// <summary>
    /// Set on a User that serves as a query-by-example filter, adding conditions on attributes that
    /// UserPrincipal's own filters do not cover.
    /// </summary>
    public class ADUserSearchFilter : AdvancedFilters
    {
        public ADUserSearchFilter(Principal p) : base(p) { }

        /// <summary>
        /// For example, LogonCount(5, MatchType.GreaterThan) restricts the search to users whose
        /// LogonCount is above 5.
        /// </summary>
        public void LogonCount(int value, MatchType mt)
        {
            base.AdvancedFilterSet("LogonCount", value, typeof(int), mt);
        }
    }
}
