/*
 * Each band adds two rows to its parent's table: a clickable header showing its name, then a
 * content row that starts hidden. When a URL is given, the content row holds an iframe loading
 * that URL. SetParent must run before Render, because Render does nothing without a parent and
 * reads the parent's header style and table. The default band's header gets a fixed ID so the page
 * script can open it on load.
 */
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;


namespace BrinoLia.WebControls.BandsControl
{
	public class Band
	{
		private string m_Name		= "";
		private string m_URL		= "";
		private bool m_default		= false;
		private BandsControl m_parent = null;
		private System.Web.UI.WebControls.TableRow m_h	= new System.Web.UI.WebControls.TableRow();
		private System.Web.UI.WebControls.TableCell m_hc	= new TableCell();
		private System.Web.UI.WebControls.TableRow m_c	= new System.Web.UI.WebControls.TableRow();
		private System.Web.UI.WebControls.TableCell m_cc	= new TableCell();
	
		public Band(string i_name ,string i_url , bool i_default)
		{
			m_Name = i_name;
			m_URL = i_url;
			m_default = i_default;
		}


		public TableCell ContentCell
		{
			get{return m_cc;}
		}

		public void SetParent(BandsControl i_parent)
		{
			m_parent = i_parent;
		}

		public void Render()
		{
			if(m_parent == null)
				return;

			if(m_default)
				m_h.ID	= "__defaultBand";
			
			m_h.Attributes["onclick"]			= "__onSelectBand(this)";
			m_hc.Text							= m_Name;
			m_hc.CssClass						= m_parent.HeaderStyle;
			m_h.Cells.Add(m_hc);
			
			m_c.Style["display"]				= "none";
			// An empty URL leaves the content cell as is, so callers can fill ContentCell with
			// their own content instead.
			if(m_URL != "")m_cc.Text	= "<iframe frameborder='no' height='100%' width='100%' src='" + m_URL + "'></iframe>";
			m_c.Cells.Add(m_cc);

			// The header goes in immediately before its content row because the client script
			// opens the clicked header's nextSibling.
			m_parent.BandsTable.Rows.Add(m_h);
			m_parent.BandsTable.Rows.Add(m_c);
		}
	}
}
