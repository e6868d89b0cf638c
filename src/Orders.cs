using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
namespace ConnectionWebPartSample
{
    /// <summary>
    /// The Consumer
    /// </summary>
    public class Orders : WebPart
    {
        /// <summary>        
        /// Holds the Provided Contrat depends on 
        /// The Consumer connection found on Runtime
        /// </summary>
        private ICustomerOrderMessageContract _provider;

        /// <summary>
        /// Holds the message from provider as value
        /// </summary>
        private string custId;

        /// <summary>
        /// A DropDownList to display the order id
        /// </summary>
        public DropDownList ddlOrders;
        /// <summary>
        /// Connection Point
        /// Made the connection available at run time in this case called 
        /// Message Consumer posting the value OrderWebPartConsumer to the client.
        /// </summary>
        /// <param name="provider">Founds the Provider at runtime</param>
        [ConnectionConsumer("Message Consumer", "OrderWebPartConsumer")]
        public void GetMessage(ICustomerOrderMessageContract provider)
        {
            //Connecting to Provider
            _provider = provider;
        }
        /// <summary>
        /// Overridden the event and populates teh data to DropDownList
        /// the CustomerId from the Provider bind the Orders from the databse
        /// </summary>
        /// <param name="e">EventArgs</param>
        protected override void OnPreRender(EventArgs e)
        {
            // The list must exist before it is bound; otherwise ddlOrders could still be null
            // here.
            EnsureChildControls();

            // Both checks are needed: an unconnected part has no provider, and a connected
            // Customers part returns a null Message until a selection has been made.
            if (_provider != null && _provider.Message != null)
            {
                // Trimming drops surrounding spaces from the key before it is sent to the stored
                // procedure.
                custId = _provider.Message.Trim();

                ddlOrders.DataSource = DBLayer.GetOrders(custId);

                // As with the customer list, Key holds order_id and Value holds order_date from
                // the Hashtable.
                ddlOrders.DataTextField = "Value";
                ddlOrders.DataValueField = "Key";

                ddlOrders.DataBind();
            }
        }


        /// <summary>
        /// Overridden the event and creates the control
        /// </summary>

        protected override void CreateChildControls()
        {
            // Binding happens in OnPreRender, after connections are set up, so this method only
            // creates the empty list.
            Controls.Clear();

            ddlOrders = new DropDownList();

            Controls.Add(ddlOrders);
        }

    }

}
