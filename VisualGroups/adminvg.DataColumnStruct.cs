/*
 * Declares a nested value type that pairs one integer record id with four string column values for
 * the adminvg page.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Net.NetworkInformation;

public partial class adminvg : System.Web.UI.Page
{
    /// <summary>
    /// Because this is a struct, each assignment copies all five fields.
    /// </summary>
    public struct datacolsel
    {
        public int recordid;
        public string column1;
        public string column2;
        public string column3;
        public string column4;
    }
}
