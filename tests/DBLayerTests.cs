/*
 * Checks that DBLayer's two lookups return the script's rows, and that with the ticket cache
 * pointed at a missing file both throw a connection error.
 */
using System;
using System.Collections;
using System.Linq;
using Xunit;

namespace ConnectionWebPartSample.Tests
{
    /// <summary>
    /// Calls DBLayer in this process, against the database that start.sh serves.
    /// </summary>
    public class DBLayerTests
    {
        /// <summary>
        /// Sorts the "key=value" pairs so the result does not depend on the Hashtable's enumeration
        /// order: {2: Bob Baker, 1: Alice Archer} gives "1=Alice Archer, 2=Bob Baker".
        /// </summary>
        static string Rows(Hashtable table) =>
            string.Join(", ", table.Cast<DictionaryEntry>().Select(e => e.Key + "=" + e.Value).OrderBy(row => row));

        [Fact]
        public void ReturnsTheRowsOfTheScript()
        {
            Assert.Equal("1=Alice Archer, 2=Bob Baker, 3=Carol Cooper, 4=Dan Draper", Rows(DBLayer.GetCustomers()));
            Assert.Equal("101=2026-01-05, 102=2026-02-11", Rows(DBLayer.GetOrders("1")));
            // A null customer id must give an empty table, not an exception.
            Assert.Empty(DBLayer.GetOrders(null));
        }

        [Fact]
        public void FailureComesBackAsAConnectionError()
        {
            // Without a Kerberos ticket the login fails before any query runs.
            var tickets = Environment.GetEnvironmentVariable("KRB5CCNAME");
            Environment.SetEnvironmentVariable("KRB5CCNAME", "FILE:/nonexistent");
            // Otherwise a pooled connection that already logged in could be reused and never
            // attempt the failing login.
            System.Data.SqlClient.SqlConnection.ClearAllPools();
            try
            {
                Assert.StartsWith("Error while opening the connection : ", Assert.Throws<Exception>(() => DBLayer.GetCustomers()).Message);
                Assert.StartsWith("Error while opening the connection : ", Assert.Throws<Exception>(() => DBLayer.GetOrders("1")).Message);
            }
            finally
            {
                Environment.SetEnvironmentVariable("KRB5CCNAME", tickets);
            }
        }
    }
}
