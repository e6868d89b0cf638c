using System;

using System.Data.SqlClient;
using System.Collections;

namespace ConnectionWebPartSample
{
    /// <summary>
    /// The Customers and their Orders
    /// </summary>
    public class DBLayer
    {
        /// <summary>
        /// The Database Connection String
        /// </summary>
        static string _connectionString = "Data Source=localhost;Initial Catalog=MyTestDB;Integrated Security=True";

        /// <summary>
        /// Opens the Database connection and Gets the Customer ID and Customer Name
        /// </summary>
        /// <returns>The Hahtable containing the Customer ID and name from database</returns>
        public static Hashtable GetCustomers()
        {

            Hashtable ht = new Hashtable();



            try
            {
                // The connection and reader are disposed when the block is left, also when Read or
                // Add throws.
                using SqlConnection objCon = new SqlConnection(_connectionString);
                objCon.Open();

                // The command text is taken as a stored procedure name; it has no parameters, so
                // the default Text command type still runs it.
                SqlCommand objCmd = new SqlCommand("GetCustomers", objCon);
                using SqlDataReader objRdr = objCmd.ExecuteReader();

                while (objRdr.Read())
                {
                    // Hashtable.Add throws on a duplicate key, so the query must return unique
                    // cust_id values or the whole load fails.
                    ht.Add(objRdr["cust_id"], objRdr["cust_name"]);
                }
                objRdr.Close();
                objCon.Close();



                return ht;
            }
            catch (SqlException sqlException)
            {
                // Only the message of the SqlException is kept, so the original stack trace and
                // error number are lost.
                throw new Exception("Error while opening the connection : " +
                    sqlException.Message);
            }
        }

        /// <summary>
        /// Opens the Database connection and Gets the Order ID and Order Date of a Customer
        /// </summary>
        /// <returns>The Hahtable containing the Order ID and date from database</returns>
        public static Hashtable GetOrders(string custId)
        {

            Hashtable ht = new Hashtable();



            try
            {
                using SqlConnection objCon = new SqlConnection(_connectionString);
                objCon.Open();

                // The command runs as a text batch that calls the GetOrders procedure with a named
                // parameter.
                SqlCommand objCmd = new SqlCommand("GetOrders @cust_id=@cust_id"
                    , objCon);
                // A null customer ID is sent as DBNull, because AddWithValue with null would leave
                // the parameter without a value.
                objCmd.Parameters.AddWithValue("@cust_id", (object)custId ?? DBNull.Value);

                using SqlDataReader objRdr = objCmd.ExecuteReader();

                while (objRdr.Read())
                {
                    // A duplicate order_id makes Add throw, and the catch below then rewraps that
                    // as a connection error.
                    ht.Add(objRdr["order_id"], objRdr["order_date"]);
                }
                objRdr.Close();
                objCon.Close();



                return ht;
            }
            catch (Exception e)
            {
                // Every failure, including duplicate keys, is reported with the same
                // connection-error text.
                throw new Exception("Error while opening the connection : " +
                   e.Message);
            }
        }

    }
}
