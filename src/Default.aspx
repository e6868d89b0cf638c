<%@ Page Language="C#" ValidateRequest="false" %>
<%@ Register TagPrefix="parts" Namespace="ConnectionWebPartSample" Assembly="ConnectionWebPartSample" %>
<%@ Import Namespace="System.Web.UI.WebControls.WebParts" %>
<script runat="server">
    // Mono has no WebPartManager or WebPartZone at run time, so the page does their part: it joins
    // each consumer to its provider through their connection points and renders the parts' controls.
    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);
        Consumer.GetMessage(Provider.ProvideMessage());
        OrdersPart.GetMessage(CustomersPart.ProvideCustomer());
        Zone.SetRenderMethodDelegate(RenderParts);
    }

    void RenderParts(HtmlTextWriter writer, Control zone)
    {
        foreach (Control control in zone.Controls)
        {
            if (!(control is WebPart)) continue;
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            foreach (Control child in control.Controls) child.RenderControl(writer);
            writer.RenderEndTag();
        }
    }
</script>
<html>
<head><title>ConnectionWebPartSample</title></head>
<body>
<form runat="server">
<asp:PlaceHolder ID="Zone" runat="server">
    <parts:ProviderWebPart ID="Provider" runat="server" />
    <parts:ConsumerWebPart ID="Consumer" runat="server" />
    <parts:Customers ID="CustomersPart" runat="server" />
    <parts:Orders ID="OrdersPart" runat="server" />
</asp:PlaceHolder>
</form>
</body>
</html>
