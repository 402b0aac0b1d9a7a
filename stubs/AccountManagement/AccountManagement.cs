// Stand-in for System.DirectoryServices.AccountManagement, which Mono does not ship (and whose NuGet
// package runs on Windows only). Only the members that CaltaFen.App.ActiveDirectory.User and its callers
// use; the work is done through Mono's System.DirectoryServices against an LDAP directory (the Samba AD
// DC stand-in here).
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Globalization;
using System.Linq;

namespace System.DirectoryServices.AccountManagement
{
    public enum ContextType { Machine, Domain, ApplicationDirectory }

    public enum IdentityType { SamAccountName, Name, UserPrincipalName, DistinguishedName, Sid, Guid }

    public enum MatchType { Equals, NotEquals, GreaterThan, GreaterThanOrEquals, LessThan, LessThanOrEquals }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DirectoryRdnPrefixAttribute : Attribute
    {
        public DirectoryRdnPrefixAttribute(string rdnPrefix) { RdnPrefix = rdnPrefix; }
        public string RdnPrefix { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DirectoryObjectClassAttribute : Attribute
    {
        public DirectoryObjectClassAttribute(string objectClass) { ObjectClass = objectClass; }
        public string ObjectClass { get; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class DirectoryPropertyAttribute : Attribute
    {
        public DirectoryPropertyAttribute(string schemaAttributeName) { SchemaAttributeName = schemaAttributeName; }
        public string SchemaAttributeName { get; }
    }

    /// <summary>A directory server, the container searched under it, and the account that binds.</summary>
    public class PrincipalContext : IDisposable
    {
        private readonly Dictionary<string, string> syntaxes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public PrincipalContext(ContextType contextType, string name, string container, string userName, string password)
        {
            ContextType = contextType;
            Name = name;
            Container = container;
            UserName = userName;
            Password = password;
        }

        public ContextType ContextType { get; }
        public string Name { get; }
        public string Container { get; }
        public string UserName { get; }
        public string Password { get; }

        internal DirectoryEntry Entry(string dn)
        {
            return new DirectoryEntry("LDAP://" + Name + "/" + dn, UserName, Password);
        }

        internal List<DirectoryEntry> Search(string filter, bool one)
        {
            var searcher = new DirectorySearcher(Entry(Container), filter);
            searcher.PropertiesToLoad.Add("distinguishedName");
            var found = new List<DirectoryEntry>();
            foreach (SearchResult result in searcher.FindAll())
            {
                found.Add(Entry(result.Properties["distinguishedName"][0].ToString()));
                if (one) break;
            }
            return found;
        }

        /// <summary>The attribute's syntax from the directory's schema (2.5.5.9 integer, 2.5.5.11 generalized time ...).</summary>
        internal string Syntax(string attribute)
        {
            string syntax;
            if (!syntaxes.TryGetValue(attribute, out syntax))
            {
                string dc = string.Join(",", Container.Split(',').Where(p => p.Trim().StartsWith("DC=", StringComparison.OrdinalIgnoreCase)));
                var searcher = new DirectorySearcher(Entry("CN=Schema,CN=Configuration," + dc), "(lDAPDisplayName=" + attribute + ")");
                searcher.PropertiesToLoad.Add("attributeSyntax");
                SearchResult result = searcher.FindOne();
                syntax = result != null && result.Properties.Contains("attributeSyntax") ? result.Properties["attributeSyntax"][0].ToString() : "";
                syntaxes[attribute] = syntax;
            }
            return syntax;
        }

        /// <summary>
        /// This Dispose does nothing, while the library's PrincipalContext releases the connection
        /// it holds.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public abstract class Principal : IDisposable
    {
        private DirectoryEntry entry;
        private readonly Dictionary<string, object> changes = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        internal readonly List<string> AdvancedFilterClauses = new List<string>();

        protected Principal(PrincipalContext context)
        {
            Context = context;
        }

        public PrincipalContext Context { get; }

        internal static string ObjectClass(Type type)
        {
            var attr = (DirectoryObjectClassAttribute)Attribute.GetCustomAttribute(type, typeof(DirectoryObjectClassAttribute));
            return attr == null ? "user" : attr.ObjectClass;
        }

        internal static string Escape(string value)
        {
            return value.Replace("\\", "\\5c").Replace("*", "\\2a").Replace("(", "\\28").Replace(")", "\\29").Replace("\0", "\\00");
        }

        internal static Principal Bind(PrincipalContext context, Type type, DirectoryEntry entry)
        {
            var principal = (Principal)Activator.CreateInstance(type, context);
            principal.entry = entry;
            return principal;
        }

        protected static Principal FindByIdentityWithType(PrincipalContext context, Type principalType, string identityValue)
        {
            string v = Escape(identityValue);
            return Find(context, principalType, "(|(sAMAccountName=" + v + ")(userPrincipalName=" + v + ")(distinguishedName=" + v + ")(name=" + v + "))");
        }

        protected static Principal FindByIdentityWithType(PrincipalContext context, Type principalType, IdentityType identityType, string identityValue)
        {
            string attribute;
            switch (identityType)
            {
                case IdentityType.SamAccountName: attribute = "sAMAccountName"; break;
                case IdentityType.UserPrincipalName: attribute = "userPrincipalName"; break;
                case IdentityType.DistinguishedName: attribute = "distinguishedName"; break;
                case IdentityType.Name: attribute = "name"; break;
                case IdentityType.Guid: attribute = "objectGUID"; break;
                default: attribute = "objectSid"; break;
            }
            return Find(context, principalType, "(" + attribute + "=" + Escape(identityValue) + ")");
        }

        private static Principal Find(PrincipalContext context, Type type, string identityFilter)
        {
            // FindByIdentity keeps the first match here, because Search is called with one set to
            // true. The library instead throws MultipleMatchesException when more than one object
            // matches.
            DirectoryEntry found = context.Search("(&(objectClass=" + ObjectClass(type) + ")" + identityFilter + ")", true).FirstOrDefault();
            return found == null ? null : Bind(context, type, found);
        }

        /// <summary>The attribute's values, typed as the schema types them: integers as int, times as DateTime, the rest as string.</summary>
        protected object[] ExtensionGet(string attribute)
        {
            object change;
            if (changes.TryGetValue(attribute, out change))
                return change == null ? new object[0] : change is Array ? ((Array)change).Cast<object>().ToArray() : new[] { change };
            if (entry == null || !entry.Properties.Contains(attribute))
                return new object[0];
            string syntax = Context.Syntax(attribute);
            var values = new List<object>();
            foreach (object value in entry.Properties[attribute])
            {
                string text = value.ToString();
                if (syntax == "2.5.5.9")
                    values.Add(int.Parse(text, CultureInfo.InvariantCulture));
                else if (syntax == "2.5.5.11" && !(value is DateTime))
                    values.Add(DateTime.ParseExact(text.Substring(0, 14), "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal));
                else
                    values.Add(value is DateTime ? value : text);
            }
            return values.ToArray();
        }

        protected void ExtensionSet(string attribute, object value)
        {
            changes[attribute] = value;
        }

        /// <summary>Writes the changed attributes to the directory.</summary>
        public void Save()
        {
            // A principal built with the public constructor has no entry in this stub, so Save has
            // no object to write to. The library creates the new object in the store on Save.
            foreach (var change in changes)
            {
                PropertyValueCollection property = entry.Properties[change.Key];
                if (change.Value == null)
                    property.Clear();
                else
                    property.Value = change.Value;
            }
            entry.CommitChanges();
            changes.Clear();
            entry.RefreshCache();
        }

        internal IEnumerable<string> QueryClauses()
        {
            foreach (var change in changes)
                if (change.Value != null)
                    yield return "(" + change.Key + "=" + Escape(Convert.ToString(change.Value, CultureInfo.InvariantCulture)) + ")";
            foreach (string clause in AdvancedFilterClauses)
                yield return clause;
        }

        public void Dispose()
        {
            if (entry != null)
                entry.Dispose();
        }
    }

    public class UserPrincipal : Principal
    {
        private AdvancedFilters advancedSearchFilter;

        public UserPrincipal(PrincipalContext context) : base(context)
        {
        }

        public static UserPrincipal FindByIdentity(PrincipalContext context, string identityValue)
        {
            return (UserPrincipal)FindByIdentityWithType(context, typeof(UserPrincipal), identityValue);
        }

        public static UserPrincipal FindByIdentity(PrincipalContext context, IdentityType identityType, string identityValue)
        {
            return (UserPrincipal)FindByIdentityWithType(context, typeof(UserPrincipal), identityType, identityValue);
        }

        public AdvancedFilters AdvancedSearchFilter
        {
            get { return advancedSearchFilter ?? (advancedSearchFilter = new AdvancedFilters(this)); }
        }
    }

    /// <summary>Extra search conditions on a query-by-example principal, kept by that principal.</summary>
    public class AdvancedFilters
    {
        private readonly Principal principal;

        protected internal AdvancedFilters(Principal p)
        {
            principal = p;
        }

        protected void AdvancedFilterSet(string attribute, object value, Type objectType, MatchType mt)
        {
            string v = Principal.Escape(Convert.ToString(value, CultureInfo.InvariantCulture));
            string a = attribute;
            switch (mt)
            {
                case MatchType.Equals: principal.AdvancedFilterClauses.Add("(" + a + "=" + v + ")"); break;
                case MatchType.NotEquals: principal.AdvancedFilterClauses.Add("(!(" + a + "=" + v + "))"); break;
                case MatchType.GreaterThanOrEquals: principal.AdvancedFilterClauses.Add("(" + a + ">=" + v + ")"); break;
                case MatchType.LessThanOrEquals: principal.AdvancedFilterClauses.Add("(" + a + "<=" + v + ")"); break;
                case MatchType.GreaterThan: principal.AdvancedFilterClauses.Add("(&(" + a + ">=" + v + ")(!(" + a + "=" + v + ")))"); break;
                case MatchType.LessThan: principal.AdvancedFilterClauses.Add("(&(" + a + "<=" + v + ")(!(" + a + "=" + v + ")))"); break;
            }
        }
    }

    /// <summary>Finds the principals that match a query-by-example principal and its advanced filters.</summary>
    public class PrincipalSearcher : IDisposable
    {
        public PrincipalSearcher(Principal queryFilter)
        {
            QueryFilter = queryFilter;
        }

        public Principal QueryFilter { get; set; }

        public IEnumerable<Principal> FindAll()
        {
            Type type = QueryFilter.GetType();
            string filter = "(&(objectClass=" + Principal.ObjectClass(type) + ")" + string.Concat(QueryFilter.QueryClauses()) + ")";
            // The search runs at once and the matches come back as a List. The library returns a
            // PrincipalSearchResult<Principal> instead.
            return QueryFilter.Context.Search(filter, false).Select(e => Principal.Bind(QueryFilter.Context, type, e)).ToList();
        }

        /// <summary>
        /// The body is empty in this stub, while the library's PrincipalSearcher releases its
        /// search resources on Dispose.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
