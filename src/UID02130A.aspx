<%@ Page Language="C#" %>
<script runat="server">
    // The start page: drives the screen's controller in the page's own lifecycle.
    private Ixlelin.UserPanel.UID02130AUI _UI = new Ixlelin.UserPanel.UID02130AUI();

    protected void Page_Init(object sender, EventArgs e) { _UI.OnInit(Context); }

    protected void Page_Load(object sender, EventArgs e) { _UI.Process(); }

    protected override void Render(HtmlTextWriter writer) { _UI.Render(writer); }
</script>
