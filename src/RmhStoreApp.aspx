<%@ Page Language="C#" AutoEventWireup="false" Inherits="RMSSDKSamples.RmhWeb" %>
<html>
<body>
	<form id="Form1" method="post" enctype="multipart/form-data" runat="server">
		<asp:TextBox id="StoreName" runat="server" /><br>
		Documents:<br>
		<asp:ListBox id="StoreFiles" runat="server" Rows="10" /><br>
		File to publish: <input id="FileToPublish" type="file" runat="server"><br>
		User e-mail: <asp:TextBox id="UserEmailId" runat="server" /><br>
		<asp:Button id="Publish" runat="server" Text="Publish" />
		<asp:Button id="PreLicense" runat="server" Text="PreLicense" /><br>
		<span id="Span1" runat="server"></span>
	</form>
</body>
</html>
