/*
 * Shows a tree that is rebuilt on every load from an ITreeControlModel and remembers which nodes
 * were expanded by their numeric IDs in view state. LoadViewState restores that ID map, then
 * OnLoad rebuilds the nodes, whose constructors read GetNodeState and AutoExpandLevel.
 * SaveViewState collects the expanded IDs again from the current tree. A model must be assigned
 * before Load, or OnLoad throws.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;


namespace BrinoLia.WebControls.TreeControl
{
	[
	ToolboxData("<{0}:TreeControl runat=server></{0}:TreeControl>"),
	DefaultProperty("Text")
	]
	public class TreeControl : System.Web.UI.WebControls.WebControl
	{
		#region data members
		[Category("Appearance")]
		[DefaultValue("")]
		[Bindable(true)]
		private TreeNode m_Root = null;
		/// <summary>
		/// Last ID handed out; GenerateNodeID pre-increments it, so after a reset to 0 the first
		/// new node gets 1.
		/// </summary>
		private int m_LastChildID = 0;
		protected int m_AutoExpandLevel;
		protected int m_BranchOffset;
		protected string m_EmptyIcon;
		protected string m_CollapseIcon;
		protected int m_VertSpacing;
		protected string m_ExpandIcon;

		protected ITreeControlModel m_model = null;
		protected string m_IfEmptyText = "There is nothing to display";
		/// <summary>
		/// Maps a node ID to 1 for each node that was expanded when view state was last saved; it
		/// is empty on a first request.
		/// </summary>
		private Hashtable m_ExpandedNodes = new Hashtable();
		#endregion

		#region ctors
		public TreeControl()
			: base()
		{
			InitControl();
		}
		public TreeControl(string i_tag)
			: base(i_tag)
		{
			InitControl();
		}
		#endregion

		#region public methods

		public int GenerateNodeID()
		{
			return ++m_LastChildID;
		}
		public void NormalizeChildIds()
		{
			// Starting at -1 gives the root ID 0 and its descendants 1, 2, 3 in depth-first
			// pre-order.
			m_LastChildID = -1;
			if (m_Root != null)
				m_Root.NormalizeChildIds();
		}
			
		public void BuildControlContent()
		{
			// The previous children and the ID counter are cleared so the model rebuilds from
			// scratch; if it adds no node, a label with IfEmptyText is shown instead.
			m_Root.DeleteAllChildren();
			m_LastChildID = 0;
			m_model.BuildModel(m_Root);
			if (m_Root.NodeCount > 0)
			{
				m_Root.Render(this.Controls);
			}
			else
			{
				System.Web.UI.WebControls.Label c = new Label();
				c.Text = m_IfEmptyText;
				Controls.Add(c);
			}
		}

		public int GetNodeState(int i_node)
		{
			// The key is the boxed int; a missing ID yields null and so -1, meaning no saved
			// state.
			object state = m_ExpandedNodes[i_node];
			if (state != null) 
				return (int)state;

			return -1;
		}
		#endregion

		#region public properties

		public ITreeControlModel TreeModel
		{
			get { return m_model;}
			set { m_model = value;}
		}
		
		public int NodeCount
		{
			get { return m_Root.NodeCount;}
		}

		public int BranchOffset
		{
			get { return m_BranchOffset;}
			set { m_BranchOffset = value;}
		}
		
		public int VertSpacing
		{
			get { return m_VertSpacing;}
			set { m_VertSpacing = value;}
		}
		
		public string ExpandIcon
		{
			get { return m_ExpandIcon;}
			set { m_ExpandIcon = value;}
		}
		
		public string CollapseIcon
		{
			get { return m_CollapseIcon;}
			set { m_CollapseIcon = value;}
		}
		
		public string EmptyIcon
		{
			get { return m_EmptyIcon;}
			set { m_EmptyIcon = value;}
		}
		public int AutoExpandLevel
		{
			get 
			{ 
				// not to expand after post back (application might change nodes and there might be new nodes!)
				if ( this.Page.IsPostBack ) 
					return 0;	
				else
					return m_AutoExpandLevel;
			}
			// Convert.ToInt16 throws OverflowException for values beyond the Int16 range.
			set { m_AutoExpandLevel = Convert.ToInt16(value);}
		}
		public string IfEmptyText
		{
			get { return m_IfEmptyText;}
			set { m_IfEmptyText = value;}
		}
		#endregion

		#region overridable methods
		protected override object SaveViewState() 
		{
			Hashtable ctrlState = new Hashtable();
			// Only expanded nodes are recorded, each as its ID mapped to 1.
			m_Root.GetControlState(ctrlState);
			// The WebControl's own state (style, css class, attributes) is kept beside it.
			return new Pair(base.SaveViewState(), ctrlState);
		}
		protected override void LoadViewState(object savedState) 
		{
			base.LoadViewState(((Pair)savedState).First);
			// This replaces the map that node constructors read during the rebuild in OnLoad.
			m_ExpandedNodes = (Hashtable)((Pair)savedState).Second;
		}
		protected override void OnLoad(EventArgs e)
		{
			if (m_model == null) 
				throw new ArgumentNullException("m_model","Tree model was not set");

			BuildControlContent();
			base.OnLoad (e);
		}

		#endregion

		protected void InitControl()
		{
			m_Root = new TreeNode(null);
			m_Root.MyTreeControl = this;
			m_Root.Expanded = true;
			BranchOffset =10;
			VertSpacing = 4;
			m_AutoExpandLevel = 1;
		}
	
	
	}
}
