using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;

namespace ConnectionWebPartSample
{
    /// <summary>
    /// Customers Provider Webpart
    /// </summary>
    public class Customers : WebPart, ICustomerOrderMessageContract
    {
        /// <summary>
        /// passing value
        /// </summary>
        private string customerId;
        //Sets the variable

        /// <summary>
        /// A DropDownList control to Display the Customer ID 
        /// </summary>
        private DropDownList ddlCustomers;

        /// <summary>
        /// 
        /// Personalizes the provided interface
        /// 
        /// Specifies that A CustomerOrderMessageContract Property
        ///  message is personalizable, so individual users
        /// can customize what message the IWebPartMessageContract.Message property provides
        /// </summary>
        [Personalizable]
        public string Message
        {
            // The getter hands the consumer the last selected customer ID; it stays null until a
            // selection is made or a personalized value is loaded.
            get
            {
                return customerId;
            }
            set
            {
                customerId = value;
            }
        }
        /// <summary>
        /// 
        /// Connection point:
        /// 
        /// Makes a connection available at run time, in this case called "Message Provider",
        /// posting the value "CustomerWebPartProvider" to the client
        /// 
        /// The value gets stored in __WEBPARTINFO
        /// The Web Parts technology allows you to deliver personalized Web pages. Web Parts can be added and customized by end users.
        /// The providers pass Web Parts Personalization equivalent transformer data.
        /// This data (message) could be text, number, object, Dataset.
        /// </summary>
        /// <returns>A reference the Web page (ie, itself), which now implements the IWebPartMessageContract interface</returns>
        [ConnectionProvider("Message Provider", "CustomerWebPartProvider")]
        public ICustomerOrderMessageContract ProvideCustomer()
        {
            //return contract page 
            return this;
        }
        /// <summary>
        /// Overridden CreateChildControls method
        /// </summary>
        protected override void CreateChildControls()
        {
            //Removes all child controls if already exists.
            Controls.Clear();

            ddlCustomers = new DropDownList();

            // The list is rebound from the database every time the controls are created, so a
            // database failure here stops the whole part from rendering.
            ddlCustomers.DataSource = DBLayer.GetCustomers();

            // GetCustomers returns a Hashtable, so each entry binds as a DictionaryEntry: Key is
            // cust_id and Value is cust_name. Hashtable order is not guaranteed, so the list order
            // can differ from the query order.
            ddlCustomers.DataTextField = "Value";
            ddlCustomers.DataValueField = "Key";

            ddlCustomers.DataBind();

            //SelectedIndexChanged is a server side event
            //In the DropDownList control move the Posting to the 
            //Server Side by setting the AutoPostBack property to true            
            ddlCustomers.AutoPostBack = true;

            //Hook the server side event with the local member.
            ddlCustomers.SelectedIndexChanged += new EventHandler(ddlCustomers_SelectedIndexChanged);

            // The list must be added after binding and event hookup, and it must exist on postback
            // before events fire, or SelectedIndexChanged is never raised.
            Controls.Add(ddlCustomers);
        }

        /// <summary>
        /// This runs only when the selection changes on a postback, so customerId stays null on the
        /// first load and the Orders part shows nothing until a customer is picked.
        /// </summary>
        void ddlCustomers_SelectedIndexChanged(object sender, EventArgs e)
        {
            //Takes the selected CustomerId value
            //into the passing variable.
            customerId = ddlCustomers.SelectedValue;
        }
    }
}
