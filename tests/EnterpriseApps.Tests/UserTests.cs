/*
 * Tests the User principal extension through a domain PrincipalContext. It covers finding a user
 * by account name or distinguished name, reading extended attributes (including an unset and an
 * integer one), saving a changed attribute, and query-by-example searches with an advanced filter
 * on logonCount. Each test opens its own context and disposes it at the end.
 */
using System;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using CaltaFen.App.ActiveDirectory;
using Xunit;

namespace EnterpriseApps.Tests
{
    /// <summary>CaltaFen.App.ActiveDirectory.User over the AccountManagement stand-in, against the Samba AD DC stand-in.</summary>
    public class UserTests
    {
        private static PrincipalContext Context()
        {
            return new PrincipalContext(ContextType.Domain, "127.0.0.1", "DC=example,DC=test", "Administrator@example.test", "Stand-in-Pass1");
        }

        [Fact]
        public void FindsUserReadsAndWritesAttributes()
        {
            using (PrincipalContext ctx = Context())
            {
                User ann = User.FindByIdentity(ctx, IdentityType.SamAccountName, "ann");
                Assert.Equal("Sales", ann.Department);
                Assert.Equal("Account Executive", ann.JobTitle);
                // An attribute that is not set reads as null. Manager and DirectReports hold
                // distinguished names.
                Assert.Null(ann.Company);
                Assert.Equal("CN=Mary Major,OU=Sales,DC=example,DC=test", ann.Manager);
                // Only a plausible range is checked, with an upper bound of current UTC time plus
                // one minute to allow for clock drift.
                Assert.True(ann.WhenCreated > new DateTime(2020, 1, 1) && ann.WhenCreated < DateTime.UtcNow.AddMinutes(1));
                Assert.Equal(0, ann.LogonCount);

                User mary = User.FindByIdentity(ctx, "CN=Mary Major,OU=Sales,DC=example,DC=test");
                Assert.Equal(new[] { "CN=Ann Lee,OU=Sales,DC=example,DC=test", "CN=Bob Ray,OU=Support,DC=example,DC=test" },
                    mary.DirectReports.OrderBy(d => d).ToArray());

                // The random suffix makes the value differ from earlier runs, so a fresh lookup
                // proves that Save really wrote it.
                string mobile = "+1 555 " + new Random().Next(1000, 9999);
                ann.MobilePhone = mobile;
                ann.Save();
                Assert.Equal(mobile, User.FindByIdentity(ctx, "ann").MobilePhone);

                // An unknown identity returns null rather than throwing.
                Assert.Null(User.FindByIdentity(ctx, "nobody"));
                Assert.Equal("1", User.FindByIdentity(ctx, "Administrator").AdminCount);   // an integer attribute
            }
        }

        [Fact]
        public void SearcherFiltersByLogonCount()
        {
            using (PrincipalContext ctx = Context())
            {
                // Department set on the example is combined with the LogonCount filter. Together
                // they match exactly the two Sales users, both with a logon count of 0.
                var example = new User(ctx);
                example.Department = "Sales";
                example.AdvancedSearchFilter.LogonCount(0, MatchType.Equals);
                var found = new PrincipalSearcher(example).FindAll().Cast<User>().Select(u => u.JobTitle).OrderBy(t => t).ToArray();
                Assert.Equal(new[] { "Account Executive", "Sales Manager" }, found);

                example = new User(ctx);
                // Because every Sales user has logonCount 0, a filter for greater than 0 must
                // exclude all of them.
                example.AdvancedSearchFilter.LogonCount(0, MatchType.GreaterThan);
                Assert.DoesNotContain(new PrincipalSearcher(example).FindAll().Cast<User>(), u => u.Department == "Sales");
            }
        }
    }
}
