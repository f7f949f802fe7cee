/*
 * Base for the content shown beside a tree node; each subclass adds its own controls for the node
 * that Owner points back to.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using BrinoLia.WebControls.TreeControl;


namespace BrinoLia.WebControls.TreeControl
{
	public abstract class NodeItem
	{
		protected TreeNode	m_Owner;
	
		#region abstract methods
		public abstract void Render(ControlCollection i_context);
		#endregion

		#region public properties
		public TreeNode Owner
		{
			get
			{
				return m_Owner;
			}
			set
			{
				m_Owner = value;
			}
		}
		#endregion

	}
}
