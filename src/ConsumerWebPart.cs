using System;
using System.Web;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.WebControls;
using System.Web.UI;
namespace ConnectionWebPartSample
{
    /// <summary>
    /// Summary description for ConsumerWebPart.
    /// </summary>
    public class ConsumerWebPart : WebPart
    {

        /// <summary>
        /// Holds the Provided Contrat depends on 
        /// The Consumer connection found on Runtime
        /// </summary>
        private IWebPartMessageContract _provider;


        /// <summary>
        /// Place holder to hold the message provided by the Provider WebPart
        /// once connected after accessing the Provided Contrat
        /// </summary>
        private string strMessage;


        /// <summary>
        /// Lable to send the Message provided by the Provider WebPart
        /// to the Web Form display.
        /// </summary>
        private Label DisplayContent;

        /// <summary>
        /// Connection Point
        /// Made the connection available at run time in this case called 
        /// Message Consumer posting the value MyWebPartConsumer to the client.
        /// </summary>
        /// <param name="Provider">Founds the Provider at runtime</param>
        [ConnectionConsumer("Message Consumer", "MyWebPartConsumer")]
        public void GetMessage(IWebPartMessageContract Provider)
        {
            // Save the connected object
            _provider = Provider;
        }
        /// <summary>
        /// Overridden the event and populate the _provider contrat message to the 
        /// Displaylabel text property 
        /// </summary>
        /// <param name="e">EventArgs.</param>
        protected override void OnPreRender(EventArgs e)
        {
            // need to make sure that child controls are created before changing them
            EnsureChildControls();

            // If no connection is configured, _provider stays null and the label keeps its empty
            // text.
            if (_provider != null)
            {
                // This relies on the provider's Message never being null; ProviderWebPart starts
                // it as an empty string, but a null value here would throw.
                strMessage = _provider.Message.Trim();
                // The text comes from user input, so it is HTML-encoded before display; for
                // example, "<b>" is shown literally rather than as markup.
                DisplayContent.Text = "Message from provider is " + HttpUtility.HtmlEncode(strMessage);
            }
        }

        /// <summary>
        /// Override the event and create the controls here.
        /// </summary>

        protected override void CreateChildControls()
        {
            Controls.Clear();

            // The label is created empty and only filled in OnPreRender, once the connection is
            // known.
            DisplayContent = new Label();

            Controls.Add(DisplayContent);
        }

    }
}
