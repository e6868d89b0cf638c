using System;
using System.Web;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
namespace ConnectionWebPartSample
{
    /// <summary>
    /// Summary description for ProviderWebPart.
    /// </summary>
    public class ProviderWebPart : WebPart, IWebPartMessageContract
    {
        //Establish the control to collect user messagects

        /// <summary>
        /// The TextBox as the part of the contrat that will 
        /// be connected to a compatable Web partc.
        /// </summary>
        private TextBox txtMessage;

        /// <summary>
        /// A command button to accept the User Action
        /// </summary>
        private Button btnSendMessage;

        /// <summary>
        /// member variable to Hold the message entered from the Textbox
        /// </summary>
        private string strMessage = string.Empty;

        /// <summary>
        /// Constructor of the class
        /// </summary>
        public ProviderWebPart()
        {

        }

        /// <summary>
        /// Specify that the contrat property is Personalizable, 
        /// so individual users can customize that portionof the contrat
        /// Personalizes the provided interface  
        /// </summary><br/>
        /// <summary>Specifies that the IWebPartMessageContract.Message property  which is Message as the member variable 
        /// is personalizable, so individual users
        /// can customize what message the IWebPartMessageContrat property
        /// provides as part of the connection 
        /// </summary>
        [Personalizable]
        public virtual string Message
        {
            get
            {
                // This value is what a connected consumer reads; it starts as an empty string, so
                // a consumer never gets null before the first send.
                return strMessage;
            }
            set
            {
                strMessage = value;
            }
        }
        /// <summary>
        /// Made the connection available at run time in this case called "Message Provider"
        /// posting the value "MyWebPartProvider" to the client. 
        /// The value gets stored in __WEBPARTINFO.
        /// </summary>
        /// <returns>A refrence to the web page itself that now implements
        /// the IWebPartMessageContract interface.</returns>
        [ConnectionProvider("Message Provider", "MyWebPartProvider")]
        public IWebPartMessageContract ProvideMessage()
        {
            // return the Contract object to the point to the Providing Web part
            return this;
        }

        /// <summary>
        /// Creates the web controls. 
        /// Creates the text box that collects the message from the user 
        /// and a button to post it. 
        /// </summary>
        protected override void CreateChildControls()
        {
            //Removes all child controls if already exits.
            Controls.Clear();

            // Drof the message into the Textbox            
            txtMessage = new TextBox();

            // Controls are added in display order: text box first, then the button.
            Controls.Add(txtMessage);

            // Create a button the user can click to post the message
            btnSendMessage = new Button();
            // The button only triggers a postback; the text is handed over through Message during
            // that request.
            btnSendMessage.Text = "Enter Message for Consumer";

            // SendMessage is a local method to fire the sending of the message
            btnSendMessage.Click += new EventHandler(this.SendMessage);
            // The click handler is attached before the button is added, so it fires on the
            // postback that follows a click.
            Controls.Add(btnSendMessage);
        }

        /// <summary>
        /// Respond to the button click and gets the message into the string.
        /// </summary>
        private void SendMessage(object sender, System.EventArgs e)
        {
            // Empty input is ignored, so the previous message stays in place instead of being
            // cleared. Whitespace-only input still counts as a message.
            if (txtMessage.Text != string.Empty)
            {
                // store the string message into member variable, 
                //this gets returned by the contract communication point
                strMessage = txtMessage.Text;
                //clear the textbox
                txtMessage.Text = string.Empty;
            }
        }


    }
}
