/*
 * Renders a set of bands where one content row is open at a time. Output is an inline script, then
 * a full-width table filled by each band, then a script that opens the default band. AddBand both
 * stores a band and makes this control its parent, which a band needs before it renders. The
 * script keeps the open header in __active and hides that header's next row before showing the
 * clicked one.
 */
using System.Collections;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;


namespace BrinoLia.WebControls.BandsControl 
{
	[DefaultProperty("Text"), 
	ToolboxData("<{0}:BandsControl runat=server></{0}:BandsControl>")]
	public class BandsControl : System.Web.UI.WebControls.WebControl
	{
		private  ArrayList m_Bands = new ArrayList();
		public Table m_table = new Table();


		[
		Category("Appearance"),
		Bindable(true),
		DefaultValue("")
		]
		public void AddBand(Band i_Band)
		{
			m_Bands.Add(i_Band);
			i_Band.SetParent(this);
		}

		private string m_headerStyle;

		public string HeaderStyle
		{
			get{ return m_headerStyle; }
			set{ m_headerStyle = value; }
		}
		
		public Table BandsTable
		{
			get{ return m_table; }
		}

		protected override void Render(HtmlTextWriter output)
		{			
			output.WriteLine("<script language='javascript'>");
			output.WriteLine("var __active;");
			output.WriteLine("function __onSelectBand(i_object){");
			output.WriteLine("if(__active) __active.nextSibling.style.display = 'none';");
			output.WriteLine("i_object.nextSibling.style.display='block';");
			output.WriteLine("__active = i_object; }");
			output.WriteLine("</script>");
			m_table.CellPadding = m_table.CellSpacing = 0;

			m_table.Width	= new Unit("100%");

			// The closing script uses this ID to set the table height.
			m_table.ID			= "__BandTable";

			// Bands add their rows in the order they were added, keeping each header directly
			// above its content.
			for(int i = 0; i != m_Bands.Count; ++i)
			{
				((Band)m_Bands[i]).Render();
			}
			m_table.RenderControl(output);
			output.WriteLine("<script language='javascript'>");
			output.WriteLine("var el = document.getElementById('__defaultBand');");
			output.WriteLine("if(el)\t__onSelectBand(el);");
			output.WriteLine("__BandTable.height='100%';");
			output.WriteLine("</script>");
		}
	}
}
